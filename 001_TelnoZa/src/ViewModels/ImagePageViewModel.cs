/*
 * Shows a single image whose URL arrives under the "image_url" navigation parameter, the key that
 * CommentsPageViewModel.OpenImageAsync sets. If base.Initialize raises InitializeException, the
 * default error is shown and the page closes; other exceptions are only logged.
 */
using System;
using Prism.Navigation;
using Prism.Services;
using TelnoZa.Contracts;
using TelnoZa.Utils;

namespace TelnoZa.ViewModels
{
    public class ImagePageViewModel : BaseViewModel
    {
        private string _source;
        
        /// <summary>
        /// The setter is private, so Source changes only during initialization.
        /// </summary>
        [AutoInitialize("image_url", true)]
        public string Source
        {
            get => _source;
            private set => SetProperty(ref _source, value);
        }
        
        public ImagePageViewModel(ILogService logService, INavigationService navigationService, IProfileService profileService, IPageDialogService pageDialogService) : base(logService, navigationService, profileService, pageDialogService)
        {
        }

        public override async void Initialize(INavigationParameters parameters)
        {
            try
            {
                base.Initialize(parameters);
            }
            catch (InitializeException)
            {
                await ShowDefaultErrorAsync();
                await BackAsync();
            }
            catch (Exception e)
            {
                Logger.Error(GetType().Name, "Initizlize exception", e);
            }
        }
    }
}

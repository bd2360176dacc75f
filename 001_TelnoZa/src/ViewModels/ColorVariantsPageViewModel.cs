/*
 * Shows a list of color variants passed in by navigation and hands the chosen one back to the
 * caller through a TaskCompletionSource received under the "tcs" key. Selecting a color completes
 * that task with the product and navigates back. Leaving the page without a selection cancels the
 * task instead, so an awaiting caller is not left waiting.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Prism.Navigation;
using Prism.Services;
using TelnoZa.Contracts;
using TelnoZa.Models;
using TelnoZa.Utils;
using Xamarin.Forms;

namespace TelnoZa.ViewModels
{
    public class ColorVariantsPageViewModel : BaseViewModel
    {
        private List<Product> _colors;
        private ICommand _selectColorCommand;

        [AutoInitialize("colors", true)]
        public List<Product> Colors
        {
            get => _colors;
            private set => SetProperty(ref _colors, value);
        }

        [AutoInitialize("tcs", true)]
        public TaskCompletionSource<Product> TCS { get; private set; }

        public ICommand SelectColorCommand => 
            _selectColorCommand ?? (_selectColorCommand = new Command<Product>(SetColor));

        public ColorVariantsPageViewModel(ILogService logService, INavigationService navigationService, IProfileService profileService, IPageDialogService pageDialogService) : base(logService, navigationService, profileService, pageDialogService)
        {
        }

        /// <summary>
        /// An InitializeException from base.Initialize closes the page with the default error; any
        /// other exception is only logged and the page stays open.
        /// </summary>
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

        public override void OnNavigatedFrom(INavigationParameters parameters)
        {
            base.OnNavigatedFrom(parameters);
            // TrySetCanceled does nothing when SetColor has already completed the task, so only an
            // exit without a selection cancels it.
            TCS?.TrySetCanceled();
        }

        private async void SetColor(Product product)
        {
            if (!SetBusy())
                return;

            // The result is set before navigating back, so the task is already complete when
            // OnNavigatedFrom runs.
            TCS?.TrySetResult(product);
            await BackAsync();
            IsBusy = false;
        }
    }
}

/*
 * Shows a video whose address arrives as the "video_url" navigation parameter, which the attribute
 * on VideoUrl marks as required. Initialize passes this instance and the parameters to
 * AutoInitializeAdapter.
 */
using Prism.Navigation;
using TelnoZa.Contracts;
using TelnoZa.Extentions;
using TelnoZa.Utils;

namespace TelnoZa.ViewModels
{
    public class VideoPageViewModel : BaseViewModel
    {
        #region [ Properties ]
     
        string _videoUrl;
        [AutoInitialize("video_url", true)]
        public string VideoUrl { get => _videoUrl; set => SetProperty( ref _videoUrl, value); }
        #endregion

        #region [ Constructors ]
     
        public VideoPageViewModel(
            ILogService logService,
            INavigationService navigationService,
            IProfileService profileService,
            Prism.Services.IPageDialogService pageDialogService) 
            : base(logService, navigationService, profileService, pageDialogService)
        {          
        }
        #endregion

        public override async void Initialize(INavigationParameters parameters)
        {
            
            try
            {
                // An InitializeException is swallowed without logging; any other exception is
                // logged as an error.
                AutoInitializeAdapter adapter = new AutoInitializeAdapter(Logger);
                await adapter.AutoInitialize(this, parameters);
            }
            catch (InitializeException){ }
            catch(System.Exception e)
            {
                Logger.Error("VideoPageViewModel", "Initizlize exception", e);
            }
            finally
            {
                // Set in every case, including a silently ignored InitializeException, so the page
                // counts as initialized even if VideoUrl stayed unset.
                IsInitialized = true;
            }
        }
    }
}

/*
 * Loads the offer agreement URL from the app configuration for display. Initialize first checks
 * internet access; without it, it opens ConnectionErrorPopUp with a new TaskCompletionSource and
 * waits until that popup reports a working connection before requesting the configuration. Any
 * failure, including cancellation of that wait, shows the default error and navigates back.
 */
using System;
using System.Threading.Tasks;
using Prism.Navigation;
using Prism.Services;
using TelnoZa.Contracts;
using TelnoZa.Extentions;
using Xamarin.Forms;

namespace TelnoZa.ViewModels
{
    public class ContractPageViewModel : BaseViewModel
    {
        private readonly IConfigService ConfigService;
        private string _url;
        
        public string Url
        {
            get => _url;
            set => SetProperty(ref _url, value);
        }

        public ContractPageViewModel(ILogService logService, INavigationService navigationService, IProfileService profileService, IPageDialogService pageDialogService, IConfigService configService) : base(logService, navigationService, profileService, pageDialogService) => 
            ConfigService = configService;

        public override async void Initialize(INavigationParameters parameters)
        {
            try
            {
                IsBusy = true;

                if (!await InternetAccess.CheckInternetConnectionAsync())
                {
                    var tcs = new TaskCompletionSource<bool>();
                    var connectionParameters = new NavigationParameters {{"tcs", tcs}};
                    await NavigateAsync("ConnectionErrorPopUp", connectionParameters);
                    // Completes with true after a successful retry in the popup; if the popup is
                    // left without one, the task is canceled and awaiting it throws into the catch
                    // below.
                    await tcs.Task;
                }

                var configuration = await ConfigService.GetConfigurationAsync();
                Url = configuration.OfferAgreementUrl;
            }
            catch (Exception e)
            {
                Logger.Debug(this, exception: e);
                
                // The error dialog and back navigation are posted to the main thread; the finally
                // block clears IsBusy right away, before they run.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await ShowDefaultErrorAsync();
                    await BackAsync();
                });
            }
            finally
            {
                IsBusy = false;
            }


        }
    }

    public class Contract
    {
        public string Url { get; set; }
    }
}

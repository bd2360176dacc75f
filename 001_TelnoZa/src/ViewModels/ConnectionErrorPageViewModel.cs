/*
 * Backs a connection error screen where the user can retry the internet check, and it reports
 * success to whoever opened it through a TaskCompletionSource<bool> passed under "tcs". A
 * successful check completes the task with true and navigates back. Leaving without success
 * cancels the task, which makes an awaiting caller such as ContractPageViewModel throw and handle
 * that as an error.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Prism.Navigation;
using Prism.Services;
using TelnoZa.Contracts;
using TelnoZa.Extentions;
using TelnoZa.Utils;
using Xamarin.Forms;

namespace TelnoZa.ViewModels
{
    public class ConnectionErrorPageViewModel : BaseViewModel
    {
        private TaskCompletionSource<bool> _tcs;
        private ICommand _checkConnectionCommand;
        
        [AutoInitialize("tcs", true)]
        public TaskCompletionSource<bool> TCS
        {
            get => _tcs;
            private set => SetProperty(ref _tcs, value);
        }

        public ICommand CheckConnectionCommand => 
            _checkConnectionCommand ?? (_checkConnectionCommand = new Command(CheckConnection));

        public ConnectionErrorPageViewModel(ILogService logService, INavigationService navigationService, IProfileService profileService, IPageDialogService pageDialogService) : base(logService, navigationService, profileService, pageDialogService)
        {
        }

        public override void OnNavigatedFrom(INavigationParameters parameters)
        {
            base.OnNavigatedFrom(parameters);
            // TrySetCanceled does nothing if CheckConnection has already set the result.
            TCS?.TrySetCanceled();
        }

        private async void CheckConnection()
        {
            if (!SetBusy())
                return;

            try
            {
                var result = await InternetAccess.CheckInternetConnectionAsync();

                // With no connection the page stays open and the busy flag is released, so the
                // user can try again.
                if (result)
                {
                    TCS.SetResult(result);
                    await BackAsync();
                }
            }
            catch (Exception e)
            {
                Logger.Debug(this, exception: e);
            }
            
            IsBusy = false;
        }
    }
}

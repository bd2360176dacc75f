/*
 * Backs the one-click purchase popup. It receives a TaskCompletionSource and a starting phone
 * number as navigation parameters, returns the number through that source and then closes. Leaving
 * the page always cancels the source. When the number has already been set, the cancel has no
 * effect, so the caller gets a number or a cancellation, never both.
 */
using Prism.Navigation;
using Prism.Services;
using System.Threading.Tasks;
using System.Windows.Input;
using TelnoZa.Contracts;
using TelnoZa.Utils;
using Xamarin.Forms;

namespace TelnoZa.ViewModels
{
    public class BuyOneClickPageViewModel : BaseViewModel
    {
        private string _phoneNumber;
        private ICommand _cancelCommand;
        private ICommand _callBackCommand;

        [AutoInitialize("tcs", true)]
        public TaskCompletionSource<string> TCS { get; private set; }

        [AutoInitialize("phone_number", true)]
        public string PhoneNumber { get => _phoneNumber; set => SetProperty(ref _phoneNumber, value); }

        public ICommand CancelCommand => _cancelCommand ?? (_cancelCommand = new Command(async () => await BackAsync()));

        public ICommand CallBackCommand => _callBackCommand ?? (_callBackCommand = new Command(CallBack));

        public BuyOneClickPageViewModel(ILogService logService, INavigationService navigationService, IProfileService profileService, IPageDialogService pageDialogService) : base(logService, navigationService, profileService, pageDialogService)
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
                // Missing required parameters lead to an error message and the popup closing.
                await ShowDefaultErrorAsync();
                await BackAsync();
            }
            catch (System.Exception e)
            {
                Logger.Error(nameof(BuyOneClickPageViewModel), "Initizlize exception", e);
            }
        }

        public override void OnNavigatedFrom(INavigationParameters parameters)
        {
            base.OnNavigatedFrom(parameters);
            // If the user leaves without confirming, this releases the awaiting caller with a
            // cancellation.
            TCS.TrySetCanceled();
        }

        public override Task<INavigationResult> BackAsync(INavigationParameters parameters = null)
        {
            return base.BackAsync(parameters);
        }

        private async void CallBack()
        {
            // Removes spaces, "+", "-" and parentheses, so the caller gets digits only. The result
            // is set before closing, so the cancel in OnNavigatedFrom then has no effect.
            TCS.TrySetResult(PhoneNumber.Replace(" ", "").Replace("+", "").Replace("-", "").Replace("(", "").Replace(")", ""));
            await BackAsync();
        }
    }
}

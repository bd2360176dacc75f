/*
 * Shows a web page whose address comes from the "_url_" navigation parameter. Before reading it,
 * Initialize checks internet access; when offline, it opens ConnectionErrorPopUp and waits until
 * the popup completes the TaskCompletionSource passed to it. A missing or blank address throws,
 * and the catch processes the exception and navigates back.
 */
using System.Threading.Tasks;
using Prism.Navigation;
using TelnoZa.Contracts;
using TelnoZa.Extentions;
using Xamarin.Forms;

namespace TelnoZa.ViewModels
{
    public class WebViewPageViewModel : BaseViewModel
    {
        WebViewSource _url;
        public WebViewSource Url
        {
            get => _url;
            set => SetProperty(ref _url, value);
        }

        public WebViewPageViewModel(
            ILogService logService,
            INavigationService navigationService,
            IProfileService profileService,
            Prism.Services.IPageDialogService pageDialogService) 
            : base(logService, navigationService, profileService, pageDialogService)
        {       
        }

        public override async void Initialize(INavigationParameters parameters)
        {
            base.Initialize(parameters);

            try
            {
                IsBusy = true;
                if (!await Extentions.InternetAccess.CheckInternetConnectionAsync())
                {
                    TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();
                    var navigationParameters = new NavigationParameters { { "tcs", tcs } };
                    await NavigateAsync("ConnectionErrorPopUp", navigationParameters);
                    // The result is ignored; loading continues once the popup completes the task.
                    await tcs.Task;
                }

                string url = parameters.GetParam("_url_", "");
                if (string.IsNullOrWhiteSpace(url))
                {
                    throw new System.ArgumentException("Wrong _url_ parameter", "url");
                }
                // The string converts implicitly to a Xamarin.Forms UrlWebViewSource.
                this.Url = url;
                IsBusy = false;
            }
            catch(System.Exception e)
            {
                ProcessException(e);
                await BackAsync();
                return;
            }
        }

    }
}

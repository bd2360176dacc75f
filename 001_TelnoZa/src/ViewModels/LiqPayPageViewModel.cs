/*
 * Hosts a payment page by building the checkout URL from the order's captured payment details and
 * watching the URLs the page navigates to. Initialize appends the URL-encoded "data" and
 * "signature" fields to the base URL. It also replaces the built-in redirect URL with the order's
 * ReturnUrl when one is given. Once OnNavigating sees that redirect URL, it cancels the load, sets
 * IsBusy and opens ProcessedOrderPage for the order. OnNavigated clears IsBusy after each
 * completed load.
 */
using System;
using System.Windows.Input;
using Prism.Navigation;
using Prism.Services;
using TelnoZa.Contracts;
using TelnoZa.Models;
using TelnoZa.Utils;
using Xamarin.Forms;

namespace TelnoZa.ViewModels
{
    public class LiqPayPageViewModel : BaseViewModel
    {
        #region -- Public properties --
        private string _url;
        public string Url
        {
            get => _url;
            set => SetProperty(ref _url, value);
        }

        [AutoInitialize("order", true)]
        public Order Order { get; private set; }

        [AutoInitialize("order_id", true)]
        public string OrderId { get; private set; }

        private ICommand _redirectCommand;
        public ICommand RedirectCommand => _redirectCommand ?? (_redirectCommand = new Command(Redirect));
        #endregion

        public LiqPayPageViewModel(ILogService logService,
            INavigationService navigationService,
            IProfileService profileService,
            IPageDialogService pageDialogService
            ) : base(logService, navigationService, profileService, pageDialogService)
        {

        }

        public override void Initialize(INavigationParameters parameters)
        {
            try
            {
                base.Initialize(parameters);

                // A blank URL throws, and the general catch below logs it, so Url stays unset. A
                // null Order also ends up in that catch.
                string url = Order.Payment?.CapturedDetails?.Url;
                if (String.IsNullOrWhiteSpace(url))
                    throw new ArgumentException("Empty capturedDetails.Url");

                if (!String.IsNullOrWhiteSpace(Order.Payment.CapturedDetails.ReturnUrl))
                    RedirectUrl = Order.Payment.CapturedDetails.ReturnUrl;

                // An empty parsed collection serves as a query builder. Its ToString joins the
                // entries as URL-encoded key=value pairs separated by "&".
                var query = System.Web.HttpUtility.ParseQueryString(String.Empty);

                if (!String.IsNullOrWhiteSpace(Order.Payment.CapturedDetails.Fields?.Data))
                    query["data"] = Order.Payment.CapturedDetails.Fields.Data;

                if (!String.IsNullOrWhiteSpace(Order.Payment.CapturedDetails.Fields?.Signature))
                    query["signature"] = Order.Payment.CapturedDetails.Fields.Signature;

                if (query.Count > 0)
                    url = $"{url}?{query}";

                Url = url;
            }
            catch (InitializeException)
            {
            }
            catch (Exception ex)
            {
                Logger.Error(this, "Initizlize exception", ex);
            }
        }

        #region -- Private helpers --
        /// <summary>
        /// Default redirect target, used only when the order supplies no ReturnUrl.
        /// </summary>
        private string RedirectUrl = "https://www.google.com/successPay";

        private async void Redirect()
        {
            await Navigation.NavigateAsync("ProcessedOrderPage", new NavigationParameters { { "order_id", Order.Id } });
        }
        #endregion

        #region -- Public helpers --
        /// <summary>
        /// Cancels navigation only on an exact string match with RedirectUrl, so any other URL
        /// loads as usual. On a match, Redirect starts without being awaited and cancel is set
        /// straight away.
        /// </summary>
        public void OnNavigating(string url, out bool cancel)
        {
            cancel = false;
            Logger.Trace(this, $"RUL - {url}");
            if (url == RedirectUrl)
            {
                IsBusy = true;
                Redirect();
                cancel = true;
            }
        }

        public void OnNavigated(string url)
        {
            IsBusy = false;
        }
        #endregion
    }
}

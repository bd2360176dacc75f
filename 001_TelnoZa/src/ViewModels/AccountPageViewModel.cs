/*
 * Builds the account menu as a flat list of rows and marker strings, using a signed-in or a guest
 * variant, and swaps it whenever the auth token changes. Initialize picks the first variant from
 * ProfileService.IsAuthorized. After that, the TokenChanged handler rebuilds Account from whether
 * the new token is blank; it is subscribed in the constructor and removed in Dispose. Each row
 * carries a command, and most are lazily created Command instances whose handlers check SetBusy,
 * await a named page navigation and then clear IsBusy. The brand and cooperation rows open web
 * pages through one helper that passes a URL and a title as navigation parameters.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using TelnoZa.Contracts;
using TelnoZa.Localization;
using TelnoZa.Models;
using Prism.Navigation;
using Xamarin.Forms;
using Prism.Services;

namespace TelnoZa.ViewModels
{
    public class AccountPageViewModel : BaseViewModel
    {
        /// <summary>
        /// Held in a field so the TokenChanged handler can be detached in Dispose; the constructor
        /// is the only place it is assigned.
        /// </summary>
        private readonly IAuthService AuthService;

        /// <summary>
        /// Typed as object because it mixes AccountInfo rows with the marker strings "line" and
        /// "separator", so any consumer has to branch on the item type.
        /// </summary>
        private List<object> _account;

        public List<object> Account
        {
            get => _account;
            set => SetProperty(ref _account, value);
        }

        private User _user;

        public User User
        {
            get => _user;
            set => SetProperty(ref _user, value);
        }

        private bool _isLoggedIn;

        public bool IsLoggedIn
        {
            get => _isLoggedIn;
            set => SetProperty(ref _isLoggedIn, value);
        }

        public ICommand ShowVerificationCommand { get; }

        public ICommand GoToNotificationsCommand { get; }

        private ICommand _goToAccountDetailsCommand;

        /// <summary>
        /// The ??= creates the command on the first read and returns that same instance afterwards,
        /// so every rebuild of the menu lists reuses one command per destination.
        /// </summary>
        public ICommand GoToAccountDetailsCommand =>
            _goToAccountDetailsCommand ??= new Command(GoToAccountDetails);

        private ICommand _goToAccountOrdersCommand;

        public ICommand GoToAccountOrdersCommand =>
            _goToAccountOrdersCommand ??= new Command(GoToAccountOrders);

        private ICommand _goToAccountFavoriteCommand;

        public ICommand GoToAccountFavoriteCommand =>
            _goToAccountFavoriteCommand ??= new Command(GoToAccountFavorite);

        private ICommand _goToStoresCommand;

        public ICommand GoToStoresCommand =>
            _goToStoresCommand ??= new Command(GoToStores);

        private ICommand _goToSupportCommand;

        public ICommand GoToSupportCommand =>
            _goToSupportCommand ??= new Command(GoToSupport);

        private ICommand _goToSettingsCommand;

        public ICommand GoToSettingsCommand =>
            _goToSettingsCommand ??= new Command(ExecuteGoToSettingsCommand);

        public ICommand GoToBrandCommand { get; }

        public ICommand GoToCooperationCommand { get; }

        private ICommand _goToContractCommand;

        public ICommand GoToContractCommand =>
            _goToContractCommand ??= new Command(ExecuteGoToContractCommand);

        private ICommand _goToClientCardCommand;

        public ICommand GoToClientCardCommand =>
            _goToClientCardCommand ??= new Command(GoToClientCard);

        public AccountPageViewModel(
                ILogService logService,
                INavigationService navigationService,
                IProfileService profileService,
                IPageDialogService pageDialogService,
                IAuthService authService)
                : base(logService, navigationService, profileService, pageDialogService)
        {
            AuthService = authService;
            // While subscribed, AuthService holds a delegate to this instance, which keeps the
            // view model reachable until Dispose detaches it.
            AuthService.TokenChanged += AuthService_TokenChanged;

            // Opens the verification popup. Unlike the notifications, brand and cooperation
            // commands, this one is not built with GetBusyCommand.
            ShowVerificationCommand = new Prism.Commands.DelegateCommand(async () =>
            {
                await ShowVerificationPopup();
            });

            GoToNotificationsCommand = GetBusyCommand(GoToNotificationsAsync);

            // Both web page commands go through OpenWebViewPage with a fixed address and the
            // localized row text as the page title.
            GoToCooperationCommand = GetBusyCommand(async () => await OpenWebViewPage("https://shop.example/cooperation?for_app=1",
                LocalizationResource.Account_Cooperation));

            GoToBrandCommand = GetBusyCommand(async () => await OpenWebViewPage("https://shop.example/about-us/?for_app=1",
                LocalizationResource.Account_Brand));
        }

        public override async void Initialize(INavigationParameters parameters)
        {
            try
            {
                // Only the starting variant comes from ProfileService.IsAuthorized; later switches
                // come from TokenChanged, so both sources must agree for the menu to match the
                // session.
                if (ProfileService.IsAuthorized)
                    Account = GetLoginnedAccount();
                else
                    Account = GetGuestAccount();

                // Set only after a list was built; an exception skips it and goes to
                // ProcessException instead.
                IsInitialized = true;
            }
            catch (Exception e)
            {
                ProcessException(e);
            }
        }

        public override void Dispose()
        {
            base.Dispose();
            // Without this removal, every token change would keep calling AuthService_TokenChanged
            // and rebuilding Account on a disposed view model.
            AuthService.TokenChanged -= AuthService_TokenChanged;
        }

        /// <summary>
        /// All the menu navigation handlers share this pattern: a false SetBusy result drops the
        /// tap, and IsBusy is reset only after the awaited navigation returns.
        /// </summary>
        private async void GoToAccountDetails()
        {
            if (!SetBusy())
                return;

            await NavigateAsync("UserInfoPage");

            IsBusy = false;
        }

        private async void GoToAccountOrders()
        {
            if (!SetBusy())
                return;

            await NavigateAsync("MyOrdersPage");

            IsBusy = false;
        }

        private async void GoToAccountFavorite()
        {
            if(!SetBusy())
                return;

            // "is_navigate" set to true is the only parameter this destination receives from the
            // menu.
            var navParameters = new NavigationParameters()
            {
                { "is_navigate", true }
            };

            await NavigateAsync("BookmarksPage", navParameters);

            IsBusy = false;
        }

        private async void GoToClientCard()
        {
            if (!SetBusy())
                return;

            await NavigateAsync("ClientCardPage");

            IsBusy = false;
        }

        private async void GoToStores()
        {
            if (!SetBusy())
                return;

            await NavigateAsync("ShopsPage");

            IsBusy = false;
        }

        private async void GoToSupport()
        {
            if (!SetBusy())
                return;

            await NavigateAsync("SupportPage");

            IsBusy = false;
        }

        private async void ExecuteGoToSettingsCommand()
        {
            if (!SetBusy())
                return;

            await NavigateAsync("SettingsPage");

            IsBusy = false;
        }

        private async void ExecuteGoToContractCommand()
        {
            if (!SetBusy())
                return;

            await NavigateAsync("ContractPage");

            IsBusy = false;
        }

        /// <summary>
        /// Returns the navigation task without awaiting it, so the GetBusyCommand lambdas await it.
        /// "_url_" carries the address and "_title_key_" the text passed in, which the callers
        /// supply as a LocalizationResource value.
        /// </summary>
        private Task OpenWebViewPage(string url, string title)
        {
            var navParameters = new NavigationParameters()
            {
                { "_url_", url },
                { "_title_key_", title }
            };

            return NavigateAsync("WebViewPage", navParameters);
        }

        /// <summary>
        /// Returns Task rather than void because it is wrapped by GetBusyCommand; it still performs
        /// its own SetBusy check and reset.
        /// </summary>
        private async Task GoToNotificationsAsync()
        {
            if (!SetBusy())
                return;

            await NavigateAsync("NotificationsPage");

            IsBusy = false;
        }

        /// <summary>
        /// Signed-in menu with 11 rows, each followed by "line". "line", "separator", "line"
        /// triples split it into groups after Shops, Support and Settings. Each call creates new
        /// AccountInfo objects but reuses the same lazily created commands.
        /// </summary>
        private List<object> GetLoginnedAccount()
        {
            return new List<object>
            {
                new AccountInfo
                {
                    Icon = "ic_profile_gray",
                    NameValue = LocalizationResource.Account_MyInfo,
                    Command = GoToAccountDetailsCommand
                },

                "line",

                new AccountInfo
                {
                    Icon = "ic_orders_gray",
                    NameValue = LocalizationResource.Account_MyOrders,
                    Command = GoToAccountOrdersCommand
                },

                "line",

                new AccountInfo
                {
                    Icon = "ic_favorite_gray",
                    NameValue = LocalizationResource.Account_Favorites,
                    Command = GoToAccountFavoriteCommand
                },

                "line",

                new AccountInfo
                {
                    Icon = "ic_client_card",
                    NameValue = LocalizationResource.Account_ClientCard,
                    Command = GoToClientCardCommand
                },

                "line",
                
                new AccountInfo
                {
                    Icon = "ic_notifications",
                    NameValue = LocalizationResource.Account_Notifications,
                    Command = GoToNotificationsCommand
                },

                "line",

                new AccountInfo
                {
                    Icon = "ic_store",
                    NameValue = LocalizationResource.Account_Shops,
                    Command = GoToStoresCommand
                },

                "line",
                "separator",
                "line",
                
                new AccountInfo
                {
                    Icon = "ic_support_gray",
                    NameValue = LocalizationResource.Account_Support,
                    Command = GoToSupportCommand
                },

                "line",
                "separator",
                "line",

                new AccountInfo
                {
                    Icon = "ic_blog_gray",
                    NameValue = LocalizationResource.Account_Settings,
                    Command = GoToSettingsCommand
                },

                "line",
                "separator",
                "line",

                new AccountInfo
                {
                    Icon = "ic_blog_gray",
                    NameValue = LocalizationResource.Account_Brand,
                    Command = GoToBrandCommand
                },

                "line",

                new AccountInfo
                {
                    Icon = "ic_blog_gray",
                    NameValue = LocalizationResource.Account_Cooperation,
                    Command = GoToCooperationCommand
                },

                "line",
                
                new AccountInfo
                {
                    Icon = "ic_blog_gray",
                    NameValue = LocalizationResource.Account_Contract,
                    Command = GoToContractCommand
                },

                "line"
            };
        }

        /// <summary>
        /// Guest menu with 8 rows. It drops My info, My orders, Client card and Notifications, and
        /// puts an authorize row first that is bound to ShowVerificationCommand. Separator triples
        /// follow Favorites, Shops, Support and Settings.
        /// </summary>
        private List<object> GetGuestAccount()
        {
            return new List<object>
            {
                new AccountInfo
                {
                    Icon = "ic_profile_gray",
                    NameValue = LocalizationResource.Account_Authorize,
                    Command = ShowVerificationCommand
                },

                "line",

                new AccountInfo
                {
                    Icon = "ic_favorite_gray",
                    NameValue = LocalizationResource.Account_Favorites,
                    Command = GoToAccountFavoriteCommand
                },

                "line",
                "separator",
                "line",

                new AccountInfo
                {
                    Icon = "ic_store",
                    NameValue = LocalizationResource.Account_Shops,
                    Command = GoToStoresCommand
                },

                "line",
                "separator",
                "line",

                new AccountInfo
                {
                    Icon = "ic_support_gray",
                    NameValue = LocalizationResource.Account_Support,
                    Command = GoToSupportCommand
                },

                "line",
                "separator",
                "line",

                new AccountInfo
                {
                    Icon = "ic_blog_gray",
                    NameValue = LocalizationResource.Account_Settings,
                    Command = GoToSettingsCommand
                },

                "line",
                "separator",
                "line",

                new AccountInfo
                {
                    Icon = "ic_blog_gray",
                    NameValue = LocalizationResource.Account_Brand,
                    Command = GoToBrandCommand
                },

                "line",

                new AccountInfo
                {
                    Icon = "ic_blog_gray",
                    NameValue = LocalizationResource.Account_Cooperation,
                    Command = GoToCooperationCommand
                },

                "line",

                new AccountInfo
                {
                    Icon = "ic_blog_gray",
                    NameValue = LocalizationResource.Account_Contract,
                    Command = GoToContractCommand
                },

                "line"
            };
        }

        private Task ShowVerificationPopup()
        {
            // Navigates by page name only; no parameters reach the popup.
            return NavigateAsync("VerificationPopup");
        }

        /// <summary>
        /// Chooses by token content: any non-blank token yields the signed-in list, while null,
        /// empty or whitespace yields the guest list. For example, a token of "   " counts as
        /// signed out.
        /// </summary>
        private void AuthService_TokenChanged(object sender, TokenChangedEventArgs e)
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(e.Token))
                {
                    Account = GetLoginnedAccount();
                }
                else
                {
                    Account = GetGuestAccount();
                }
            }
            catch (Exception exception)
            {
                // Account is assigned only after a list is fully built, so a failure here leaves
                // the previous menu in place.
                ProcessException(exception);
            }
        }
    }
}

/*
 * Offers three choices, sign in, register or continue as guest, and answers each by navigating
 * back with one flag parameter: "sign_in", "sign_up", or "show_popup" set to false. No signing in
 * happens here; acting on the flag is left to the page it returns to.
 */
using System.Windows.Input;
using System.Threading.Tasks;

using Prism.Navigation;
using Prism.Services;

using TelnoZa.Contracts;
using TelnoZa.Localization;

using Xamarin.Forms;
using System;

namespace TelnoZa.ViewModels
{
    public class VerificationPageViewModel : BaseViewModel
    {
        #region [ Properties ]
        /// <summary>
        /// Image resource name built from the current UI language, e.g. "login_en" for English.
        /// </summary>
        public string ImageUrl => "login_" + LocalizationResource.Culture.TwoLetterISOLanguageName;
        #endregion

        #region [ Commands ]
        ICommand _loginCommand;
        public ICommand LoginCommand =>
            _loginCommand ??
            (_loginCommand = new Command(async () => await ExecuteLoginCommand()));
        ICommand _registerCommand;
        public ICommand RegisterCommand =>
            _registerCommand ??
            (_registerCommand = new Command(async () => await ExecuteRegisterCommand()));

        ICommand _loginAsGuestCommand;
        public ICommand LoginAsGuestCommand =>
            _loginAsGuestCommand ??
            (_loginAsGuestCommand = new Command(ExecuteLoginAsGuestCommand));

        #endregion

        #region [ Constructors ]
        public VerificationPageViewModel(
            ILogService logService,
            INavigationService navigationService,
            IProfileService profileService,
            IPageDialogService pageDialogService)
            : base(logService, navigationService, profileService, pageDialogService)
        {
           
        }
        #endregion

        #region [ Methods ]

        private async Task ExecuteLoginCommand()
        {
            // Returns early when SetBusy reports false; IsBusy is cleared only after the back
            // navigation completes. The guest command below skips this check.
            if (!SetBusy())
                return;

            var result = new NavigationParameters();
            result.Add("sign_in", true);
            

            await BackAsync(result);
            IsBusy = false;
        }

        private async Task ExecuteRegisterCommand()
        {
            if (!SetBusy())
                return;

            var result = new NavigationParameters();
            result.Add("sign_up", true);
            

            await BackAsync(result);
            IsBusy = false;
        }

        private async void ExecuteLoginAsGuestCommand()
        {
            var result = new NavigationParameters();
            result.Add("show_popup", false);
            await BackAsync(result);
        }

        #endregion
    }
}

/*
 * Backs the popup shown before checkout to a user who is not authorized. Each of its three
 * commands navigates back with "authorization_before_checkout" plus one key for the choice:
 * "continue_checkout", "sign_in" or "sign_up". The cart page skips its next activation reload
 * whenever the shared key is present, and resumes checkout only for "continue_checkout".
 */
using Prism.Navigation;
using Prism.Services;
using System;
using System.Windows.Input;
using TelnoZa.Contracts;

namespace TelnoZa.ViewModels
{
    public class CashbackAuthorizationAlertPopupViewModel : BaseViewModel
    {
        public CashbackAuthorizationAlertPopupViewModel(ILogService logService, INavigationService navigationService, IProfileService profileService,
            IPageDialogService pageDialogService) : base(logService, navigationService, profileService, pageDialogService)
        {
        }

        private async void ContinueAsGuest()
        {
            var parameters = CreateNavigationParameters();
            // This key makes the cart page's OnNavigatedTo call ContinueCheckout, so a guest
            // proceeds without signing in.
            parameters.Add("continue_checkout", true);
            await BackAsync(parameters);
        }

        private async void SignIn()
        {
            var parameters = CreateNavigationParameters();
            parameters.Add("sign_in", true);
            await BackAsync(parameters);
        }

        private async void SignUp()
        {
            var parameters = CreateNavigationParameters();
            parameters.Add("sign_up", true);
            await BackAsync(parameters);
        }

        /// <summary>
        /// Every result carries this key so that the receiving page can tell the return came from
        /// this popup.
        /// </summary>
        private NavigationParameters CreateNavigationParameters()
        {
            var parameters = new NavigationParameters();
            parameters.Add("authorization_before_checkout", true);
            return parameters;
        }

        private ICommand _guestCommand;
        public ICommand GuestCommand => _guestCommand ?? (_guestCommand = new Xamarin.Forms.Command(ContinueAsGuest));

        private ICommand _signInCommand;
        public ICommand SignInCommand => _signInCommand ?? (_signInCommand = new Xamarin.Forms.Command(SignIn));

        private ICommand _signUpCommand;
        public ICommand SignUpCommand => _signUpCommand ?? (_signUpCommand = new Xamarin.Forms.Command(SignUp));
    }
}

/*
 * Drives the sign-in screen. It checks the typed email and password, calls the auth service, then
 * merges the cart held before sign-in into the account's cart and goes back to the previous page.
 * Sign-up, guest access and password reset run through the other commands. Every user-facing
 * problem is shown as a localized alert instead of being thrown: a validation failure, a rejected
 * login, a cart merge notice or an exception. The command handlers are async void, so anything
 * escaping them would not reach a caller.
 */
using Prism.Navigation;
using Prism.Services;
using System;
using System.Net;
using System.Text.RegularExpressions;
using System.Windows.Input;
using TelnoZa.Annotations;
using TelnoZa.Contracts;
using TelnoZa.CoreResources;
using TelnoZa.Localization;
using TelnoZa.Utils;
using Xamarin.Forms;

namespace TelnoZa.ViewModels
{
    public class SignInPageViewModel : BaseViewModel
    {
        #region -- Private helpers --
        private string _email;
        private string _password;
        private bool _isAuthBeforeCheckout;

        private readonly IAuthService _authService;
        private readonly IOrderService _orderService;
        #endregion

        public string Email { get => _email; set => SetProperty(ref _email, value); }
        public string Password { get => _password; set => SetProperty(ref _password, value); }

        /// <summary>
        /// Tagged with the AUTH_BEFORE_CHECKOUT key and a false argument. Nothing in this class
        /// assigns the property, since its setter is private and unused here. When it is true, a
        /// successful sign-in sends CONTINUE_CHECKOUT back to the previous page.
        /// </summary>
        [AutoInitialize(Constants.AUTH_BEFORE_CHECKOUT, false)]
        public bool IsAuthBeforeCheckout { get => _isAuthBeforeCheckout; private set => SetProperty(ref _isAuthBeforeCheckout, value); }

        #region -- Commands --
        private ICommand _forgotPassCommand;
        /// <summary>
        /// Each command is created on first read and cached in its backing field, so every later
        /// read returns the same instance.
        /// </summary>
        public ICommand ForgotPassCommand => _forgotPassCommand ?? (_forgotPassCommand = new Command(ExecuteForgotPassCommand));

        private ICommand _signInCommand;
        public ICommand SignInCommand => _signInCommand ?? (_signInCommand = new Command(ExecuteSignInCommand));

        private ICommand _registerCommand;
        public ICommand RegisterCommand => _registerCommand ?? (_registerCommand = new Command(ExecuteRegisterCommand));

        private ICommand _loginAsGuestCommand;
        public ICommand LoginAsGuestCommand => _loginAsGuestCommand ?? (_loginAsGuestCommand = new Command(ExecuteLoginAsGuestCommand));
        #endregion

        public SignInPageViewModel(ILogService logService, INavigationService navigationService, IProfileService profileService, IPageDialogService pageDialogService, IAuthService authService, IOrderService orderService)
               : base(logService, navigationService, profileService, pageDialogService)
        {
            _authService = authService;
            _orderService = orderService;
        }

        /// <summary>
        /// Handles login as guest
        /// </summary>
        [RunBusy]
        private async void ExecuteLoginAsGuestCommand()
        {
            // Guest access signs nothing in. It only calls BackAsync without parameters, so the
            // previous page never gets the continue-checkout flag this way.
            await BackAsync();
        }

        /// <summary>
        /// Navigates sign in page to sign up
        /// </summary>
        [RunBusy]
        private async void ExecuteRegisterCommand()
        {
            await Navigation.NavigateAsync(PageNames.SignUpPage);
        }

        /// <summary>
        /// Signs user in
        /// </summary>
        [RunBusy]
        private async void ExecuteSignInCommand()
        {
            try
            {
                // The email must be non-blank and match Constants.EMAIL_REGEX before the password
                // is looked at. A bad email together with an empty password produces only the
                // email alert.
                if (string.IsNullOrWhiteSpace(Email) || !Regex.IsMatch(Email, Constants.EMAIL_REGEX))
                {
                    await PageDialogService.DisplayAlertAsync(
                        LocalizationResource.Error,
                        LocalizationResource.SignUp_IncorrectEmail,
                        LocalizationResource.Ok);
                    return;
                }

                // Only blankness is checked here. The length rule is applied on sign-up, not on
                // sign-in.
                if(string.IsNullOrWhiteSpace(Password))
                {
                    await PageDialogService.DisplayAlertAsync(
                        LocalizationResource.Error,
                        LocalizationResource.SignIn_EnterPassword,
                        LocalizationResource.Ok);
                    return;
                }

                // The cart token is read before SignIn so that the token in effect before
                // authentication is the one passed to MergeCartsAsync, whatever the sign-in call
                // does to CartToken.
                var oldToken = _orderService.CartToken;
                var resp = await _authService.SignIn(Email, Password);
                if (resp.Succeed)
                {

                    // The merge result is a message string compared with localized resources. The
                    // merge notice gets a Warning title, an assign failure or conflict gets a
                    // Sorry title, and any other non-blank text gets an Error title. Null or blank
                    // text shows nothing. Navigation back follows in every case.
                    var mergeResult = await _orderService.MergeCartsAsync(oldToken);
                    if (mergeResult == LocalizationResource.Cart_MergeCarts)
                    {
                        await PageDialogService.DisplayAlertAsync(
                            LocalizationResource.Warning,
                            mergeResult,
                            LocalizationResource.Ok);
                    }
                    else if (mergeResult == LocalizationResource.Cart_AssignFail || mergeResult == LocalizationResource.Cart_MergeConflict)
                    {
                        await PageDialogService.DisplayAlertAsync(LocalizationResource.Sorry, mergeResult, LocalizationResource.Ok);
                    }
                    else if (!string.IsNullOrWhiteSpace(mergeResult))
                    {
                        await PageDialogService.DisplayAlertAsync(LocalizationResource.Error, mergeResult, LocalizationResource.Ok);
                    }

                    // The parameter set is always created, possibly empty. BackAsync receives the
                    // continue-checkout flag only when IsAuthBeforeCheckout is true.
                    NavigationParameters parameters = new NavigationParameters();
                    if (IsAuthBeforeCheckout)
                        parameters.Add(Constants.CONTINUE_CHECKOUT, true);

                    await BackAsync(parameters);

                }
                else
                {
                    // Only 400 and 401 responses show the server's own Errors text. Any other
                    // status, such as 500, shows the generic try-later message.
                    var errorMessage = resp.StatusCode == HttpStatusCode.BadRequest || resp.StatusCode == HttpStatusCode.Unauthorized
                        ? resp.Errors : LocalizationResource.ErrorTryLater;
                    await PageDialogService.DisplayAlertAsync(
                        LocalizationResource.Error,
                        errorMessage,
                        LocalizationResource.Ok);

                }
            }
            catch (Exception e)
            {
                // Exceptions from validation, sign-in, merging or navigation are logged at debug
                // level and replaced by the default error alert.
                Logger.Debug(this, null, e);
                await ShowDefaultErrorAsync();
            }
        }

        /// <summary>
        /// Sends reference to email to reset password
        /// </summary>
        [RunBusy]
        private async void ExecuteForgotPassCommand()
        {
            // IsBusy is set here and cleared in finally, so every early return, declined
            // confirmation or exception releases the busy state.
            IsBusy = true;
            try
            {
                // This uses IsNullOrEmpty rather than IsNullOrWhiteSpace, so a whitespace-only
                // email reaches the regex check instead of being rejected up front.
                if (String.IsNullOrEmpty(Email) || !Regex.IsMatch(Email, Constants.EMAIL_REGEX))
                {
                    await PageDialogService.DisplayAlertAsync(
                        LocalizationResource.Error,
                        LocalizationResource.SignUp_IncorrectEmail,
                        LocalizationResource.Ok);
                    return;
                }

                // The confirmation shows the target address under the reset message. Choosing No
                // ends the command without any request.
                if (await PageDialogService.DisplayAlertAsync(
                    LocalizationResource.SignIn_PasswordResetTitle,
                    LocalizationResource.SignIn_PasswordResetMessage + "\n" + Email,
                    LocalizationResource.Alert_Yes,
                    LocalizationResource.Alert_No))
                {
                    var resp = await _authService.RequestPasswordResetAsync(Email);
                    // A failed reset request shows the default error and skips the reset-sent
                    // confirmation.
                    if (!resp.Succeed)
                    {
                        await ShowDefaultErrorAsync();
                        return;
                    }
                    await PageDialogService.DisplayAlertAsync(
                    LocalizationResource.SignIn_PasswordResetTitle,
                    LocalizationResource.SignIn_PasswordResetSent,
                    LocalizationResource.Ok);
                }

            }
            catch (Exception e)
            {
                Logger.Debug(this, null, e);
                await ShowDefaultErrorAsync();
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}

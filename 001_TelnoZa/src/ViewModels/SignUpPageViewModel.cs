/*
 * Drives the registration screen. It checks the name, phone, email and password fields in a fixed
 * order and stops at the first failure with a localized alert, then registers the user through the
 * auth service. On success, the new id is stored on the User and the cart held before registration
 * is merged, as on sign-in. The page then goes back, carrying the continue-checkout flag when
 * IsAuthBeforeCheckout is true. Server rejections and exceptions are reported as alerts as well.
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
using TelnoZa.Models;
using TelnoZa.Utils;
using Xamarin.Forms;

namespace TelnoZa.ViewModels
{
    public class SignUpPageViewModel : BaseViewModel
    {
        #region -- Private helpers --
        private User _user;
        private string _password;
        private string _confirmPassword;
        private bool _isAuthBeforeCheckout;

        private readonly IAuthService AuthService;
        private readonly IOrderService OrderService;
        #endregion

        #region -- Public properties --
        public User User { get => _user; set => SetProperty(ref _user, value); }
        public string Password { get => _password; set => SetProperty(ref _password, value); }
        public string ConfirmPassword { get => _confirmPassword; set => SetProperty(ref _confirmPassword, value); }

        /// <summary>
        /// As on the sign-in page, nothing in this class assigns this property. When it is true, a
        /// successful registration passes CONTINUE_CHECKOUT back.
        /// </summary>
        [AutoInitialize(Constants.AUTH_BEFORE_CHECKOUT, false)]
        public bool IsAuthBeforeCheckout { get => _isAuthBeforeCheckout; private set => SetProperty(ref _isAuthBeforeCheckout, value);}

        #endregion

        #region -- Commands --
        private ICommand _signUpCommand;
        public ICommand SignUpCommand => _signUpCommand ?? (_signUpCommand = new Command(ExecuteSignUpCommand));
        #endregion

        public SignUpPageViewModel(ILogService logService, INavigationService navigationService, IProfileService profileService, IPageDialogService pageDialogService, IAuthService authService, IOrderService orderService)
                : base(logService, navigationService, profileService, pageDialogService)
        {
            AuthService = authService;
            OrderService = orderService;
            
            // A User exists from construction, so bindings to its properties and the reads in
            // ExecuteSignUpCommand have an object to work on.
            User = new User();
            
        }

        [RunBusy]
        private async void ExecuteSignUpCommand()
        {
            try
            {
                // A missing first name counts as length 0, so null, empty and one-character names
                // fail. Two characters pass.
                if ((User?.FirstName?.Length ?? 0) < 2)
                {
                    await PageDialogService.DisplayAlertAsync(
                        LocalizationResource.Error,
                        LocalizationResource.FirstName_TooShort,
                        LocalizationResource.Ok);
                    return;
                }
                if ((User?.LastName?.Length ?? 0) < 2)
                {
                    await PageDialogService.DisplayAlertAsync(
                        LocalizationResource.Error,
                        LocalizationResource.LastName_TooShort,
                        LocalizationResource.Ok);
                    return;
                }

                // Only spaces, plus signs, hyphens and parentheses are removed; for example, +38
                // (050) 123-45-67 becomes 380501234567. Any other character, such as a dot or a
                // letter, stays and counts toward the length. A null number stays null and is
                // caught by the blank check below.
                var phoneNumber = User.PhoneNumber?.Replace(" ", "").Replace("+", "").Replace("-", "").Replace("(", "").Replace(")", "");
                // All four required fields are checked together, share one generic alert, and are
                // checked before any format rule runs.
                if (string.IsNullOrWhiteSpace(phoneNumber) || string.IsNullOrWhiteSpace(User.Email)
                    || string.IsNullOrWhiteSpace(Password) || string.IsNullOrWhiteSpace(ConfirmPassword))
                {
                    await PageDialogService.DisplayAlertAsync(
                        LocalizationResource.Error,
                        LocalizationResource.Ckeckout_ErrorText,
                        LocalizationResource.Ok);
                    return;
                }

                // Exactly 12 characters are required after stripping, as in the 380501234567
                // example. Eleven or thirteen characters fail.
                if (phoneNumber.Length != 12)
                {
                    await PageDialogService.DisplayAlertAsync(
                        LocalizationResource.Error,
                        LocalizationResource.SupportPage_IncorrectPhoneNumber,
                        LocalizationResource.Ok);
                    return;
                }

                // The cleaned number replaces what was typed before the email and password checks
                // run. A later failure therefore still leaves the stripped form in
                // User.PhoneNumber.
                User.PhoneNumber = phoneNumber;

                if (!Regex.IsMatch(User.Email, Constants.EMAIL_REGEX))
                {
                    await PageDialogService.DisplayAlertAsync(
                        LocalizationResource.Error,
                        LocalizationResource.SignUp_IncorrectEmail,
                        LocalizationResource.Ok);
                    return;
                }

                // Res.MinimumPasswordLength sets the lower bound. The match with ConfirmPassword
                // is checked only after the length passes.
                if (Password.Length < Res.MinimumPasswordLength)
                {
                    await PageDialogService.DisplayAlertAsync(
                        LocalizationResource.Error,
                        LocalizationResource.Password_TooShort,
                        LocalizationResource.Ok);
                    return;
                }

                if (Password != ConfirmPassword)
                {
                    await PageDialogService.DisplayAlertAsync(
                        LocalizationResource.Error,
                        LocalizationResource.SignUp_PassMistmatch,
                        LocalizationResource.Ok);
                    return;
                }

                // The token is read before RegisterNew, so the cart token in effect before
                // registration is the one passed to MergeCartsAsync.
                var oldToken = OrderService.CartToken;
                var resp = await AuthService.RegisterNew(User, Password);
                if (resp.Succeed)
                {
                    // The response object is stored as the new user's id before the cart merge
                    // runs.
                    User.Id = resp.ResponseObject;
                    var mergeResult = await OrderService.MergeCartsAsync(oldToken);
                    // The mapping is the same as on sign-in: the merge notice shows as Warning, an
                    // assign failure or conflict as Sorry, and other non-blank text as Error.
                    // Blank shows nothing, and navigation back follows in every case.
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

                    NavigationParameters parameters = new NavigationParameters();
                    if (IsAuthBeforeCheckout)
                        parameters.Add(Constants.CONTINUE_CHECKOUT, true);

                    await Navigation.GoBackAsync(parameters);
                }
                else
                {
                    // Only a 400 response shows the server's Errors text. Any other failure status
                    // shows the try-later message.
                    await PageDialogService.DisplayAlertAsync(
                        LocalizationResource.Error,
                        resp.StatusCode == HttpStatusCode.BadRequest ? resp.Errors : LocalizationResource.ErrorTryLater,
                        LocalizationResource.Ok);
                }
            }
            catch (Exception ex)
            {
                // Unlike sign-in, the raw exception message is shown to the user, and the
                // exception is then passed to ProcessException.
                await PageDialogService.DisplayAlertAsync(
                    LocalizationResource.Error,
                    ex.Message,
                    LocalizationResource.Ok);

                ProcessException(ex);
            }
        }
    }
}

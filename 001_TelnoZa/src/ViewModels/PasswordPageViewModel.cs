/*
 * Changes the signed-in user's password from three text fields. ChangePassword runs three checks
 * in a fixed order: every field filled, new password equal to its confirmation, and new password
 * long enough. It stops at the first check that fails and shows its message. Only then does it
 * call the auth service with the user's id and both passwords. It navigates back on success and
 * shows a generic error on a failed result or an exception.
 */
using System.Windows.Input;
using Prism.Navigation;
using Prism.Services;
using TelnoZa.Contracts;
using TelnoZa.CoreResources;
using TelnoZa.Extentions;
using TelnoZa.Localization;
using TelnoZa.Models;
using TelnoZa.Utils;
using Xamarin.Forms;

namespace TelnoZa.ViewModels
{
    class PasswordPageViewModel : BaseViewModel
    {
        string _currentPassword;
        string _newPassword;
        string _confirmNewPassword;

        readonly IAuthService AuthService;

        ICommand _changePasswordCommand;

        /// <summary>
        /// Both minimum-length values are exposed so the page can bind to them; the check in
        /// ChangePassword uses the numeric one.
        /// </summary>
        public string MinimumPasswordLengthStr => Res.MinimumPasswordLengthStr;
        public int MinimumPasswordLength => Res.MinimumPasswordLength;

        public string CurrentPassword
        {
            get => _currentPassword;
            set => SetProperty(ref _currentPassword, value);
        }
        public string NewPassword
        {
            get => _newPassword;
            set => SetProperty(ref _newPassword, value);
        }
        public string ConfirmNewPassword
        {
            get => _confirmNewPassword;
            set => SetProperty(ref _confirmNewPassword, value);
        }

        /// <summary>
        /// Passed as the "user" navigation parameter. Because the flag here is false, User can be
        /// left null, and the User.Id read in ChangePassword then goes to the catch block.
        /// </summary>
        [AutoInitialize("user", false)]
        public User User { get; private set; }

        /// <summary>
        /// Created on first access and then reused.
        /// </summary>
        public ICommand ChangePasswordCommand =>
            _changePasswordCommand ?? (_changePasswordCommand = new Command(ChangePassword));

        public PasswordPageViewModel(
            ILogService logService,
            INavigationService navigationService,
            IProfileService profileService,
            IPageDialogService pageDialogService,
            IAuthService authService)
            : base(logService, navigationService, profileService, pageDialogService)
        {
            AuthService = authService;
        }

        async void ChangePassword()
        {
            // SetBusy prevents a double submit. Each early return below is inside the try, so the
            // finally block still clears IsBusy.
            if (!SetBusy())
                return;
            try
            {
                // Any empty field reuses the checkout error text. Whitespace-only values pass here
                // because only null and empty are rejected.
                if (string.IsNullOrEmpty(CurrentPassword)
                    || string.IsNullOrEmpty(NewPassword)
                    || string.IsNullOrEmpty(ConfirmNewPassword))
                {
                    await PageDialogService.DisplayAlertAsync(
                        LocalizationResource.Error,
                        LocalizationResource.Ckeckout_ErrorText,
                        LocalizationResource.Ok);
                    return;
                }
                if (NewPassword != ConfirmNewPassword)
                {
                    await PageDialogService.DisplayAlertAsync(
                        LocalizationResource.Error,
                        LocalizationResource.UserInfo_PasswordsDontMatch,
                        LocalizationResource.Ok);
                    return;
                }
                // Length counts UTF-16 code units. If the minimum were 8, a 7-character password
                // would fail here, and the message is formatted with the minimum.
                if (NewPassword.Length < MinimumPasswordLength)
                {
                    await PageDialogService.DisplayAlertAsync(
                        LocalizationResource.Error,
                        string.Format(LocalizationResource.UserInfo_PasswordMinLengthError, MinimumPasswordLength),
                        LocalizationResource.Ok);
                    return;
                }

                var result = await AuthService.UpdatePasswordAsync(User.Id, CurrentPassword, NewPassword);
                // A result that does not succeed shows only the generic error, so the user is not
                // told whether the current password was wrong.
                if (result.Succeed)
                {
                    await BackAsync();
                }
                else
                {
                    await ShowDefaultErrorAsync();
                }
            }
            catch(System.Exception ex)
            {
                ProcessException(ex);
                await ShowDefaultErrorAsync();
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}

/*
 * Backs the profile page: it shows the current user, detects unsaved edits, validates and saves
 * them, and handles logout and account deletion. Initialize makes two separate copies of the
 * loaded user; User is bound and edited, while UnchangedUser stays as the baseline. UserChanged
 * compares the two to set IsChanged, and SaveUserInfo validates, normalizes the phone, saves a
 * copy and resets the baseline. Logout and deletion both end in LogOut, which signs out, updates
 * device info and leaves the page.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Text.RegularExpressions;

using Prism.Navigation;
using Prism.Services;

using Xamarin.Essentials;
using Xamarin.Forms;

using TelnoZa.Contracts;
using TelnoZa.Localization;
using TelnoZa.Models;
using TelnoZa.Views.Pages;

namespace TelnoZa.ViewModels
{
    public class UserInfoPageViewModel : BaseViewModel
    {
        readonly IAuthService _authService;
        readonly ICommonService _commonService;

        #region [  Properties  ]

        User _user;
        public User User
        {
            get => _user;
            set => SetProperty(ref _user, value);
        }

        /// <summary>
        /// Baseline for change detection, replaced only on load and after a successful save.
        /// </summary>
        User UnchangedUser { get; set; }

        public string Image {
            // Falls back to the "ic_bottom_person" image when the user has no image path.
            get => string.IsNullOrEmpty(User?.ImagePath) ? "ic_bottom_person" : User.ImagePath;
            set
            {
                if (User != null)
                    User.ImagePath = value;
                // Raised even when User is null, so the view re-reads the fallback image.
                RaisePropertyChanged();
            }
        }

        bool _isChanged;
        public bool IsChanged
        {
            get => _isChanged;
            set => SetProperty(ref _isChanged, value);
        }
        #endregion

        #region [  Commands  ]

        public ICommand ChangeUserInfoCommand { get; }
        public ICommand LogoutCommand { get; }
        public ICommand SaveUserInfoCommand { get; }
        public ICommand DeleteAccountCommand { get; }

        #endregion

        #region [  Constructors  ]

        public UserInfoPageViewModel(
            ILogService logService,
            INavigationService navigationService,
            IProfileService profileService,
            IPageDialogService pageDialogService,
            IAuthService authService,
            ICommonService commonService)
            : base(logService, navigationService, profileService, pageDialogService)
        {
            this._authService = authService;
            this._commonService = commonService;

            // The command parameter is turned into a string, and only "password" leads anywhere.
            ChangeUserInfoCommand = new Command(async (ob) => await ChangeUserInfo(ob.ToString()));
            LogoutCommand = GetBusyCommand(LogOut);
            SaveUserInfoCommand = GetBusyCommand(SaveUserInfo);
            DeleteAccountCommand = GetBusyCommand(AskForDeletionAsync);
        }

        #endregion

        #region [  Methods  ]

        public override async void Initialize(INavigationParameters parameters)
        {
            base.Initialize(parameters);

            try
            {
                var user = await ProfileService.GetCurrentUserAsync();

                // Two separate instances, so edits made through User never touch the baseline.
                User = CopyUser(user);
                UnchangedUser = CopyUser(user);

                IsInitialized = true;
            }
            catch (Exception ex)
            {
                ProcessException(ex);
                await ShowDefaultErrorAsync();
                await BackAsync();
                return;
            }
        }

        private async Task ChangeUserInfo(string property)
        {
            if(property == "password")
            {
                NavigationParameters parameters = new NavigationParameters() { { "user", User } };
                await Navigation.NavigateAsync(nameof(PasswordPage), parameters);
            }
        }

        private async Task LogOut()
        {
            await _authService.SignOut();
            // Runs after sign-out, once the token has been cleared.
            await _commonService.UpdateDeviceInfoAsync();
            await BackAsync();
        }

        /// <summary>
        /// Copies only these six fields; any other User members keep their defaults in the copy.
        /// </summary>
        private User CopyUser(User user) =>
            new User
            {
                Id = user.Id,
                Email = user.Email,
                PhoneNumber = user.PhoneNumber,
                FirstName = user.FirstName,
                LastName = user.LastName,
                ImagePath = user.ImagePath
            };

        public void UserChanged()
        {
            // Ignores edits fired while the page is still loading and User may be null.
            if (!IsInitialized)
                return;

            try
            {
                // Email and names are compared as entered; the phone is stripped of spaces, "+",
                // "-", "(" and ")" before comparing, e.g. "(050) 123-45-67" becomes "0501234567",
                // to match a baseline saved in that form.
                IsChanged = User.Email != UnchangedUser.Email || 
                    User.FirstName != UnchangedUser.FirstName || 
                    User.LastName != UnchangedUser.LastName || 
                    User.PhoneNumber.Replace(" ", "").Replace("+", "").Replace("-", "").Replace("(", "").Replace(")", "") != UnchangedUser.PhoneNumber;
            }
            catch (Exception ex)
            {
                // A null field, such as a missing phone, throws in Replace and is handled here,
                // leaving IsChanged as it was.
                ProcessException(ex);
                return;
            }
        }

        async Task SaveUserInfo()
        {
            if (!SetBusy())
                return;

            try
            {
                // The checks run in order and stop at the first failure, so only one alert is
                // shown.
                if (!await ValidatePhoneNumberAsync()) return;
                if (!await ValidateFirstNameAsync()) return;
                if (!await ValidateLastNameAsync()) return;

                User.FirstName = User.FirstName.Trim();
                User.LastName = User.LastName.Trim();
                // Uses the same stripping as UserChanged, so right after saving the new baseline
                // compares equal to the edited field.
                User.PhoneNumber = User?.PhoneNumber.Replace(" ", "").Replace("+", "").Replace("-", "").Replace("(", "").Replace(")", "");

                // The service receives a copy, and the baseline is reset only if the update did
                // not throw.
                await ProfileService.UpdateUserAsync(CopyUser(User));
                UnchangedUser = CopyUser(User);
                await PageDialogService.DisplayAlertAsync(LocalizationResource.UserInfo_DataUpdated, LocalizationResource.UserInfo_SavingSuccess, LocalizationResource.Ok);

                IsChanged = false;
            }
            catch (Exception ex)
            {
                await ShowDefaultErrorAsync();
                Logger.Debug(this, null, ex);
            }
            finally
            {
                IsBusy = false;
            }
        }

        async Task<bool> ValidatePhoneNumberAsync()
        {
            // Fails when the phone is blank or the pattern finds no match; the pattern is not
            // anchored, so any matching part passes, e.g. "123 45 67" or "(050)12-34".
            if((!string.IsNullOrWhiteSpace(User?.PhoneNumber) && !Regex.Match(User?.PhoneNumber, @"\(?\d{3}\)?-? *\d{2}-? *-?\d{2}").Success) || string.IsNullOrWhiteSpace(User?.PhoneNumber))
            {
                await PageDialogService.DisplayAlertAsync(LocalizationResource.Error, LocalizationResource.SupportPage_IncorrectPhoneNumber, LocalizationResource.Ok);
                return false;
            }
            return true;
        }

        async Task<bool> ValidateFirstNameAsync()
        {
            if (string.IsNullOrWhiteSpace(User?.FirstName))
            {
                await PageDialogService.DisplayAlertAsync(LocalizationResource.Error, LocalizationResource.UserInfo_EmptyFirstname, LocalizationResource.Ok);
                return false;
            }
            return true;
        }

        async Task<bool> ValidateLastNameAsync()
        {
            if (string.IsNullOrWhiteSpace(User?.LastName))
            {
                await PageDialogService.DisplayAlertAsync(LocalizationResource.Error, LocalizationResource.UserInfo_EmptyLastname, LocalizationResource.Ok);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Proceeds only when the chosen button text equals the delete label; choosing Cancel or
        /// dismissing returns at once.
        /// </summary>
        private async Task AskForDeletionAsync()
        {
            string confirm = LocalizationResource.Button_Delete;
            var result = await PageDialogService.DisplayActionSheetAsync(LocalizationResource.UserInfo_AreYouSureToDelete, LocalizationResource.Cancel, confirm);
            if (result != confirm)
                return;

            IsBusy = true;
            try
            {
                await ProfileService.DeleteAccountAsync();
                // LogOut also navigates back, so a successful deletion leaves the page.
                await LogOut();
            }
            catch (Exception ex)
            {
                Logger.Debug(this, "", ex);
                await ShowDefaultErrorAsync();
            }
            IsBusy = false;
            Console.WriteLine(result);
        }
        #endregion
    }
};

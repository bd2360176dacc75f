/*
 * Collects a password for a new user and hands it back to the caller through a
 * TaskCompletionSource. That source arrives with the "tcs" navigation parameter, and the user
 * arrives with "user". Confirm completes the task with the entered password, or an empty string if
 * none was entered, then goes back. Going back through BackAsync cancels the task, so an awaiting
 * caller can tell confirmation apart from leaving the page this way.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Prism.Navigation;
using TelnoZa.Contracts;
using TelnoZa.Models;
using TelnoZa.Utils;
using Xamarin.Forms;
using Prism.Services;

namespace TelnoZa.ViewModels
{
    public class RegisterNewUserPageViewModel : BaseViewModel
    {
        private User _user;

        private ICommand _confirmCommand;

        [AutoInitialize("tcs", true)]
        public TaskCompletionSource<string> TCS { get; private set; }

        [AutoInitialize("user", true)]
        public User User
        {
            get => _user;
            private set => SetProperty(ref _user, value);
        }
        
        public string Password { get; set; }

        public ICommand ConfirmCommand => _confirmCommand ?? (_confirmCommand = new Command(Confirm));

        public RegisterNewUserPageViewModel(ILogService logService, INavigationService navigationService, IProfileService profileService, IPageDialogService pageDialogService)
            : base(logService, navigationService, profileService, pageDialogService)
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
            }
            catch (Exception e)
            {
                Logger.Error(nameof(RegisterNewUserPageViewModel), "Initizlize exception", e);
            }
        }

        public override Task<INavigationResult> BackAsync(INavigationParameters parameters = null)
        {
            // Confirm sets the result before calling BackAsync, so on that path this cancel does
            // nothing, because TrySetCanceled returns false instead of throwing once the task is
            // complete.
            TCS.TrySetCanceled();

            return base.BackAsync(parameters);
        }

        private async void Confirm()
        {
            // The result must be set before BackAsync runs, otherwise the cancel inside BackAsync
            // would win.
            TCS?.TrySetResult(Password ?? string.Empty);
            
            await BackAsync();
        }
    }
}

/*
 * A page view model with no members of its own. Its constructor only passes the log, navigation,
 * profile and dialog services to BaseViewModel.
 */
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using TelnoZa.Contracts;
using TelnoZa.Utils;
using TelnoZa.Views;

namespace TelnoZa.ViewModels
{
    public class MainPageViewModel : BaseViewModel
    {
        #region -- Ctor --
        public MainPageViewModel(ILogService logService, INavigationService navigationService, IProfileService profileService, IPageDialogService pageDialogService) : base(logService, navigationService, profileService, pageDialogService)
        {
        }
        #endregion
    }
}

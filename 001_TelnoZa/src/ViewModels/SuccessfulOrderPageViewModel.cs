/*
 * Backs the successful-order page. It adds nothing to BaseViewModel and only passes its four
 * services to the base constructor.
 */
using Prism.Navigation;
using Prism.Services;

namespace TelnoZa.ViewModels
{
    public class SuccessfulOrderPageViewModel : BaseViewModel
    {
        public SuccessfulOrderPageViewModel(Contracts.ILogService logService, INavigationService navigationService, Contracts.IProfileService profileService, IPageDialogService pageDialogService)
            : base(logService, navigationService, profileService, pageDialogService)
        {
            
        }
    }
}

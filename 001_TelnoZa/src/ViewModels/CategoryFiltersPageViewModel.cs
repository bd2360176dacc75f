/*
 * A filters page view model for categories that adds no members and takes all of its behavior from
 * BaseFiltersPageViewModel, given the same services.
 */
using Prism.Navigation;
using Prism.Services;
using TelnoZa.Contracts;

namespace TelnoZa.ViewModels
{
    public class CategoryFiltersPageViewModel : BaseFiltersPageViewModel
    {
        public CategoryFiltersPageViewModel(
            ILogService       logService,
            INavigationService navigationService,
            IProfileService    profileService,
            IPageDialogService pageDialogService,
            IFiltersService    filtersService)
            : base(logService, navigationService, profileService, pageDialogService, filtersService)
        {
        }
    }
}

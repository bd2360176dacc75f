/*
 * Filter page for labeled product lists whose Clear also resets the selected category.
 */
using Prism.Navigation;
using Prism.Services;
using TelnoZa.Contracts;

namespace TelnoZa.ViewModels
{
    public class LabeledFiltersPageViewModel : BaseFiltersPageViewModel
    {
        public LabeledFiltersPageViewModel(ILogService logService, INavigationService navigationService, IProfileService profileService,
            IPageDialogService pageDialogService, IFiltersService filtersService) : base(logService, navigationService, profileService, pageDialogService, filtersService)
        {
        }
        
        protected override void Clear()
        {
            // Category is reset first, so base.Clear runs with no category selected.
            Category = null;
            base.Clear();
        }
    }
}

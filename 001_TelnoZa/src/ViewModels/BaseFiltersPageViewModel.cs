/*
 * Shared base for filter pages that holds the current filter list and category, reloads filters
 * from IFiltersService and hands the result back to the products page. Initialize loads filters
 * only when none arrived as a navigation parameter. OnNavigatedTo reloads them on each later
 * arrival and drops the current selections when the category changed. Clearing resets every filter
 * and reloads without selections, while a reload that keeps selections also keeps the user's price
 * range. OnNavigatedFrom and GoToProducts both pass "filters" onward, so the next page sees the
 * same list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Prism.Navigation;
using TelnoZa.Contracts;
using TelnoZa.Models;
using TelnoZa.Utils;
using Prism.Services;
using Xamarin.Forms;

namespace TelnoZa.ViewModels
{
    public abstract class BaseFiltersPageViewModel : BaseViewModel
    {
        private bool _isVisible;

        public bool IsVisible
        {
            get => _isVisible;
            set => SetProperty(ref _isVisible, value);
        }

        /// <summary>
        /// Protected so derived pages can reach the list directly; assignments through the Filters
        /// property go through SetProperty.
        /// </summary>
        protected List<BaseFilter> _filters;

        [AutoInitialize("filters", false)]
        public List<BaseFilter> Filters
        {
            get => _filters;
            protected set => SetProperty(ref _filters, value);
        }

        private Category _category;

        [AutoInitialize("category", true)]
        public Category Category
        {
            get => _category;
            protected set => SetProperty(ref _category, value);
        }

        protected readonly IFiltersService FiltersService;

        #region Commands

        private ICommand _selectFilterCommand;

        public ICommand SelectFilterCommand =>
            _selectFilterCommand ??= new Command<BaseFilter>(GoToFilter);

        private ICommand _clearCommand;

        public ICommand ClearCommand =>
            _clearCommand ??= new Command(Clear);

        private ICommand _selectCategoryCommand;

        public ICommand SelectCategoryCommand =>
            _selectCategoryCommand ??= new Command(GoToCategories);
        
        private ICommand _confirmPriceFilterCommand;

        /// <summary>
        /// Reloads with current selections kept, so the price range just chosen is copied onto the
        /// reloaded price filter.
        /// </summary>
        public ICommand ConfirmPriceFilterCommand =>
            _confirmPriceFilterCommand ??= new Command(() => { UpdateFiltersAsync(true); });
        
        private ICommand _goToProductsCommand;

        public ICommand GoToProductsCommand =>
            _goToProductsCommand ??= new Command(GoToProducts);
        
        #endregion
        
        public BaseFiltersPageViewModel(
            ILogService logService, 
            INavigationService navigationService,
            IProfileService profileService,
            IPageDialogService pageDialogService,
            IFiltersService filtersService)
            : base(logService, navigationService, profileService, pageDialogService)
        {
            FiltersService = filtersService;
        }

        public override async void Initialize(INavigationParameters parameters)
        {
            try
            {
                IsBusy = true;

                base.Initialize(parameters);

                // A list passed in under "filters" is kept as it is; a null or empty one triggers
                // a load that ignores current selections.
                if (Filters == null
                    || !Filters.Any())
                    Filters = (await GetFiltersAsync(false)).ToList();
            }
            catch (Exception e)
            {
                ProcessException(e);
            }
            finally
            {
                IsBusy = false;
            }
        }

        public override void OnNavigatedFrom(INavigationParameters parameters)
        {
            base.OnNavigatedFrom(parameters);

            // Adds the current list on leaving, so the page navigated to receives it under
            // "filters".
            parameters.Add("filters", Filters);
        }

        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            
            // BaseLabeledProductsPageViewModel.GoToFilters sets this key when it opens the labeled
            // filters page, and Initialize handles that first arrival, so no reload happens here.
            if (parameters.ContainsKey("initialization"))
                return;

            var useCurrentFilters = true;

            // Example: with Category Id 5, a returned category with Id 7 replaces Category and
            // reloads from scratch, while a returned Id 5 reloads with current selections. With no
            // Category yet, any received category is taken.
            if (parameters.TryGetValue("category", out Category category))
            {
                if (category.Id != Category?.Id)
                {
                    Category = category;
                    useCurrentFilters = false;
                }
            }

            await UpdateFiltersAsync(useCurrentFilters);
        }

        /// <summary>
        /// With no category it yields an empty sequence without calling the service. Otherwise the
        /// service gets the current filters only when selections should be kept, and null when they
        /// should not.
        /// </summary>
        protected virtual Task<IEnumerable<BaseFilter>> GetFiltersAsync(bool useCurrentFilters)
        {
            if (Category != null)
                return FiltersService.GetFiltersAsync(Category.HydraId, useCurrentFilters ? Filters : null);
            
            return Task.FromResult(new List<BaseFilter>().AsEnumerable());
        }

        private async void GoToFilter(BaseFilter filter)
        {
            if (!SetBusy())
                return;

            var navParameters = new NavigationParameters()
            {
                { "filter", filter }
            };

            await NavigateAsync("FilterPage", navParameters);

            IsBusy = false;
        }

        private async void GoToCategories()
        {
            if (!SetBusy())
                return;

            var navParameters = new NavigationParameters()
            {
                { "category", Category }
            };

            // Calls Navigation directly rather than the NavigateAsync used elsewhere, passing the
            // current category to the picker.
            await Navigation.NavigateAsync("SelectCategoryPage", navParameters);

            IsBusy = false;
        }

        protected virtual async void Clear()
        {
            if (!SetBusy())
                return;

            // A null Filters list is treated as empty, so the reload below still runs.
            foreach (var filter in Filters ?? new List<BaseFilter>())
            {
                // Price filters are reset to their full Min to Max range, and every other filter
                // has all of its values deselected.
                if (filter is PriceFilter priceFilter)
                {
                    priceFilter.LowerValue = priceFilter.Min;
                    priceFilter.UpperValue = priceFilter.Max;
                }
                else
                {
                    foreach (var filterValue in filter.Values)
                    {
                        filterValue.Selected = false;
                    }
                }
            }

            // Reloads with false, so the service receives null instead of the cleared list.
            await UpdateFiltersAsync(false);

            IsBusy = false;
        }

        protected async Task UpdateFiltersAsync(bool useCurrentFilters)
        {
            PriceFilter oldPriceFilter = default;

            try
            {
                var newFilters = (await GetFiltersAsync(useCurrentFilters)).ToList();

                // The conditions run left to right: the old price filter is looked up only when
                // the new list has one, and its range is copied only when selections are kept.
                // Example: an old range of 100 to 500 with useCurrentFilters true overwrites
                // whatever range the service returned.
                if (newFilters.FirstOrDefault(x => x is PriceFilter) is PriceFilter newPriceFilter
                    && (oldPriceFilter = Filters?.FirstOrDefault(x => x is PriceFilter) as PriceFilter) != null
                    && useCurrentFilters)
                {
                    newPriceFilter.LowerValue = oldPriceFilter.LowerValue;
                    newPriceFilter.UpperValue = oldPriceFilter.UpperValue;
                }

                Filters = newFilters.ToList();
            }
            catch (Exception e)
            {
                // A service error is handed to ProcessException and leaves Filters as it was.
                ProcessException(e);
            }
        }

        private async void GoToProducts()
        {
            if (!SetBusy())
                return;

            var navParameters = new NavigationParameters()
            {
                { "category", Category },
                { "filters", Filters },
            };

            // Goes back rather than forward and hands the chosen category and filter list to the
            // previous page.
            await BackAsync(navParameters);

            IsBusy = false;
        }
    }
}

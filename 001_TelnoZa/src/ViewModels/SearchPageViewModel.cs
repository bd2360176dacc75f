/*
 * Catalog search screen that loads the categories on Initialize. It can open a category's
 * subcategories, search results for the typed text, or the sale page. SaleCategory is built
 * locally with only a localized name and is passed to SalePage as "category". Each navigation
 * command first claims the busy flag through SetBusy, so a second tap during navigation is
 * ignored, and clears the flag once navigation returns.
 */
using MvvmHelpers;
using Prism.Navigation;
using System;
using System.Windows.Input;
using TelnoZa.Contracts;
using TelnoZa.Models;
using TelnoZa.Services;
using Xamarin.Forms;
using TelnoZa.Extentions;
using TelnoZa.Localization;
using Prism.Services;

namespace TelnoZa.ViewModels
{
    public class SearchPageViewModel : BaseViewModel
    {
        private readonly ICategoriesService CategoriesService;
                
        private ObservableRangeCollection<Category> _categories;
        private Category _saleCategory;

        private string _searchText;

        #region -- Public properties --

        public ObservableRangeCollection<Category> Categories
        {
            get => _categories;
            
            set => SetProperty(ref _categories, value);
        }

        public Category SaleCategory
        {
            get => _saleCategory;
            private set => SetProperty(ref _saleCategory, value);
        }

        public string SearchText
        {
            get => _searchText;
            set => SetProperty(ref _searchText, value);
        }

        protected bool hideBusy = false;
        
        #endregion


        #region -- Public commands --

        private ICommand _goToItemsCommand;

        public ICommand GoToItemsCommand =>
            _goToItemsCommand ?? (_goToItemsCommand = new Command<Category>(GoToItems));


        private ICommand _searchCommand;

        public ICommand SearchCommand =>
            _searchCommand ?? (_searchCommand = new Command(SearchThings));


        private ICommand _goToSaleCommand;

        public ICommand GoToSaleCommand => _goToSaleCommand ?? (_goToSaleCommand = new Command(GoToSale));




        #endregion


        public SearchPageViewModel(
            ILogService logService, 
            INavigationService navigationService, 
            IProfileService profileService,
            IPageDialogService pageDialogService,
            ICategoriesService categoriesService) : base(logService, navigationService, profileService,pageDialogService)
        {
            Categories = new ObservableRangeCollection<Category>();
            // Only Name is set; this category is not loaded from CategoriesService.
            SaleCategory = new Category
            {
                Name = LocalizationResource.MainPage_Sale
            };
            CategoriesService = categoriesService;
        }

        public override async void Initialize(INavigationParameters parameters)
        {
            // base.Initialize runs outside the try, so its exceptions do not reach
            // ProcessException.
            base.Initialize(parameters);

            try
            {
                // The busy flag is set directly rather than through SetBusy and is cleared in
                // finally even on failure. IsInitialized is set only after the categories have
                // loaded.
                IsBusy = true;
                Categories = (await CategoriesService.GetCategoriesAsync()).ToObservableRangeCollection();
                IsInitialized = true;
            }
            catch (Exception ex)
            {
                ProcessException(ex);
            }
            finally
            {
                IsBusy = false;
            }
        }

        protected virtual async void GoToItems(Category category)
        {
            if (!SetBusy())
            {
                return;
            }

            // Only the category's children go to SubSearchPage, under "catalogs", not the category
            // itself.
            var parameters = new NavigationParameters
            {
                { "catalogs", category.Children }
            };

            // This calls Navigation.NavigateAsync directly, while the other commands use the base
            // NavigateAsync.
            await Navigation.NavigateAsync("SubSearchPage", parameters);

            IsBusy = false;
        }

        private async void SearchThings()
        {
            if (!SetBusy())
                return;

            var parameters = new NavigationParameters
                {
                    { "search", SearchText },
                    { "is_search", true }
                };
            await NavigateAsync("SearchResultProductsPage", parameters);

            IsBusy = false;
        }

        private async void GoToSale()
        {
            if(!SetBusy())
                return;
            
            var parameters = new NavigationParameters
                {
                    { "is_search",  true},
                    { "category", SaleCategory }
                };
            await NavigateAsync("SalePage", parameters);
            
            IsBusy = false;
        }
    }
}

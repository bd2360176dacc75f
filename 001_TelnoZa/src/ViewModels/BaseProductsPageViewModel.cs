/*
 * Shared base for pages that show a paged product list with sorting, filtering and wishlist marks;
 * subclasses supply only GetProductsAsync. Initialize(parameters) only records state, and the real
 * loading starts the first time the page becomes active: sorting items and cashback load, then the
 * first page of products. LoadItemsAsync appends later pages, and Refresh clears the list so
 * paging restarts at page one. Choices from the sorting and filter pages come back as navigation
 * parameters in OnNavigatedTo, which applies them and reloads.
 */
using MvvmHelpers;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using TelnoZa.Contracts;
using TelnoZa.Localization;
using TelnoZa.Models;
using TelnoZa.Models.Controls;
using TelnoZa.Utils;
using Xamarin.Forms;

namespace TelnoZa.ViewModels {
    public abstract class BaseProductsPageViewModel: BaseWishlistItemsPageViewModel {
        protected readonly IProductsService ProductsService;
        protected readonly IFiltersService FiltersService;
        public ICashbackService CashbackService { get; }

        /// <summary>
        /// Tab buttons reused by every RefreshTabs call, so their IsSelected state, set when a
        /// sorting or non-empty filter list is applied, survives the tab list being rebuilt.
        /// </summary>
        protected readonly ButtonTabItem _filterButton;
        protected readonly ButtonTabItem _sortButton; 
        /// <summary>
        /// Optional third tab; it stays null unless a subclass assigns it, and RefreshTabs adds it
        /// only when it is set.
        /// </summary>
        protected ButtonTabItem ShareButton;

        private ObservableRangeCollection<Product> _products;
        public ObservableRangeCollection<Product> Products {
            get => _products;
            private set => SetProperty(ref _products, value);
        }

        protected ProductsLoadStatus _status = ProductsLoadStatus.None;
        public ProductsLoadStatus Status {
            get => _status;
            private set => SetProperty(ref _status, value);
        }

        protected Category _category;
        [AutoInitialize("category")]
        public Category Category {
            get => _category;
            protected set => SetProperty(ref _category, value);
        }

        protected virtual int PageSize => 20;
        /// <summary>
        /// One-based page number derived from the loaded count by integer division: with PageSize
        /// 20, a null or empty list gives 1 and 40 loaded products give 40 / 20 + 1 = 3.
        /// </summary>
        protected int Page => (Products?.Any() != true ? 0 : Products.Count / PageSize) + 1;

        protected bool _hasBackButton;
        [AutoInitialize("is_search")]
        public bool HasBackButton {
            get => _hasBackButton;
            protected set => SetProperty(ref _hasBackButton, value);
        }

        private bool _isRefreshing;
        public bool IsRefreshing {
            get => _isRefreshing;
            set => SetProperty(ref _isRefreshing, value);
        }

        private bool _canLoadMore;
        public bool CanLoadMore {
            get => _canLoadMore;
            private set => SetProperty(ref _canLoadMore, value);
        }

        private List<SortingItem> _sortingItems;
        public List<SortingItem> SortingItems {
            get => _sortingItems;
            private set => SetProperty(ref _sortingItems, value);
        }

        private SortingItem _sorting;
        public SortingItem Sorting {
            get => _sorting;
            private set => SetProperty(ref _sorting, value);
        }

        private List<BaseFilter> _filters;
        public List<BaseFilter> Filters {
            get => _filters;
            private set => SetProperty(ref _filters, value);
        }

        private List<ButtonTabItem> _topTabs;
        public List<ButtonTabItem> TopTabs {
            get => _topTabs;
            set => SetProperty(ref _topTabs, value);
        }

        private INavigationParameters _parameters;
        
        private ICommand _goToProductCommand;
        public ICommand GoToProductCommand => 
            _goToProductCommand ?? (_goToProductCommand = new Command<Product>(GoToProduct));

        private ICommand _refreshCommand;
        public ICommand RefreshCommand => 
            _refreshCommand ?? (_refreshCommand = new Command(Refresh));

        private ICommand _loadCommand;
        /// <summary>
        /// The returned task is discarded; repeated triggers are harmless because LoadItemsAsync
        /// returns at once while IsLoading is set or CanLoadMore is false.
        /// </summary>
        public ICommand LoadCommand => 
            _loadCommand ?? (_loadCommand = new Command(() => { LoadItemsAsync(); }));

        private ICommand _filtersCommand;
        public ICommand FiltersCommand => 
            _filtersCommand ?? (_filtersCommand = new Command(GoToFilters));

        private ICommand _sortingCommand;
        public ICommand SortingCommand => 
            _sortingCommand ?? (_sortingCommand = new Command(GoToSorting));
        
        public ICommand GoToClientCardCommand { get; }

        public BaseProductsPageViewModel(ILogService logService, INavigationService navigationService, IProfileService profileService, IPageDialogService pageDialogService, IWishlistService wishlistService, IProductsService productsService, IFiltersService filtersService, ICashbackService cashbackService)
            : base(logService, navigationService, profileService, pageDialogService, wishlistService) {
            ProductsService = productsService;
            FiltersService = filtersService;
            CashbackService = cashbackService;

            // The tab buttons run the same GoToSorting and GoToFilters as SortingCommand and
            // FiltersCommand.
            _sortButton = new ButtonTabItem {
                Image = "ic_sort",
                SelectedImage= "ic_sortSelected",
                Title = LocalizationResource.Product_Sort,
                Command = new Command(GoToSorting)
            };
            _filterButton = new ButtonTabItem {
                Image = "ic_filter",
                SelectedImage = "ic_filterSelected",
                Title = LocalizationResource.Product_Filter,
                Command = new Command(GoToFilters)
            };

            GoToClientCardCommand = GetBusyCommand(GoToClientCardAsync);
        }

        public override void Initialize(INavigationParameters parameters) {
            base.Initialize(parameters);

            // Keeps the existing title when no category is set.
            Title = Category?.Name ?? Title;

            // Must be true before the first LoadItemsAsync, whose guard would otherwise skip the
            // load.
            CanLoadMore = true;

            _parameters = parameters;
        }

        /// <summary>
        /// Full first load. Exceptions are caught here, so this async void method does not rethrow.
        /// IsInitialized is set only on success, so a later activation or Refresh runs it again
        /// after a failure.
        /// </summary>
        private async void Initialize() {
            if (!SetBusy()) return;

            try {
                var sortingItems = await GetSortingItemsAsync();
                await CashbackService.GetCashbackAsync();
                SortingItems = sortingItems.ToList();

                GetSortingItemsAsync();

                // The initial sort is the item flagged IsSelected, or null if none is.
                Sorting = SortingItems.FirstOrDefault(x => x.IsSelected);
                // A fresh collection must exist before LoadItemsAsync, because that method calls
                // AddRange on it.
                Products = new ObservableRangeCollection<Product>();

                await LoadItemsAsync();

                IsInitialized = true;
            } catch (Exception ex) {
                Logger.Debug(this, exception: ex);
                Status = ProductsLoadStatus.Failure;
            }
            finally { 
                IsRefreshing = false;
                IsBusy = false;
            }
        }

        protected override void OnActiveChanged() {
            // Tabs are rebuilt on every activation, but the base handler runs only once
            // initialization has finished; until then, activation starts the first load instead.
            if (IsActive) RefreshTabs();
            if (IsInitialized) base.OnActiveChanged();
            else Initialize();
        }

        public override void OnAppearing() {
            base.OnAppearing();
            RefreshTabs();

            RaisePropertyChanged(nameof(IsAuthorized));
        }

        public override void OnNavigatedTo(INavigationParameters parameters) {
            base.OnNavigatedTo(parameters);

            // Results returned before the first load finishes are dropped, because sorting items
            // and products are not yet in place.
            if (!IsInitialized) {
                return;
            }

            // A returned sort takes precedence. Filters are applied only when both the "filters"
            // and "category" keys are present, which matches what GoToFilters sends. Otherwise
            // only the wishlist marks are reloaded.
            if (parameters.TryGetValue<SortingItem>("sort", out var sorting)) {
                Sorting = sorting;
                _sortButton.IsSelected = true;
                Refresh();
            } else if (parameters.TryGetValue<List<BaseFilter>>("filters", out var filters) &&
                       parameters.TryGetValue<Category>("category", out var category)) {
                Filters = filters;
                Category = category;

                // The filter tab shows as selected only for a non-empty list; a null list counts
                // as no filters.
                _filterButton.IsSelected = filters?.Any() ?? false;

                Refresh();
            } else LoadWishlistItemsAsync();
        }

        protected override async Task LoadWishlistItemsAsync() {
            await base.LoadWishlistItemsAsync();

            // Runs after the base reload so every loaded product's flag matches the fresh
            // wishlist.
            UpdateIsInWishlist();
        }

        protected virtual async Task LoadItemsAsync() {
            // Stops overlapping loads and any load past the last page.
            if (!CanLoadMore || IsLoading) return;

            try {
                IsLoading = true;
                Status = ProductsLoadStatus.Loading;

                var products = await GetProductsAsync();
                // Drops products whose Id is already in the list, so overlapping pages do not add
                // duplicates.
                var newProducts = products
                    .Where(x => Products?.Any(y => y.Id == x.Id) != true)
                    .ToList();
                
                // New products are matched against the wishlist by their Hydra ids and marked
                // before they are shown.
                newProducts.Where(x => WishlistItems?.Any(y => x.HydraProductId == y.ProductHydraId) == true)
                    .ToList()
                    .ForEach(x => x.IsInWishlist = true);

                Products.AddRange(newProducts, System.Collections.Specialized.NotifyCollectionChangedAction.Add);
                // Status reflects the whole list, so an empty later page still leaves
                // ProductsLoaded if earlier pages had items.
                Status = Products.Any() ? ProductsLoadStatus.ProductsLoaded : ProductsLoadStatus.EmptyListLoaded;
                // Only a full page suggests more data. With PageSize 20, a fetch of 20 keeps
                // paging on and a fetch of 7 ends it. The count is taken before de-duplication, so
                // dropped duplicates do not end paging early.
                CanLoadMore = products.Count() == PageSize;

                LoadWishlistItemsAsync();
            } catch (Exception e) {
                ProcessException(e);

                Status = ProductsLoadStatus.Failure;
            } finally {
                IsLoading = false;
                IsRefreshing = false;
            }
        }

        private void UpdateIsInWishlist() {
            if (Products == null) return;

            try {
                // Sets each flag both ways, so products removed from the wishlist are cleared as
                // well as new ones marked; this pass matches on ProductId against Id.
                foreach (var product in Products) product.IsInWishlist = WishlistItems?.Any(x => x.ProductId == product.Id) == true;
            } catch (Exception e) {
                ProcessException(e);
            }
        }
        
        protected async void Refresh() {
            // A new empty collection resets Page to 1, and CanLoadMore is re-enabled so the guard
            // lets the load through.
            Products = new ObservableRangeCollection<Product>();
            CanLoadMore = true;

            // Before initialization a refresh runs the full first load, so sorting items are
            // loaded too.
            if (IsInitialized) await LoadItemsAsync();
            else Initialize();
        }
        
        private async void GoToProduct(Product product) {
            if (!SetBusy()) return;

            var parameters = new NavigationParameters { { "product", product } };
            await NavigateAsync("ProductPage", parameters);

            IsBusy = false;
        }

        protected virtual async void GoToFilters() {
            // Needs a finished first load; the current Category and Filters are passed, and the
            // page is expected to send them back for OnNavigatedTo.
            if (!IsInitialized || !SetBusy()) return;

            var parameters = new NavigationParameters
            {
                {"category", Category},
                {"filters", Filters},
                { "initialization", true }
            };
            await Navigation.NavigateAsync("CategoryFiltersPage", parameters);

            IsBusy = false;
        }

        /// <summary>
        /// Virtual so a subclass can take sorting options from another source; Initialize uses the
        /// result to fill SortingItems and the default Sorting.
        /// </summary>
        protected virtual Task<IEnumerable<SortingItem>> GetSortingItemsAsync()
            => FiltersService.GetSortingItemsAsync();

        protected async void GoToSorting() {
            if (!SetBusy()) return;

            // The chosen item is expected to return under the "sort" key, which OnNavigatedTo
            // applies before reloading.
            var parameters = new NavigationParameters { { "sorting_items", SortingItems } };
            await Navigation.NavigateAsync("SortingPopup", parameters);

            IsBusy = false;
        }

        /// <summary>
        /// Titles are read again from the localization resource on each call, so a language change
        /// shows up on the next activation or appearance. A new list is assigned each time so
        /// TopTabs raises a change; the order is sort, filter, then share.
        /// </summary>
        protected virtual void RefreshTabs() {

            _filterButton.Title = LocalizationResource.Product_Filter;
            _sortButton.Title = LocalizationResource.Product_Sort;
            if (ShareButton != null) ShareButton.Title = LocalizationResource.Product_Share;


            var items = new List<ButtonTabItem> {_sortButton, _filterButton};
            if (ShareButton != null) items.Add(ShareButton);
            TopTabs = items;
        }

        /// <summary>
        /// LoadItemsAsync treats a result shorter than PageSize as the last page, so
        /// implementations should return at most one page per call.
        /// </summary>
        protected abstract Task<IEnumerable<Product>> GetProductsAsync();

        /// <summary>
        /// Runs through the command built by GetBusyCommand in the constructor, and it also returns
        /// early when SetBusy reports false.
        /// </summary>
        private async Task GoToClientCardAsync() {
            if (!SetBusy()) return;

            await NavigateAsync("ClientCardPage");

            IsBusy = false;
        }
    }
}

/*
 * Builds a recommendations screen from the category tree and the banners, and routes taps to
 * category, product or labeled-product pages. Initialize fetches categories and banners in
 * parallel and keeps the full category list in _allCategories. MainCategories is filled with the
 * root categories, and the first root that has children is selected, which fills Categories with
 * its children. Banner taps parse a GUID out of the banner link according to Type, then reuse
 * OpenCategoryAsync or OpenProduct or open a labeled list. Banner category lookup reads
 * _allCategories, so it depends on Initialize having loaded it.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Prism.AppModel;
using Prism.Events;
using Prism.Navigation;
using TelnoZa.Contracts;
using TelnoZa.Extentions;
using TelnoZa.Models;
using TelnoZa.Services;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Prism.Services;
using System.Web;

namespace TelnoZa.ViewModels
{
    public class RecommendationPageViewModel : BaseViewModel
    {
        private readonly ICategoriesService _categoriesService;
        private readonly ICommonService _commonService;
        private readonly IProductsService _productsService;
        private List<Category> _allCategories;
        private List<Banner> _banners;
        private Banner _currentBanner;

        public ObservableRangeCollection<Category> MainCategories { get; }
        public ObservableRangeCollection<Category> Categories { get; }

        public List<Banner> Banners
        {
            get => _banners;
            set => SetProperty(ref _banners, value);
        }

        public Banner CurrentBanner
        {
            get => _currentBanner;
            set => SetProperty(ref _currentBanner, value);
        }

        public ICommand MainCategoryClickedCommand { get; }
        public ICommand OpenCategoryCommand { get; }
        public ICommand BannerTouchCommand { get; }

        public RecommendationPageViewModel(ICategoriesService categoriesService,
            ICommonService commonService,
            IProductsService productsService,
            ILogService logService,
            INavigationService navigationService,
            IProfileService profileService,
            IPageDialogService pageDialogService)
            : base(logService, navigationService, profileService, pageDialogService)
        {
            _categoriesService = categoriesService;
            _commonService = commonService;
            _productsService = productsService;

            MainCategories = new ObservableRangeCollection<Category>();
            Categories = new ObservableRangeCollection<Category>();

            MainCategoryClickedCommand = GetBusyCommand<Category>(SelectMainCategory);
            OpenCategoryCommand = GetBusyCommand<Category>(OpenCategoryAsync);
            BannerTouchCommand = GetBusyCommand<Banner>(BannerTouchAsync);
        }

        public override async void Initialize(INavigationParameters parameters)
        {
            try
            {
                Logger.Trace(this);

                base.Initialize(parameters);

                var categoriesTask = _categoriesService.GetCategoriesAsync();
                var bannersTask = _commonService.GetBannersAsync(false, true);
                
                // Both requests run concurrently; if either one fails, WhenAll rethrows, and the
                // catch below shows the default error while the collections keep their previous
                // contents.
                await Task.WhenAll(categoriesTask, bannersTask);

                _allCategories = categoriesTask.Result?.ToList();
                MainCategories.Clear();
                // Only categories with no Parent count as main categories.
                MainCategories.AddRange(_allCategories.Where(category => category.Parent == null), NotifyCollectionChangedAction.Add);
                // If no root has children, null is passed and SelectMainCategory returns without
                // changing anything.
                SelectMainCategory(MainCategories.FirstOrDefault(category => category.Children?.Any() == true));

                // Only enabled, non-splash banners with a non-blank App value are shown, and a
                // null result becomes an empty list.
                Banners = bannersTask.Result?.Where(banner => banner.IsEnable && !banner.IsSplash && !string.IsNullOrWhiteSpace(banner.App))
                                  .ToList() ?? new List<Banner>();
            }
            catch (Exception e)
            {
                Logger.Warn(this, "Cannot initialize Recommendation page", e);
                await ShowDefaultErrorAsync();
            }
        }

        /// <summary>
        /// Clears Categories, deselects every main category, marks the given one as selected, then
        /// lists its children ordered by Position, so children at positions 3, 1, 2 appear as 1, 2,
        /// 3. A null category leaves everything unchanged.
        /// </summary>
        private void SelectMainCategory(Category category)
        {
            Logger.Trace(this);
            
            if(category is null)
                return;

            Categories.Clear();
            
            if (category.IsSelected)
                category.IsSelected = false;
            
            // Deselecting every main category first keeps exactly one of them selected at a time.
            MainCategories?.ToList()?.ForEach(a => a.IsSelected = false);

            category.IsSelected = true;

            if (category?.Children?.Any() != true)
                return;
            
            Categories.AddRange(category.Children.OrderBy(c => c.Position), NotifyCollectionChangedAction.Add);
        }

        private async Task OpenCategoryAsync(Category category)
        {
            Logger.Trace(this);
            
            if (!SetBusy())
                return;

            var param = new NavigationParameters
            {
                { "category", category },
                { "is_search", true }
            };

            await NavigateAsync("CategoryProductsPage", param);
            IsBusy = false;
        }

        private async Task BannerTouchAsync(Banner banner)
        {
            Logger.Trace(this, $"BannerType: {banner?.Type}; BannerLink: {banner?.Link}");

            if(string.IsNullOrWhiteSpace(banner?.Link))
                return;

            try
            {
                // Type 1 links point to a product, type 2 links carry a "category" query value,
                // and type 3 links carry a "label" query value. Any other type does nothing.
                switch (banner.Type)
                {
                    case 1:
                        var productId = GetIdFromLinkString(banner.Link);
                        await OpenProduct(productId);
                        return;
                    case 2:
                        // The substring starts at '?', and ParseQueryString skips that leading
                        // '?'. If there is no '?', IndexOf returns -1 and Substring throws, which
                        // the catch below logs.
                        var link = banner.Link.Substring(banner.Link.IndexOf('?'));
                        var queryDictionary = HttpUtility.ParseQueryString(link);

                        var categoryLink = queryDictionary.Get("category");

                        var categoryId = GetIdFromLinkString(categoryLink);

                        // The id is looked up at three levels: the categories in _allCategories,
                        // then their children, then their grandchildren.
                        var category = _allCategories
                                      .FirstOrDefault(c => c.Id == categoryId) ?? _allCategories
                                      .SelectMany(c => c.Children)
                                      .FirstOrDefault(c => c.Id == categoryId) ?? _allCategories
                                      .SelectMany(c => c.Children)
                                      .Where(c => c != null).SelectMany(c => c.Children)
                                      .FirstOrDefault(c => c.Id == categoryId);

                        await OpenCategoryAsync(category);
                        return;
                    case 3:
                        var labelKeyQueryDictionary = HttpUtility.ParseQueryString(banner.Link.Substring(banner.Link.IndexOf('?')));
                        
                        var labelLink = labelKeyQueryDictionary.Get("label");
                        
                        // The parsed label id is passed under "_label_id_key_", and the banner
                        // name is passed as the page title.
                        var param = GetIdFromLinkString(labelLink).ToNavigationParameters("_label_id_key_");
                        param.Add("_title_key_", banner.Name);
                        await NavigateAsync("CustomLabeledProductsPage", param);
                        return;
                }
            }
            catch (Exception e)
            {
                // Failures are only logged with the banner type, link and id; nothing is shown to
                // the user.
                Logger.Warn(this, $"Cannot open banner Type: {banner.Type}; Link: {banner.Link}; Id:{banner.Id}", e);
            }
        }

        /// <summary>
        /// Takes the last '/'-separated segment, trims it, and returns it only if it parses as a
        /// GUID. For example, "shop/items/abc" yields "abc", which is not a GUID, so it logs and
        /// returns null. A trailing slash leaves an empty last segment and also returns null. A
        /// null input throws from Split.
        /// </summary>
        private string GetIdFromLinkString(string str)
        {
            var id = str.Split('/').LastOrDefault()?.Trim();

            if (string.IsNullOrWhiteSpace(id) || !Guid.TryParse(id, out _))
            {
                Logger.Warn(this, $"Cannot parse id from link {str}");
                return null;
            }

            return id;
        }

        private async Task OpenProduct(string productId)
        {
            if(!SetBusy())
                return;
            
            // The product is fetched first, and the page receives the whole product object rather
            // than its id.
            var product = await _productsService.GetProductAsync(productId);

            var param = new NavigationParameters
            {
                {"product", product}
            };
            await NavigateAsync("ProductPage", param);
            IsBusy = false;
        }

    }
}

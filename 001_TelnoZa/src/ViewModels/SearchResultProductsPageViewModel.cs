/*
 * Fills a product list from a text search rather than from a category. The search text sits in
 * SearchText, which is tagged AutoInitialize under the key "search". Paging, sorting and filter
 * state come from BaseProductsPageViewModel. That base class calls GetProductsAsync whenever it
 * needs products.
 */
using System.Threading.Tasks;
using TelnoZa.Models;
using TelnoZa.Services;
using TelnoZa.Contracts;
using Xamarin.Forms;
using Prism.Navigation;
using Prism.Services;
using TelnoZa.Utils;
using System.Collections.Generic;

namespace TelnoZa.ViewModels
{
    public class SearchResultProductsPageViewModel : BaseProductsPageViewModel
    {
        string _searchText;
        [AutoInitialize("search", true)]
        public string SearchText
        {
            get => _searchText;
            private set => SetProperty(ref _searchText, value);
        }
        public SearchResultProductsPageViewModel(ILogService logService, INavigationService navigationService, IProfileService profileService, IPageDialogService pageDialogService, IWishlistService wishlistService, IProductsService productsService, IFiltersService filtersService, ICashbackService cashbackService) : base(logService, navigationService, profileService, pageDialogService, wishlistService, productsService, filtersService, cashbackService)
        {

        }

        /// <summary>
        /// An InitializeException from the base is swallowed without logging, and any other
        /// exception is only logged. No exception leaves this async void method, and the page stays
        /// open either way.
        /// </summary>
        public override async void Initialize(INavigationParameters parameters)
        {
            try
            {
                base.Initialize(parameters);
            }
            catch(InitializeException) { }
            catch (System.Exception ex)
            {
                Logger.Error(nameof(SearchResultProductsPageViewModel), "Initizlize exception", ex);
            }
        }

        protected override async Task<IEnumerable<Product>> GetProductsAsync()
        {
            // Forwards the current SearchText together with the base class's PageSize, Page,
            // Sorting and Filters. Each page request therefore repeats the same query with the
            // latest paging and filter settings.
            return await ProductsService.GetProductsBySearchAsync(SearchText, PageSize, Page, Sorting, Filters);
        }
    }
}

/*
 * Lists the products that carry a given label. It reuses the paging, sorting, category and filter
 * handling of BaseLabeledProductsPageViewModel and supplies only the product query.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Prism.Navigation;
using Prism.Services;
using TelnoZa.Contracts;
using TelnoZa.Extentions;
using TelnoZa.Models;

namespace TelnoZa.ViewModels
{
    public class CustomLabeledProductsPageViewModel : BaseLabeledProductsPageViewModel
    {
        private string _label;
        
        public CustomLabeledProductsPageViewModel(ILogService logService, INavigationService navigationService, IProfileService profileService, IPageDialogService pageDialogService, IWishlistService wishlistService, IProductsService productsService, IFiltersService filtersService, ICashbackService cashbackService) : base(logService, navigationService, profileService, pageDialogService, wishlistService, productsService, filtersService, cashbackService)
        {
        }

        public override void Initialize(INavigationParameters parameters)
        {
            // The label is read from "_label_id_key_" before base.Initialize runs; if the key is
            // absent, the current _label value is kept.
            _label = parameters.GetParam("_label_id_key_", _label);
            base.Initialize(parameters);
        }

        protected override Task<IEnumerable<Product>> GetProductsAsync()
        {
            Logger.Trace(this);
            // Passes the label together with the page size, page, sorting, category and filters
            // kept by the base class.
            return ProductsService.GetProductsByLabelsAsync(_label, PageSize, Page, Sorting, Category, Filters);
        }
    }
}

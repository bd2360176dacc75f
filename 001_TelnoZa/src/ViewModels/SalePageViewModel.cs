/*
 * Lists sale products on top of the labeled-products base, which owns paging, sorting, category
 * and filters. This class only supplies how one page of sale products is fetched, plus a share
 * button. Sharing reads the app configuration and opens the platform share sheet with the sale
 * sharing URL. It does nothing if that URL is blank.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Prism.Navigation;
using TelnoZa.Contracts;
using TelnoZa.Models;
using TelnoZa.Models.Controls;
using TelnoZa.Localization;
using TelnoZa.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Prism.Services;

namespace TelnoZa.ViewModels
{
    public class SalePageViewModel : BaseLabeledProductsPageViewModel
    {
        private readonly IConfigService _configService;
        
        public SalePageViewModel(IConfigService configService, ILogService logService, INavigationService navigationService, IProfileService profileService, IPageDialogService pageDialogService, IWishlistService wishlistService, IProductsService productsService, IFiltersService filtersService, ICashbackService cashbackService)
            : base(logService, navigationService, profileService, pageDialogService, wishlistService, productsService, filtersService, cashbackService)
        {
            _configService = configService;

            // ShareButton comes from the base, and its command is built with GetBusyCommand around
            // ShareAsync.
            ShareButton = new ButtonTabItem
            {
                Image = "ic_share_gray",
                Title = LocalizationResource.Product_Share,
                Command = GetBusyCommand(ShareAsync)
            };
        }

        protected override Task<IEnumerable<Product>> GetProductsAsync()
        {
            // The base's current paging, sorting, category and filter state is forwarded unchanged
            // to the sale query.
            return ProductsService.GetSaleProductsAsync(PageSize, Page, Sorting, Category, Filters);
        }

        private async Task ShareAsync()
        {
            var config = await _configService.GetConfigurationAsync();

            // A missing sharing URL in the configuration makes the share button do nothing.
            if(string.IsNullOrWhiteSpace(config.SaleSharingUrl))
                return;
            
            await Share.RequestAsync(new ShareTextRequest
            {
                Uri = config.SaleSharingUrl,
                Title = LocalizationResource.Sale_Sharing_Title
            });
        }
    }
}

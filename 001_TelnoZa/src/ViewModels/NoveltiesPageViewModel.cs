/*
 * Supplies the novelty product list to the shared labeled-products page base and adds a share
 * button. GetProductsAsync passes the base's paging, sorting, category and filters to the novelty
 * query. OnAppearing opens "VerificationPopup" for a user with no UserId while the
 * "IsNeedToShowPopup" preference is true. ShareAsync shares the configured novelty URL only when
 * that URL is not blank.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Prism.Navigation;
using Prism.Services;
using TelnoZa.Contracts;
using TelnoZa.Localization;
using TelnoZa.Models;
using TelnoZa.Models.Controls;
using Xamarin.Essentials;

namespace TelnoZa.ViewModels
{
    public class NoveltiesPageViewModel : BaseLabeledProductsPageViewModel
    {
        private readonly IConfigService _configService;

        #region -- Ctor --
        public NoveltiesPageViewModel(IConfigService configService, ILogService logService, INavigationService navigationService, IProfileService profileService, IPageDialogService pageDialogService, IWishlistService wishlistService, IProductsService productsService, IFiltersService filtersService, ICashbackService cashbackService) : base(logService, navigationService, profileService, pageDialogService, wishlistService, productsService, filtersService, cashbackService)
        {
            _configService = configService;
            // The share button runs ShareAsync through GetBusyCommand with a localized title and a
            // gray share icon.
            ShareButton = new ButtonTabItem
            { 
                Image = "ic_share_gray",
                Title = LocalizationResource.Product_Share,
                Command = GetBusyCommand(ShareAsync)
            };
        }
        #endregion

        #region -- Overrides --
        protected override Task<IEnumerable<Product>> GetProductsAsync()
        {
            // Uses the same paging, sorting, category and filter state as the base class, so only
            // the product source changes here.
            return ProductsService.GetNoveltyProductsAsync(PageSize, Page, Sorting, Category, Filters);
        }

        public override async void OnAppearing()
        {
            Logger.Trace(this);
            base.OnAppearing();
            // A missing "IsNeedToShowPopup" preference counts as true, so a user with no UserId
            // sees the popup until the preference is set to false.
            if (string.IsNullOrEmpty(ProfileService.UserId) && Preferences.Get("IsNeedToShowPopup", true))
            {
                await NavigateAsync("VerificationPopup");
            }
        }
        #endregion

        private async Task ShareAsync()
        {
            // The configuration is fetched on every share. A blank NoveltySharingUrl ends the call
            // without showing the share sheet.
            var config = await _configService.GetConfigurationAsync();
            if (string.IsNullOrWhiteSpace(config.NoveltySharingUrl))
                return;

            await Share.RequestAsync(new ShareTextRequest
            {
                Uri = config.NoveltySharingUrl,
                Title = LocalizationResource.Novelty_Sharing_Title,
            });
        }
    }
}

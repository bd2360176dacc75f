/*
 * Lists products of one category, using the paging, sorting, filters and Category supplied by
 * BaseProductsPageViewModel. It also adds a share button that shares the category's link with a
 * localized title.
 */
using System.Threading.Tasks;
using TelnoZa.Contracts;
using TelnoZa.Localization;
using Prism.Navigation;
using Prism.Services;
using System.Collections.Generic;
using TelnoZa.Models;
using TelnoZa.Models.Controls;
using Xamarin.Essentials;

namespace TelnoZa.ViewModels
{
    public class CategoryProductsPageViewModel : BaseProductsPageViewModel
    {
        public CategoryProductsPageViewModel(
            ILogService       logService,
            INavigationService navigationService,
            IProfileService    profileService,
            IPageDialogService pageDialogService,
            IWishlistService   wishlistService,
            IProductsService   productsService,
            IFiltersService    filtersService,
            ICashbackService cashbackService)
            : base(logService, navigationService, profileService, pageDialogService,
                wishlistService, productsService, filtersService, cashbackService)
        {
            // The command is made through GetBusyCommand, a base class helper, with ShareAsync as
            // its action.
            ShareButton = new ButtonTabItem
            {
                Image = "ic_share_gray",
                Title = LocalizationResource.Product_Share,
                Command = GetBusyCommand(ShareAsync)
            };
        }

        protected override Task<IEnumerable<Product>> GetProductsAsync()
        {
            // Requests the category by its HydraId along with the page size, page number, sorting
            // and filters held by the base class.
            return ProductsService.GetProductsByCategoryAsync(Category.HydraId, PageSize, Page, Sorting, Filters);
        }

        private Task ShareAsync()
        {
            // A category without a URL has nothing to share, so a completed task is returned and
            // no share sheet opens.
            if (string.IsNullOrWhiteSpace(Category.Url))
                return Task.CompletedTask;

            // The title is the localized share format with the category name filled in.
            var title = string.Format(LocalizationResource.Category_ShareFormat, Category.Name);
            var request = new ShareTextRequest { Uri = Category.Url, Title = title };
            return Share.RequestAsync(request);
        }
    }
}

/*
 * Products page base whose filter button opens the labeled filters page, passing the current
 * category and filters plus an "initialization" flag.
 */
using Prism.Navigation;
using TelnoZa.Contracts;
using Prism.Services;
using TelnoZa.Models;
using Xamarin.Forms;
using System;
using TelnoZa.Extentions;

namespace TelnoZa.ViewModels
{
    public abstract class BaseLabeledProductsPageViewModel : BaseProductsPageViewModel
    {
        protected BaseLabeledProductsPageViewModel(
            ILogService logService,
            INavigationService navigationService,
            IProfileService profileService,
            IPageDialogService pageDialogService,
            IWishlistService wishlistService,
            IProductsService productsService,
            IFiltersService filtersService,
            ICashbackService cashbackService)
            : base(logService, navigationService, profileService, pageDialogService, wishlistService, productsService, filtersService, cashbackService)
        {
        }

        /// <summary>
        /// Taps are ignored until the page is initialized, or when SetBusy returns false. The
        /// "initialization" entry makes BaseFiltersPageViewModel.OnNavigatedTo skip its reload on
        /// this first arrival, because the filters are passed along with it.
        /// </summary>
        protected override async void GoToFilters()
        {
            if(!IsInitialized || !SetBusy())
                return;

            var navParameters = new NavigationParameters()
            {
                { "category", Category },
                { "filters", Filters },
                { "initialization", true }
            };

            await Navigation.NavigateAsync("LabeledFiltersPage", navParameters);

            IsBusy = false;
        }
    }
}

/*
 * Shows the user's wishlist and lets them buy, remove, open or recolor each item.
 * LoadWishlistItemsAsync fills WishlistItems and sets Status, which also works as a guard against
 * overlapping loads. Buying runs through Buy, then either a direct action sheet or the size popup,
 * whose chosen variant comes back through OnNavigatedTo into ShowBuyDialog, and from there into
 * AddToCart or BuyOneClick. Popups for one-click phone entry and for color choice return their
 * result through a TaskCompletionSource passed as a navigation parameter. Most handlers use IsBusy
 * through SetBusy so that a second tap is dropped while one action runs.
 */
using MvvmHelpers;
using MvvmHelpers.Commands;
using MvvmHelpers.Interfaces;
using Prism.Common;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using TelnoZa.Contracts;
using TelnoZa.Localization;
using TelnoZa.Models;
using TelnoZa.Utils;
using TelnoZa.Extentions;

namespace TelnoZa.ViewModels
{
    public class BookmarksPageViewModel : BaseWishlistItemsPageViewModel
    {
        private bool _notRoot;
        private string _phoneNumber;
        private bool _areSizesShown;
        private ProductsLoadStatus _status;
        private bool _isRefreshing;
        private bool _areVariantsLoading;

        private readonly IOrderService OrderService;
        private readonly IProductsService ProductsService;

        private ICommand _refreshCommand;
        private ICommand _removeCommand;
        private ICommand _goToProductCommand;
        private ICommand _buyCommand;
        private ICommand _deleteCommand;
        private IAsyncCommand<WishlistItem> _colorCommand;

        /// <summary>
        /// Filled from the "is_navigate" navigation parameter by the AutoInitialize attribute;
        /// BackAsync uses it to decide whether back navigation is allowed.
        /// </summary>
        [AutoInitialize("is_navigate", false)]
        public bool NotRoot { get => _notRoot; set => SetProperty(ref _notRoot, value); }

        public string PhoneNumber { get => _phoneNumber; set => SetProperty(ref _phoneNumber, value); }

        public bool AreSizesShowing { get => _areSizesShown; set => SetProperty(ref _areSizesShown, value); }

        public ProductsLoadStatus Status
        {
            get => _status;
            private set => SetProperty(ref _status, value);
        }

        public bool IsRefreshing { get => _isRefreshing; set => SetProperty(ref _isRefreshing, value); }

        public bool AreVariantsLoading { get => _areVariantsLoading; private set => SetProperty(ref _areVariantsLoading, value); }

        public ICommand RefreshCommand => _refreshCommand ?? (_refreshCommand = new Command(() => LoadWishlistItemsAsync()));

        public ICommand RemoveCommand => _removeCommand ?? (_removeCommand = new Command<WishlistItem>(RemoveFromWishlist));

        public ICommand GoToProductCommand => _goToProductCommand ?? (_goToProductCommand = new Command<WishlistItem>(GoToProduct));

        public ICommand BuyCommand => _buyCommand ?? (_buyCommand = new Command<Product>(Buy));

        public ICommand DeleteCommand => _deleteCommand ?? (_deleteCommand = new Command<WishlistItem>(RemoveFromWishlist));

        public IAsyncCommand<WishlistItem> ColorCommand => _colorCommand ?? (_colorCommand = new AsyncCommand<WishlistItem>(ChangeColorAsync));

        public BookmarksPageViewModel(ILogService logService, INavigationService navigationService, IProfileService profileService, IPageDialogService pageDialogService, IOrderService orderService, IWishlistService wishlistService, IProductsService productsService) : base(logService, navigationService, profileService, pageDialogService, wishlistService)
        {
            OrderService = orderService;
            ProductsService = productsService;
        }

        public override Task<INavigationResult> BackAsync(INavigationParameters parameters)
        {
            // When the page was not reached by navigation, back is refused: no navigation happens
            // and a failed result is returned.
            return NotRoot ? base.BackAsync(parameters) : Task.FromResult(new NavigationResult { Success = false } as INavigationResult);
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // A "size" parameter arrives when returning from the size popup with a chosen variant,
            // so the buy choices are shown at once.
            if (parameters.TryGetValue<Variant>("size", out var size))
            {
                ShowBuyDialog(size);
            }
            else if (parameters.TryGetValue<bool>("size_table_needed", out var sizeTableNeeded) && sizeTableNeeded && parameters.TryGetValue<string>("product_id", out var productId))
            {
                GoToSizeGuide(productId);
            }
        }

        protected override async Task LoadWishlistItemsAsync()
        {
            // Status doubles as a reentrancy guard, so a refresh while a load is running is
            // ignored instead of starting a second request.
            if (Status == ProductsLoadStatus.Loading)
                return;

            Status = ProductsLoadStatus.Loading;

            try
            {
                // The full-page loading indicator is skipped during pull-to-refresh, because the
                // refresh control already shows progress.
                IsLoading = !IsRefreshing;
                WishlistItems = (await WishlistService.GetWishlistItemsWithDetailsAsync()).ToObservableCollection();
                Status = WishlistItems.Count > 0 ? ProductsLoadStatus.ProductsLoaded : ProductsLoadStatus.EmptyListLoaded;
                IsInitialized = true;
            }
            catch (Exception e)
            {
                ProcessException(e);
                // Failure is kept as its own status, so the view can tell it apart from an empty
                // list.
                Status = ProductsLoadStatus.Failure;
            }
            finally
            {
                // Both flags are cleared in every outcome so that neither spinner stays on after a
                // failure.
                IsRefreshing = false;
                IsLoading = false;
            }
        }

        private async void Buy(Product product)
        {
            // If SetBusy reports false, the tap is dropped while another action is running.
            if (!SetBusy())
                return;

            try
            {
                // For an unavailable product nothing happens; the finally block still clears
                // IsBusy.
                if (!product.Available)
                    return;

                // Variants are stored on the product, so a second Buy on the same item reuses them
                // without another request.
                product.Variants = await GetProductsVariantsAsync(product);

                // With exactly one variant there is nothing to choose and the action sheet opens
                // directly. Any other count, including zero, goes to the size popup with "buy"
                // set, and the pick comes back through OnNavigatedTo.
                if (product.Variants.Count == 1)
                {
                    ShowBuyDialog(product.Variants.FirstOrDefault());
                }
                else
                {
                    var parameters = new NavigationParameters();
                    parameters.Add("sizes", product.Variants);
                    parameters.Add("product_id", product.Id);
                    parameters.Add("buy", true);

                    await NavigateAsync("ProductSizesPopup", parameters);
                }
            }
            catch (Exception e)
            {
                ProcessException(e, new Dictionary<string, string> { ["ProductId"] = product?.Id });
                await ShowDefaultErrorAsync();
            }
            finally
            {
                IsBusy = false;
                // Cleared here because GetProductsVariantsAsync sets it only when it actually
                // fetches.
                AreVariantsLoading = false;
            }
        }

        private async Task<List<Variant>> GetProductsVariantsAsync(Product product)
        {
            // Fetches only when no variants are cached. The request is limited to the product's
            // AvailableSizesList, and AreVariantsLoading drives the progress shown during that
            // request.
            if (product.Variants == null)
            {
                AreVariantsLoading = true;
                return (await ProductsService.GetProductVariantsAsync(product.Id, product.AvailableSizesList)).ToList();
            }
            else
            {
                return product.Variants;
            }
        }

        private async void ShowBuyDialog(Variant variant)
        {
            // Each button carries the same variant, which is passed to AddToCart or BuyOneClick
            // when it is tapped.
            var addToCartButton = ActionSheetButton.CreateButton(LocalizationResource.ThingDetail_AddToCart, AddToCart, variant);
            var buyOneClickButton = ActionSheetButton.CreateButton(LocalizationResource.ThingDetail_OneClick, BuyOneClick, variant);
            var cancelButton = ActionSheetButton.CreateCancelButton(LocalizationResource.Cancel);

            await PageDialogService.DisplayActionSheetAsync(LocalizationResource.ThingDetail_OrderForm, addToCartButton, buyOneClickButton, cancelButton);
        }

        private async void AddToCart(Variant variant)
        {
            // Set directly rather than through SetBusy, because this runs from the action sheet
            // after the user has already chosen.
            IsBusy = true;

            try
            {
                // Adds a quantity of one of the chosen variant.
                await OrderService.AddToCartAsync(variant.Id, 1);
                SetCartHint(variant.Product);
            }
            catch (Exception e)
            {
                // After a failed add, the item's product data is reloaded in the background so the
                // list can show current availability.
                TryRefreshProduct(variant.ProductId);
                ProcessException(e, new Dictionary<string, string> { ["VariantId"] = variant?.Id });
                await ShowDefaultErrorAsync();
            }
            finally
            {
                IsBusy = false;
            }
        }

        private async void BuyOneClick(Variant variant)
        {
            IsBusy = true;

            try
            {
                try
                {
                    User user = null;
                    // A failure to load the profile is ignored; the popup then starts from the
                    // default prefix.
                    try { user = await ProfileService.GetCurrentUserAsync(); } catch(Exception) { }

                    var tcs = new TaskCompletionSource<string>();
                    var parameters = new NavigationParameters()
                    {
                        { "phone_number", user?.PhoneNumber ?? "+380" },
                        { "tcs", tcs }
                    };

                    await Navigation.NavigateAsync("BuyOneClickPopUp", parameters);

                    // Waits until the popup either sets the cleaned number or is cancelled when it
                    // closes. A cancel throws TaskCanceledException, which the catch below handles
                    // without showing an error dialog.
                    var phone = await tcs.Task;

                    // The popup strips spaces, "+", "-" and parentheses, so a valid number is the
                    // 380 prefix plus nine digits, 12 characters in all.
                    if (string.IsNullOrWhiteSpace(phone) || phone.Length != 12)
                    {
                        await PageDialogService.DisplayAlertAsync(LocalizationResource.Error, LocalizationResource.SupportPage_IncorrectPhoneNumber, LocalizationResource.Ok);
                        return;
                    }

                    await OrderService.OneClickOrderAsync(variant.Id, phone);
                }
                catch (Exception e)
                {
                    TryRefreshProduct(variant.ProductId);
                    ProcessException(e, new Dictionary<string, string> { ["VariantId"] = variant?.Id });

                    // A closed popup ends up here as a cancellation. It is still logged and the
                    // product refreshed, but no error dialog is shown.
                    if (e is TaskCanceledException == false)
                        await ShowDefaultErrorAsync();
                }
            }
            finally
            {
                IsBusy = false;
            }
        }

        private async void RemoveFromWishlist(WishlistItem item)
        {
            if (!SetBusy())
                return;

            try
            {
                // The item is removed from the local list only after the service call succeeds, so
                // a failure leaves the list as it was.
                await WishlistService.RemoveProductFromWishlistAsync(item.Id);
                WishlistItems.Remove(item);
                // Recomputed so the empty-list state appears once the last item is removed.
                Status = WishlistItems.Count > 0 ? ProductsLoadStatus.ProductsLoaded : ProductsLoadStatus.EmptyListLoaded;
            }
            catch (Exception e)
            {
                ProcessException(e);

                if (e is TaskCanceledException == false)
                    await ShowDefaultErrorAsync();
            }
            finally
            {
                IsBusy = false;
            }
        }

        private async void GoToProduct(WishlistItem item)
        {
            // There is no try block here, so IsBusy is cleared only once NavigateAsync returns
            // normally.
            if (!SetBusy())
                return;

            var parameters = new NavigationParameters();
            parameters.Add("product", item.Product);

            await NavigateAsync("ProductPage", parameters);

            IsBusy = false;
        }

        /// <summary>
        /// Runs as fire-and-forget from the error handlers. Any failure is only logged, and
        /// products not in the list are skipped.
        /// </summary>
        private async void TryRefreshProduct(string productId)
        {
            try
            {
                var item = WishlistItems.FirstOrDefault(x => x.ProductId == productId);

                if (item == null)
                    return;

                var product = await ProductsService.GetProductWithVariantsAsync(productId);
                item.Product = product;
                // The product's color is taken from its first variant, or left null when it has no
                // variants.
                product.Color = product.Variants.FirstOrDefault()?.Color;
            }
            catch (Exception e)
            {
                ProcessException(e);
            }
        }

        private async Task ChangeColorAsync(WishlistItem item)
        {
            if (!SetBusy())
                return;

            try
            {
                var tcs = new TaskCompletionSource<Product>();

                var parameters = new NavigationParameters
                {
                    { "tcs", tcs },
                    { "colors", item.Colors }
                };

                await NavigateAsync("ColorVariantsPopup", parameters);

                // The popup returns the chosen product through the completion source. A dismissal
                // without a choice cancels it and is handled quietly below.
                var chosenProduct = await tcs.Task;

                // Picking the color already in the list changes nothing.
                if (chosenProduct.Id == item.ProductId)
                    return;

                // The color swap removes the old product and adds the chosen one concurrently,
                // then reloads the whole list to show the result.
                await Task.WhenAll(WishlistService.RemoveProductFromWishlistAsync(item.Id), WishlistService.AddProductToWishlistAsync(chosenProduct.Id));

                await LoadWishlistItemsAsync();
            }
            catch (Exception e)
            {
                ProcessException(e);

                if (e is TaskCanceledException == false)
                    await ShowDefaultErrorAsync();
            }
            finally
            {
                IsBusy = false;
            }
        }

        private async void GoToSizeGuide(string productId)
        {
            try
            {
                // The service returns an image URL for the size table, which is passed to the size
                // table page.
                var imageUrl = await ProductsService.GetSizeTableAsync(productId);

                var parameters = new NavigationParameters();

                parameters.Add("image_url", imageUrl);

                await Navigation.NavigateAsync("SizeTablesPage", parameters);
            }
            catch (Exception e)
            {
                ProcessException(e);
                await ShowDefaultErrorAsync();
            }
            finally
            {
                // IsBusy is cleared in every outcome.
                IsBusy = false;
            }
        }
    }
}

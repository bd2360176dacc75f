/*
 * Drives the shopping cart screen: it loads the detailed cart from the order service, exposes its
 * items and a load status, and lets the user remove items, change quantity, size or color, and
 * start checkout. Each user action first claims the shared busy flag through SetBusy and hands it
 * down the call chain. Changes end with LoadItems(true), which reloads the cart despite the held
 * flag and clears it in its finally block. Selection popups get a TaskCompletionSource in their
 * navigation parameters, and the awaited task yields the user's choice. Checkout sends
 * unauthorized users through an authorization popup, and the flags that popup returns decide
 * whether checkout resumes and whether the next reload is skipped.
 */
using System.Collections.Generic;
using System.Linq;
using Prism.Navigation;
using Prism.Services;
using TelnoZa.Contracts;
using TelnoZa.Models;
using MvvmHelpers;
using System.Threading.Tasks;
using TelnoZa.Extentions;
using TelnoZa.Localization;
using System;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace TelnoZa.ViewModels
{
    public class CartPageViewModel : BaseViewModel
    {
        private Cart _cart;
        private List<CartItem> _cartItems;
        private bool _isRefreshing;
        private ProductsLoadStatus _status = ProductsLoadStatus.None;
        private bool _AreSelectionItemsLoading;
        /// <summary>
        /// Set by OnNavigatedTo when returning from the checkout authorization popup, so that the
        /// following OnActiveChanged skips its reload; OnActiveChanged clears it on its next call
        /// whether or not it reloaded.
        /// </summary>
        private bool _ignoreActiveChanged;

        public event EventHandler<EventArg<CartItem>> OnSelectionPopupOpened;
        public event EventHandler OnSelectionPopupClosed;

        public Cart Cart
        {
            get => _cart;
            set => SetProperty(ref _cart, value);
        }

        public List<CartItem> CartItems
        {
            get => _cartItems;
            // IsEnough is computed from CartItems, so replacing the list must also announce a
            // change to IsEnough.
            private set => SetProperty(ref _cartItems, value, () => RaisePropertyChanged(nameof(IsEnough)));
        }

        /// <summary>
        /// True when CartItems is null (null != false) or when every item reports IsEnough,
        /// including an empty list; false only when a loaded list has at least one item that is not
        /// enough.
        /// </summary>
        public bool IsEnough => CartItems?.All(x => x.IsEnough) != false;

        public bool IsRefreshing
        {
            get => _isRefreshing;
            set => SetProperty(ref _isRefreshing, value);
        }

        public ProductsLoadStatus Status
        {
            get => _status;
            private set => SetProperty(ref _status, value);
        }

        public bool AreSelectionItemsLoading
        {
            get => _AreSelectionItemsLoading;
            private set => SetProperty(ref _AreSelectionItemsLoading, value);
        }

        public CartPageViewModel(
            ILogService logService,
            INavigationService navigationService,
            IProfileService profileService,
            IPageDialogService pageDialogService,
            IOrderService orderService,
            IProductsService productsService)
            : base(logService, navigationService, profileService, pageDialogService)
        {
            OrderService = orderService;
            ProductsService = productsService;
        }

        protected readonly IOrderService              OrderService;
        protected readonly IProductsService           ProductsService;
        private            string                     CartToken { get; set; }
        private            string                     CartId => CartToken?.GetIdFromToken();

        public override void Initialize(INavigationParameters parameters)
        { }

        /// <summary>
        /// Reloads the cart each time the page becomes active, unless a load is already showing or
        /// the flag from a checkout return is set. Clearing the flag afterwards means it suppresses
        /// only one activation.
        /// </summary>
        protected override async void OnActiveChanged()
        {
            base.OnActiveChanged();
            if (!IsLoading && IsActive && !_ignoreActiveChanged)
                await LoadItems(false);
            _ignoreActiveChanged = false;
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            // Sent on every arrival at the page, so a view that reacted to an opened selection
            // popup can reset once the popup has navigated back here.
            SendSelectionPopupClosed();

            var fromCheckout      = parameters.ContainsKey("continue_checkout");
            var fromSignIn        = parameters.ContainsKey("authorization_before_checkout");
            // Both keys come back from the authorization popup; in either case the page is already
            // up to date, or about to reload through ContinueCheckout, so the activation reload is
            // skipped.
            _ignoreActiveChanged  = fromCheckout || fromSignIn;
            if (fromCheckout)
                ContinueCheckout();
        }

        private async void CheckOut()
        {
            // A null or empty cart makes checkout a no-op, before the busy flag is taken.
            if (!(Cart?.Items?.Any() ?? false))
                return;

            if (!SetBusy())
                return;
            
            if (!IsAuthorized)
            {
                await NavigateAsync("CashbackAuthorizationAlertPopup");
                // The unauthorized path releases the flag itself; the authorized path leaves it
                // held for ContinueCheckout, whose finally block clears it.
                IsBusy = false;
            }
            else
                ContinueCheckout();
        }

        private async void ContinueCheckout()
        {
            try
            {
                // ignoreBusy is true because the flag is already held by CheckOut, or because
                // checkout resumes from OnNavigatedTo. The reload makes validation and the
                // checkout page see the latest cart.
                await LoadItems(true);

                if (!await OrderService.ValidateCartAsync())
                {
                    await Navigation.NavigateAsync("OrderPopup");
                    return;
                }

                await NavigateAsync("CheckOutPage");
            }
            catch (Exception e)
            {
                Logger.Debug(this, null, e);
                await ShowDefaultErrorAsync();
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// SetBusy is always called first. With ignoreBusy false a refused claim aborts the load;
        /// with ignoreBusy true the load runs anyway. Every exit resets IsLoading, IsRefreshing and
        /// IsBusy.
        /// </summary>
        private async Task LoadItems(bool ignoreBusy)
        {
            if (!SetBusy() && !ignoreBusy)
                return;

            try
            {
                // During pull-to-refresh the refresh indicator is already shown, so the separate
                // loading indicator stays off.
                IsLoading = !IsRefreshing;
                // A reload after a change keeps status ProductsLoaded so the list stays visible; a
                // first or user-triggered load switches to Loading.
                if (!ignoreBusy || Status != ProductsLoadStatus.ProductsLoaded)
                    Status = ProductsLoadStatus.Loading;
                Cart = await OrderService.GetDetailedCartAsync();
                CartItems = Cart.Items;
                Status = CartItems.Count == 0 ? ProductsLoadStatus.EmptyListLoaded : ProductsLoadStatus.ProductsLoaded;

                IsInitialized = true;
            }
            catch (Exception e)
            {
                ProcessException(e);
                await ShowDefaultErrorAsync();
                // Only Cart is cleared on failure; CartItems keeps its previous list, and Status
                // reports Failure.
                Cart = null;
                Status = ProductsLoadStatus.Failure;
            }
            finally
            {
                IsLoading = false;
                IsRefreshing = false;
                IsBusy = false;
            }
        }

        private async void RemoveItem(CartItem item)
        {
            // Ignores an item that is no longer in the current cart, for example a tap on a row
            // from a list that has since been reloaded.
            if (!Cart.Items.Contains(item))
                return;

            if (!SetBusy())
                return;

            try
            {
                IsLoading = true;
                await OrderService.DeleteCartItemAsync(item.Id, false);
                // On success LoadItems releases the busy flag, so only the failure path clears it
                // here.
                await LoadItems(true);
            }
            catch (Exception e)
            {
                Logger.Debug(this, null, e);
                IsLoading = false;
                await ShowDefaultErrorAsync();
                IsBusy = false;
            }
        }

        private async void ChangeQuantity(CartItem item)
        {
            if (!SetBusy())
                return;
            try
            {
                var tcs = new TaskCompletionSource<int>();
                var parameters = new NavigationParameters
                    {
                        {"tcs", tcs},
                        {"order_quantity",
                         Math.Min(item.Quantity, item.Variant.AvailableItemsCount)},
                        {"max", item.Variant.AvailableItemsCount}
                    };

                SendSelectionPopupOpened(item);
                await Navigation.NavigateAsync("SetQuantityPopUp", parameters);
                // The popup completes this task with the chosen quantity; a cancelled task throws
                // TaskCanceledException, which the catch handles without an error dialog but still
                // releases the busy flag.
                var quantity = await tcs.Task;
                SetQuantity(item, quantity);
            }
            catch (Exception e)
            {
                ProcessException(e);
                if (!(e is TaskCanceledException))
                    await ShowDefaultErrorAsync();
                IsBusy = false;
            }
        }

        /// <summary>
        /// Releases the busy flag on every path: directly when the quantity is unchanged or the
        /// update fails, and through LoadItems after a successful change.
        /// </summary>
        private async void SetQuantity(CartItem item, int quantity)
        {
            if (item.Quantity == quantity)
            {
                IsBusy = false;
                return;
            }
            try
            {
                IsLoading = true;
                await OrderService.ChangeCartItemQuantityAsync(item.Id, quantity);
                await LoadItems(true);
            }
            catch (Exception e)
            {
                ProcessException(e);
                IsLoading = false;
                await ShowDefaultErrorAsync();
                IsBusy = false;
            }
        }

        private async void ChangeSize(CartItem item)
        {
            if (!SetBusy())
                return;

            try
            {
                // Indicates that options are being fetched before the popup opens; the catch
                // resets it too, since a failed fetch skips the reset below.
                AreSelectionItemsLoading = true;
                var tcs = new TaskCompletionSource<Variant>();
                // Fetches the product's variants for the keys of its availability options; the
                // list is passed to the size popup.
                var sizes = await ProductsService.GetProductVariantsAsync(item.Variant.Product.Id, item.Variant.Product.AvailabilityOptions.Keys.ToList());
                AreSelectionItemsLoading = false;
                var parameters = new NavigationParameters
                        { { "tcs", tcs }, { "sizes", sizes.ToList() } };

                SendSelectionPopupOpened(item);
                await Navigation.NavigateAsync("SizeVariantsPopup", parameters);
                var variant = await tcs.Task;
                SetVariant(item, variant);
            }
            catch (Exception e)
            {
                ProcessException(e);
                if (!(e is TaskCanceledException))
                    await ShowDefaultErrorAsync();
                IsBusy = false;
                AreSelectionItemsLoading = false;
            }
        }

        private async void ChangeColor(CartItem item)
        {
            if (!SetBusy())
                return;

            try
            {
                AreSelectionItemsLoading = true;
                var tcs = new TaskCompletionSource<Product>();
                var products = await ProductsService.GetProductsGroupAsync(item?.Variant?.Product?.Id, true);
                AreSelectionItemsLoading = false;
                // With no products in the group there is nothing to choose, so the flag is
                // released and no popup opens.
                if (!products.Any())
                {
                    IsBusy = false;
                    return;
                }
                var parameters = new NavigationParameters { { "tcs", tcs }, { "colors", products.ToList()} };

                SendSelectionPopupOpened(item);
                await Navigation.NavigateAsync("ColorVariantsPopup", parameters);
                var product = await tcs.Task;
                // Keeps the current size: the chosen product's variant is the first one whose Size
                // equals the item's present size.
                SetVariant(item, product.Variants.FirstOrDefault(x=>x?.Size == item?.Variant?.Size));
            }
            catch (Exception e)
            {
                ProcessException(e);
                if (!(e is TaskCanceledException))
                    await ShowDefaultErrorAsync();
                IsBusy = false;
                AreSelectionItemsLoading = false;
            }
        }

        private void SendSelectionPopupOpened(CartItem item)
        {
            OnSelectionPopupOpened?.Invoke(this, new EventArg<CartItem>(item));
        }
        private void SendSelectionPopupClosed()
        {
            OnSelectionPopupClosed?.Invoke(this, new EventArgs());
        }

        /// <summary>
        /// Offers the variants returned by the product's GetColors or GetSizes for the current
        /// variant, depending on type, in the matching popup; any other type cancels the completion
        /// source and returns.
        /// </summary>
        private async Task ChangeVariantAsync(CartItem item, string type)
        {
            if (!SetBusy())
                return;

            try
            {
                var tcs = new TaskCompletionSource<Variant>();
                var parameters = new NavigationParameters { { "tcs", tcs } };
                var path = "";
                if (type == "color")
                {
                    parameters.Add("variants", item.Variant.Product.GetColors(item.Variant));
                    path = "ColorVariantsPopup";
                }
                else if (type == "size")
                {
                    parameters.Add("variants", item.Variant.Product.GetSizes(item.Variant));
                    path = "SizeVariantsPopup";
                }
                else
                {
                    tcs.TrySetCanceled();
                    return;
                }

                await Navigation.NavigateAsync(path, parameters);
                var variant = await tcs.Task;
                SetVariant(item, variant);
            }
            catch (Exception e)
            {
                ProcessException(e);
                if (!(e is TaskCanceledException))
                    await ShowDefaultErrorAsync();
                IsBusy = false;
            }
        }

        private async void SetVariant(CartItem item, Variant variant)
        {
            try
            {
                // Choosing the variant the item already has needs no server call, so only the busy
                // flag is released.
                if (item.VariantId == variant.Id)
                {
                    IsBusy = false;
                    return;
                }

                IsLoading = true;
                // The item's current quantity is sent with the new variant.
                await OrderService.ChangeCartItemVariantAsync(item.Id, variant.Id, item.Quantity);
                await LoadItems(true);
            }
            catch (Exception e)
            {
                ProcessException(e);
                await ShowDefaultErrorAsync();
                IsLoading = false;
                IsBusy = false;
            }
        }

        private ICommand _checkOutCommand;
        /// <summary>
        /// Each command is created on first access and then reused.
        /// </summary>
        public ICommand CheckOutCommand => _checkOutCommand ?? (_checkOutCommand = new Command(CheckOut));

        private ICommand _refreshCommand;
        /// <summary>
        /// Passes ignoreBusy false, so a refresh requested while another operation holds the busy
        /// flag is dropped.
        /// </summary>
        public ICommand RefreshCommand => _refreshCommand ??
                                          (_refreshCommand = new Command(async () => await LoadItems(false)));

        private ICommand _removeItemCommand;
        public ICommand RemoveItemCommand => _removeItemCommand ??
                                             (_removeItemCommand = new Command<CartItem>(RemoveItem));

        private ICommand _colorCommand;
        public ICommand ColorCommand => _colorCommand ?? (_colorCommand = new Command<CartItem>(ChangeColor));

        private ICommand _sizeCommand;
        public ICommand SizeCommand => _sizeCommand ?? (_sizeCommand = new Command<CartItem>(ChangeSize));

        private ICommand _quantityCommand;

        public ICommand QuantityCommand => _quantityCommand ?? (_quantityCommand = new Command<CartItem>(ChangeQuantity));

        private ICommand _changeQuantityCommand;

        /// <summary>
        /// Takes an item and quantity as one tuple and applies the quantity directly, without
        /// opening the quantity popup or claiming the busy flag.
        /// </summary>
        public ICommand ChangeQuantityCommand => _changeQuantityCommand ??
                                                 (_changeQuantityCommand =
                                                     new Command<(CartItem item, int quantity)>(source =>
                                                         SetQuantity(source.item, source.quantity)));
    }
}

/*
 * Shows a single order passed in by navigation and lets the user act on its items. Initialize
 * first turns the order's state into a numeric OrderStatus step, refines it from shipment
 * tracking, and then loads product variants for the items and attaches them. The attached variants
 * are what the item commands depend on: opening a product page and starting a comment both read
 * the product through CartItem.Variant. Any failure while loading shows an error and navigates
 * back.
 */
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Prism.Navigation;
using Prism.Services;
using TelnoZa.Contracts;
using TelnoZa.Extentions;
using TelnoZa.Localization;
using TelnoZa.Models;
using TelnoZa.Utils;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace TelnoZa.ViewModels
{
    class OrderPageViewModel : BaseViewModel
    {
        readonly IProductsService ProductsService;

        private Order _order;
        private int _orderStatus;

        /// <summary>
        /// Filled from the "order" navigation parameter by base.Initialize, so Initialize reads it
        /// only after calling the base.
        /// </summary>
        [AutoInitialize("order", true)]
        public Order Order
        {
            get => _order;
            set => SetProperty(ref _order, value);
        }

        /// <summary>
        /// Numeric step in the order's progress: 0 pending, 1 confirmed, 2 shipment unknown, 3
        /// shipped or on its way, 4 arrived, 5 received, 6 returned, 7 cancelled, 8 abandoned.
        /// </summary>
        public int OrderStatus
        {
            get => _orderStatus;
            set => SetProperty(ref _orderStatus, value);
        }

        public ICommand GoToThingDetailCommand { get; }
        public ICommand CopyTTNCommand { get; }
        public ICommand AddCommentCommand { get; }

        public OrderPageViewModel(
            ILogService logService,
            INavigationService navigationService,
            IProfileService profileService,
            IPageDialogService pageDialogService,
            IProductsService productsService)
            : base(logService, navigationService, profileService, pageDialogService)
        {
            ProductsService = productsService;

            CopyTTNCommand = new Command(CopyTTN);
            GoToThingDetailCommand = new Command<CartItem>(
                (item) => ExecuteGoToThingDetailCommand(item));
            // Wrapped with GetBusyCommand, while the other two commands are plain Commands;
            // ExecuteGoToThingDetailCommand handles busy state itself through SetBusy.
            AddCommentCommand = GetBusyCommand<CartItem>(AddCommentAsync);
        }

        public override async void Initialize(INavigationParameters parameters)
        {
            try
            {
                base.Initialize(parameters);
                IsBusy = true;
                // An order state not listed below leaves OrderStatus at its current value, which
                // is 0 on a new instance.
                switch (Order.State)
                {
                    case Models.OrderStatus.pending:
                        OrderStatus = 0;
                        break;
                    case Models.OrderStatus.confirmed:
                        OrderStatus = 1;
                        break;
                    case Models.OrderStatus.shipped:
                        OrderStatus = 3;
                        break;
                    case Models.OrderStatus.received:
                        OrderStatus = 5;
                        break;
                    case Models.OrderStatus.returned:
                        OrderStatus = 6;
                        break;
                    case Models.OrderStatus.cancelled:
                        OrderStatus = 7;
                        break;
                    case Models.OrderStatus.abandoned:
                        OrderStatus = 8;
                        break;
                }
                // Only orders at step 3 or below are refined from tracking, so returned,
                // cancelled, abandoned and received orders keep their state-based value. For
                // example, a confirmed order (1) whose shipment status is arrived becomes 4.
                if (Order?.Shipment?.Details != null && OrderStatus <= 3)
                {
                    switch (Order.Shipment.Details.Status)
                    {
                        case ShipmentStatus.received:
                            OrderStatus = 5;
                            break;
                        case ShipmentStatus.arrived:
                            OrderStatus = 4;
                            break;
                        case ShipmentStatus.heading_to_the_city:
                        case ShipmentStatus.estimated_delivery_at:
                            OrderStatus = 3;
                            break;
                        case ShipmentStatus.unknown:
                            OrderStatus = 2;
                            break;
                        // Any other shipment status keeps the value set from the order state.
                        default:
                            break;
                    }
                }

                // One batch request covers the variant ids of all items; the result is matched
                // back to the items by id.
                var variants = await ProductsService.GetVariantsByIdsAsync(
                    Order.Items.Select(x => x.VariantId).ToList());
                var orderItems = Order.Items;
                variants.ForEach(x =>
                {
                    // Only the first item with a matching VariantId receives the variant, so a
                    // second item with the same id keeps its Variant unset; returned variants that
                    // match no item are ignored.
                    var itemVariant = orderItems.FirstOrDefault(y => y.VariantId == x.Id);
                    if (itemVariant != null)
                    {
                        itemVariant.Variant = x;
                    }
                });
            }
            catch (System.Exception ex)
            {
                ProcessException(ex);
                await ShowDefaultErrorAsync();
                await BackAsync();
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// SetBusy blocks a second tap while navigation is in progress.
        /// </summary>
        private async void ExecuteGoToThingDetailCommand(CartItem thing)
        {
            if (!SetBusy())
                return;
            try
            {
                // Items whose variant or product has not loaded are ignored silently. The return
                // still runs the finally block, so IsBusy is reset.
                if (string.IsNullOrWhiteSpace(thing?.Variant?.Product?.Id))
                    return;
                var @params = new NavigationParameters()
                {
                    { "product", thing?.Variant?.Product }
                };
                await Navigation.NavigateAsync("ProductPage", @params);
            }
            catch (System.Exception ex)
            {
                Logger.Debug(this, null, ex);
                await ShowDefaultErrorAsync();
                await BackAsync();
            }
            finally
            {
                IsBusy = false;
            }
        }

        private async void CopyTTN()
        {
            // Order.Shipment and its TrackingNumber are used without a null check, and this
            // handler has no busy guard, unlike the other two commands.
            await Clipboard.SetTextAsync(Order.Shipment.TrackingNumber);
            await PageDialogService.DisplayAlertAsync(
                LocalizationResource.Order_Message,
                LocalizationResource.Order_TTNCopied,
                LocalizationResource.Ok);
        }

        private async Task AddCommentAsync(CartItem item)
        {
            // Checked before authorization, so a missing product produces an error even for a
            // signed-out user.
            var product_id = item?.Variant?.Product?.Id;
            if (string.IsNullOrWhiteSpace(product_id))
            {
                await ShowDefaultErrorAsync();
                return;
            }
            if (!IsAuthorized)
            {
                // Signed-out users are sent to verification instead of the comment popup and must
                // tap again afterward.
                await NavigateAsync("VerificationPopup");
                return;
            }
            try
            {
                // The key "product_id" matches the one CommentPopupViewModel.Initialize reads.
                var @params = product_id.ToNavigationParameters("product_id");
                await NavigateAsync("CommentPopup", @params);
            }
            catch (System.Exception ex)
            {
                Logger.Debug(this, "", ex);
                await ShowDefaultErrorAsync();
            }
        }
    }
}

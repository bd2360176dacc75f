/*
 * Shows a processed order identified by OrderId, together with flags for card information and for
 * a signed-in user, and offers commands that open the support page or the order list. Initialize
 * loads the order, then polls it through GetOrderWithCashbackAsync until cashback appears or the
 * attempts run out, and only then sets IsInitialized. If any step fails, the exception is
 * processed, a default error is shown and navigation returns to the root.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using TelnoZa.Contracts;
using TelnoZa.Models;
using TelnoZa.Utils;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Forms;

namespace TelnoZa.ViewModels
{
    public class ProcessedOrderPageViewModel : BaseViewModel
    {
        private Order _order;
        private bool _isCard;
        private bool _isRegisteredUser;
        private ICommand _goSupportCommand;
        private ICommand _goToOrdersCommand;

        /// <summary>
        /// OrderId is filled through the AutoInitialize attribute from the "order_id" key and is
        /// used for every fetch in this class.
        /// </summary>
        [AutoInitialize("order_id", true)]
        public string OrderId { get; private set; }

        public Order Order
        {
            get => _order;
            set => SetProperty(ref _order, value);
        }
        
        public bool IsCard
        {
            get => _isCard;
            set => SetProperty(ref _isCard, value);
        }

        public bool IsRegisteredUser
        { 
            get => _isRegisteredUser;
            set => SetProperty(ref _isRegisteredUser, value);
        }
        
        public ICommand GoSupportCommand => _goSupportCommand ??= new Command( ExecuteGoSupportCommand);
        public ICommand GoToOrdersCommand => _goToOrdersCommand ??= new Command( ExecuteGoToOrdersCommand);

        private readonly IOrderService OrderService;
        public ProcessedOrderPageViewModel(
            ILogService logService, 
            INavigationService navigationService, 
            IProfileService profileService, 
            IPageDialogService pageDialogService, 
            IOrderService orderService) : base(logService, navigationService, profileService, pageDialogService)
        {
            OrderService = orderService;
        }

        public override async void Initialize(INavigationParameters parameters)
        {
            try
            {
                base.Initialize(parameters);

                IsRegisteredUser = ProfileService.IsAuthorized;

                var order = await OrderService.GetOrderAsync(OrderId);
                // IsCard comes from an Order passed as the "order" navigation parameter when one
                // is present, and otherwise from the freshly fetched order.
                IsCard = (parameters.GetValue<Order>("order") ?? order).ShowCardInfo;
                
                // Order is assigned only after polling ends, so bindings receive either the
                // cashback-bearing order or the first one fetched.
                Order = await GetOrderWithCashbackAsync(order);

                IsInitialized = true;
            }
            catch (Exception e)
            {
                ProcessException(e);
                await ShowDefaultErrorAsync();
                await Navigation.GoBackToRootAsync();
            }
        }

        private async void ExecuteGoSupportCommand()
        {
            // When SetBusy returns false the tap is ignored; IsBusy is cleared once navigation
            // completes.
            if (!SetBusy())
                return;
            
            await Navigation.NavigateAsync("SupportPage");
            IsBusy = false;
        }
        
        private async void ExecuteGoToOrdersCommand()
        {
            if (!SetBusy())
                return;
            
            await Navigation.NavigateAsync("MyOrdersPage");
            IsBusy = false;
        }
        
        /// <summary>
        /// Returns at once if the order already has positive AccrualFunds; otherwise it refetches
        /// up to six times, waiting 100, 200, …, 600 ms (2100 ms in total), and returns the first
        /// order with positive AccrualFunds, or the original order if none appears.
        /// </summary>
        private async Task<Order> GetOrderWithCashbackAsync(Order order)
        {
            if (order.Cashback.AccrualFunds > 0)
            {
                return order;
            }

            for (var i = 0; i < 6; i++)
            {
                await Task.Delay(100 * (i + 1));
                var newOrder = await OrderService.GetOrderAsync(OrderId);
                if (newOrder.Cashback.AccrualFunds > 0)
                {
                    return newOrder;
                }
            }

            return order;
        }
    }
}

/*
 * Lists the user's orders and opens one of them on tap. Initialize fetches the orders and moves
 * Status from Loading to ProductsLoaded, EmptyListLoaded or Failure. GoToOrderAsync passes the
 * tapped order under the "order" key to OrderPage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using TelnoZa.Contracts;
using TelnoZa.Extentions;
using TelnoZa.Models;
using TelnoZa.Utils;
using Xamarin.Forms;
using Prism.Navigation;
using Prism.Services;

namespace TelnoZa.ViewModels
{
    public class MyOrdersPageViewModel : BaseViewModel
    {
        #region -- Public properties --
        private ProductsLoadStatus _status;
        public ProductsLoadStatus Status
        {
            get => _status;
            private set => SetProperty(ref _status, value);
        }

        private List<Order> _orders = null;
        public List<Order> Orders
        {
            get => _orders;
            set => SetProperty(ref _orders, value);
        }

        ICommand _goToOrderCommand;
        /// <summary>
        /// The command wraps the async void helper, so the command does not wait for navigation to
        /// finish.
        /// </summary>
        public ICommand GoToOrderCommand => _goToOrderCommand ?? (_goToOrderCommand = new Command<Order>((order) => { GoToOrderAsync(order); }));
        #endregion

        public MyOrdersPageViewModel(ILogService logService,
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
                IsBusy = true;
                Status = ProductsLoadStatus.Loading;
                // A null result makes the Any check throw, which puts Status into Failure through
                // the catch.
                Orders = await OrderService.GetOrdersAsync();
                Status = Orders.Any() ? ProductsLoadStatus.ProductsLoaded : ProductsLoadStatus.EmptyListLoaded;

                // Set only after a successful load. The finally block clears IsBusy on both paths.
                IsInitialized = true;
            }
            catch (Exception ex)
            {
                // A failure is processed, shown as the default error and then recorded in Status,
                // in that order.
                ProcessException(ex);
                await ShowDefaultErrorAsync();
                Status = ProductsLoadStatus.Failure;
            }
            finally
            {
                IsBusy = false;
            }
        }

        #region -- Private helpers --
        readonly IOrderService OrderService;

        private async void GoToOrderAsync(Order order)
        {
            // A tap is ignored unless SetBusy reports true. IsBusy is cleared only after
            // navigation returns.
            if (!SetBusy())
                return;

            await Navigation.NavigateAsync("OrderPage", new NavigationParameters { { "order", order } });
            IsBusy = false;
        }
        #endregion
    }
}

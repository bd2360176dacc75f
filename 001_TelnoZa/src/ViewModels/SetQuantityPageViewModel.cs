/*
 * A quantity picker that steps OrderQuantity between 1 and MaxQuantity and reports the final value
 * when the page is left. The maximum, the starting quantity and a TaskCompletionSource are tagged
 * AutoInitialize under "max", "order_quantity" and "tcs". Whoever holds that TaskCompletionSource
 * receives OrderQuantity as its result once navigation leaves this page.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using FFImageLoading.Utils;
using Prism.Common;
using Prism.Navigation;
using Prism.Services;
using TelnoZa.Contracts;
using TelnoZa.Localization;
using TelnoZa.Models;
using TelnoZa.Utils;
using Xamarin.Forms;

namespace TelnoZa.ViewModels
{
    public class SetQuantityPageViewModel : BaseViewModel
    {
        int _maxQuantity;
        [AutoInitialize("max", true)]
        public int MaxQuantity { get => _maxQuantity; private set => SetProperty(ref _maxQuantity, value); }

        int _orderQuantity;
        [AutoInitialize("order_quantity", true)]
        public int OrderQuantity { get => _orderQuantity; private set => SetProperty(ref _orderQuantity, value); }

        [AutoInitialize("tcs", true)]
        public TaskCompletionSource<int> TCS { get; private set; }

        ICommand _increaseCommand;
        public ICommand IncreaseCommand => _increaseCommand ?? (_increaseCommand = new Command(Increase));

        ICommand _decreaseCommand;
        public ICommand DecreaseCommand => _decreaseCommand ?? (_decreaseCommand = new Command(Decrease));

        public SetQuantityPageViewModel(ILogService logService,
            INavigationService navigationService,
            IProfileService profileService,
            IPageDialogService pageDialogService) : base(logService, navigationService, profileService, pageDialogService)
        {
        }

        /// <summary>
        /// IsInitialized is set even when base initialization throws, so the page is still usable
        /// with whatever values arrived.
        /// </summary>
        public override async void Initialize(INavigationParameters parameters)
        {
            try
            {
                base.Initialize(parameters);
            }
            catch (InitializeException) { }
            catch (Exception ex)
            {
                Logger.Error(nameof(SetQuantityPageViewModel), "Initizlize exception", ex);
            }
            IsInitialized = true;
        }

        public override void OnNavigatedFrom(INavigationParameters parameters)
        {
            base.OnNavigatedFrom(parameters);
            // TrySetResult is used instead of SetResult, so leaving the page again after the task
            // has completed does not throw. The value reported is whatever OrderQuantity is at
            // that moment.
            TCS.TrySetResult(OrderQuantity);
        }

        void Decrease()
        {
            // Lower bound is 1: from 2 it goes to 1, and at 1 it stays at 1.
            if (OrderQuantity > 1) 
                OrderQuantity--;
        }

        void Increase()
        {
            // Upper bound is MaxQuantity. A starting quantity already at or above the maximum, for
            // example 5 with a max of 3, is left unchanged by Increase.
            if (OrderQuantity < MaxQuantity) OrderQuantity++;
        }
    }
}

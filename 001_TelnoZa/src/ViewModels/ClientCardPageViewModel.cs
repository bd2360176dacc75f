/*
 * Loads the current user, the cashback summary and the cashback page items for the client card
 * screen and exposes them as bindable properties. Initialize starts all three service calls at
 * once and assigns the results only after every one has finished. If any call fails, the exception
 * goes to ProcessException, a default error is shown and the page navigates back.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Prism.Navigation;
using Prism.Services;
using TelnoZa.Contracts;
using TelnoZa.Models;
using TelnoZa.Services;

namespace TelnoZa.ViewModels
{
    public class ClientCardPageViewModel : BaseViewModel
    {
        private User _user;
        private Cashback _cashback;
        private List<CashbackPageItem> _cashbackItems;

        private readonly ICashbackService CashbackService;
        
        public User User
        {
            get => _user;
            private set => SetProperty(ref _user, value);
        }
        
        public Cashback Cashback
        {
            get => _cashback;
            set => SetProperty(ref _cashback, value);
        }
        
        public List<CashbackPageItem> CashbackItems
        {
            get => _cashbackItems;
            set => SetProperty(ref _cashbackItems, value);
        }
        
        public ClientCardPageViewModel(ILogService logService, INavigationService navigationService, IProfileService profileService, IPageDialogService pageDialogService, ICashbackService cashbackService) : base(logService, navigationService, profileService, pageDialogService) => 
            CashbackService = cashbackService;

        /// <summary>
        /// This is async void, so the try/catch below is what keeps a failed request from escaping
        /// Initialize.
        /// </summary>
        public override async void Initialize(INavigationParameters parameters)
        {
            base.Initialize(parameters);

            try
            {
                var userTask = ProfileService.GetCurrentUserAsync();
                var cashbackTask = CashbackService.GetCashbackAsync();
                var cashbackItemsTask = CashbackService.GetCashbackPageItemsAsync();

                // WhenAll throws if any of the three tasks fails, before any property is assigned,
                // so a partial failure leaves User, Cashback and CashbackItems unset; reading
                // Result afterwards does not block because every task has already completed.
                await Task.WhenAll(userTask, cashbackTask, cashbackItemsTask);

                User = userTask.Result;
                Cashback = cashbackTask.Result;
                CashbackItems = cashbackItemsTask.Result;

                IsInitialized = true;
            }
            catch (Exception e)
            {
                ProcessException(e);
                await ShowDefaultErrorAsync();
                await BackAsync();
            }
        }
    }
}

/*
 * Loads the list of cashback page items from the cashback service once, during initialization, and
 * exposes it for binding. A load failure shows the default error and navigates back, so the page
 * never stays open with an empty list.
 */
using System;
using System.Collections.Generic;
using TelnoZa.Contracts;
using TelnoZa.Localization;
using TelnoZa.Models;
using MvvmHelpers;
using Prism.Navigation;
using Prism.Services;
using TelnoZa.Extentions;
using TelnoZa.Services;
using TelnoZa.Models.Controls;

namespace TelnoZa.ViewModels
{
    public class CashbackPageViewModel : BaseViewModel
    {
        private List<CashbackPageItem> _cashbackPageItems;
        public List<CashbackPageItem> CashbackPageItems 
        {
            get => _cashbackPageItems;
            set => SetProperty(ref _cashbackPageItems, value);
        }

        public CashbackPageViewModel(
            ILogService       logService,
            INavigationService navigationService,
            IProfileService    profileService,
            IPageDialogService pageDialogService,
            ICashbackService cashbackService)
            : base(logService, navigationService, profileService, pageDialogService)
        {
            CashbackService= cashbackService;
        }

        private readonly ICashbackService CashbackService;

        /// <summary>
        /// Runs as async void, so exceptions are handled here. Any failure of the service call,
        /// including one raised inside it, shows the error dialog and then goes back with null
        /// parameters.
        /// </summary>
        public override async void Initialize(INavigationParameters parameters)
        {
            base.Initialize(parameters);
            try
            {
                CashbackPageItems = await CashbackService.GetCashbackPageItemsAsync();
            }

            catch (Exception)
            {
                await ShowDefaultErrorAsync();
                await BackAsync(null);
            }
        }
    }
}

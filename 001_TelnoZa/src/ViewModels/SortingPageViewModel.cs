/*
 * Shows a list of sorting options. It marks the tapped option as the only selected item in the
 * list and sends it back to the previous page under the SORT key.
 */
using Prism.Navigation;
using Prism.Services;
using System;
using System.Collections.Generic;
using System.Windows.Input;
using TelnoZa.Annotations;
using TelnoZa.Contracts;
using TelnoZa.CoreResources;
using TelnoZa.Extentions;
using TelnoZa.Localization;
using TelnoZa.Models;
using TelnoZa.Utils;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace TelnoZa.ViewModels
{
    public class SortingPageViewModel : BaseViewModel
    {
        private List<SortingItem> _items;

        [AutoInitialize(Constants.SORTING_ITEMS, true)]
        public List<SortingItem> Items { get => _items; private set => SetProperty(ref _items, value); }

        private ICommand _confirmCommand;
        public ICommand ConfirmCommand => _confirmCommand ?? (_confirmCommand = new Command<SortingItem>(Confirm));

        public SortingPageViewModel(ILogService logService, INavigationService navigationService, IProfileService profileService, IPageDialogService pageDialogService)
            : base(logService, navigationService, profileService, pageDialogService)
        {
            
        }

        /// <summary>
        /// Errors from base initialization are logged or ignored, and IsInitialized is set
        /// afterwards regardless.
        /// </summary>
        public async override void Initialize(INavigationParameters parameters)
        {
            try
            {
                base.Initialize(parameters);
            }
            catch (InitializeException) { }
            catch (Exception e)
            {
                Logger.Error(nameof(SortingPageViewModel), "Initizlize exception", e);
            }

            IsInitialized = true;
        }

        [RunBusy]
        private async void Confirm(SortingItem item)
        {
            // All items are deselected first, so the tapped item is the only one left with
            // IsSelected true. That same item is then returned under SORT.
            Items.ForEach(x => x.IsSelected = false);
            item.IsSelected = true;

            NavigationParameters parameters = new NavigationParameters();
            parameters.Add(Constants.SORT, item);
            await BackAsync(parameters);
        }
    }
}

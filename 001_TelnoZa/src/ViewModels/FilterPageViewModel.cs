/*
 * Lets the user pick values of the filter passed under "filter" and commits the choice back to it.
 * Initialize builds a separate Values list of FilterValue objects from Filter.Values. Tapping
 * toggles one value and Clear deselects all of them; both work on that list only. Confirm assigns
 * the list to Filter.Values and navigates back, so leaving any other way does not replace
 * Filter.Values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Prism.Navigation;
using Prism.Services;
using TelnoZa.Contracts;
using TelnoZa.Models;
using TelnoZa.Utils;
using Xamarin.Forms;

namespace TelnoZa.ViewModels
{
    public class FilterPageViewModel : BaseViewModel
    {
        private BaseFilter _filter;
        private List<FilterValue> _values;
        private ICommand _onValueTappedCommand;
        private ICommand _clearCommand;
        private ICommand _confirmCommand;

        [AutoInitialize("filter", true)]
        public BaseFilter Filter
        {
            get => _filter;
            private set => SetProperty(ref _filter, value);
        }

        public List<FilterValue> Values
        {
            get => _values;
            private set => SetProperty(ref _values, value);
        }

        public ICommand OnValueTappedCommand =>
            _onValueTappedCommand ?? (_onValueTappedCommand = new Command<FilterValue>(OnValueTapped));

        public ICommand ClearCommand => _clearCommand ?? (_clearCommand = new Command(Clear));

        public ICommand ConfirmCommand => _confirmCommand ?? (_confirmCommand = new Command(Confirm));

        public FilterPageViewModel(ILogService logService, INavigationService navigationService, IProfileService profileService, IPageDialogService pageDialogService) : base(logService, navigationService, profileService, pageDialogService)
        {
        }

        public override async void Initialize(INavigationParameters parameters)
        {
            try
            {
                base.Initialize(parameters);
                // A missing filter or a failing base initialization lands in the catch, which
                // shows the default error and navigates back.
                Values = Filter.Values.Select(x => new FilterValue(x)).ToList();
            }
            catch (Exception e)
            {
                ProcessException(e);
                await ShowDefaultErrorAsync();
                await BackAsync();
            }

            // Set on both the success path and the error path.
            IsInitialized = true;
        }

        private void OnValueTapped(FilterValue value)
        {
            if (!SetBusy())
                return;

            // Each tap flips only the tapped value, so several values can be selected at once.
            value.Selected = !value.Selected;
            
            IsBusy = false;
        }

        private void Clear()
        {
            if (!SetBusy())
                return;

            foreach (var value in Values)
                value.Selected = false;
            
            IsBusy = false;
        }

        private async void Confirm()
        {
            if (!SetBusy())
                return;

            // This is the only place where the edited selections reach the filter.
            Filter.Values = Values;
            await BackAsync();
            
            IsBusy = false;
        }
    }
}

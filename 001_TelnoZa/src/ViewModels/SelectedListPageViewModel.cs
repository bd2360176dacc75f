/*
 * A reusable pick-one-item page whose content is entirely supplied by the caller through
 * navigation parameters. The caller passes a placeholder, an empty-result message, the key under
 * which the result is returned, and a delegate that produces the items. Initialize runs the
 * delegate and copies the result into both Items and FilteredItems. Setting Query rebuilds
 * FilteredItems from Items, and choosing an item navigates back with its Object under the caller's
 * key. IsEmpty is re-raised whenever FilteredItems is replaced.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Prism.Navigation;
using Prism.Services;
using TelnoZa.Contracts;
using TelnoZa.Extentions;
using TelnoZa.Localization;
using TelnoZa.Models;
using Xamarin.Forms;

namespace TelnoZa.ViewModels
{
    public class SelectedListPageViewModel : BaseViewModel
    {
        ObservableCollection<SelectedItem> _items;
        public ObservableCollection<SelectedItem> Items { get => _items; protected set => SetProperty(ref _items, value); }
        ObservableCollection<SelectedItem> _filteredItems;
        public ObservableCollection<SelectedItem> FilteredItems { get => _filteredItems; protected set => SetProperty(ref _filteredItems, value); }

        string _queryPlaceholder;
        public string QueryPlaceholder { get => _queryPlaceholder; set => SetProperty(ref _queryPlaceholder, value); }

        string _emptyResultMessage;
        public string EmptyResultMessage { get => _emptyResultMessage; set => SetProperty(ref _emptyResultMessage, value); }


        string _query;
        public string Query
        {
            get => _query;
            set
            {
                if (SetProperty(ref _query, value))
                {
                    CheckQueryChanged();
                } 
            } 
        }

        /// <summary>
        /// Set in Initialize from "_return_key_" and used as the parameter name in Select. The
        /// caller reads the picked value under this key.
        /// </summary>
        protected string _returnKey;

        /// <summary>
        /// True when FilteredItems is null or has no elements. It is null when the delegate
        /// returned an empty list.
        /// </summary>
        public bool IsEmpty => FilteredItems?.Any() != true;

        public SelectedListPageViewModel(ILogService logService, INavigationService navigationService, IProfileService profileService, IPageDialogService pageDialogService) : base(logService, navigationService, profileService, pageDialogService)
        {
            _items = new ObservableCollection<SelectedItem>();
            _filteredItems = new ObservableCollection<SelectedItem>();
        }

        public override async void Initialize(INavigationParameters parameters)
        {
            base.Initialize(parameters);
            try
            {
                IsBusy = true;
                QueryPlaceholder = parameters.GetParam("_query_placeholder_", QueryPlaceholder);
                EmptyResultMessage = parameters.GetParam("_empty_result_message_", EmptyResultMessage);
                _returnKey = parameters.GetParam("_return_key_", _returnKey);
                // The delegate is invoked and awaited right away. Any exception it raises, or any
                // exception while reading it, goes to the catch, which shows the default error and
                // navigates back.
                var items = await parameters.GetParam<Func<Task<List<SelectedItem>>>>("_get_select_items_task_")();
                // Items and FilteredItems are separate collections built from the same list, so
                // filtering replaces FilteredItems without changing Items. An empty result leaves
                // both null.
                Items = items.Any() ? new ObservableCollection<SelectedItem>(items) : null;
                FilteredItems = items.Any() ? new ObservableCollection<SelectedItem>(items) : null;
                IsInitialized = true;
            }
            catch (Exception ex)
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

        async void Select(SelectedItem item)
        {
            // Tapping an item already marked Selected does nothing. Any other item closes the page
            // and returns its Object, not the SelectedItem wrapper.
            if (item.Selected) return;
            var parameters = new NavigationParameters
            {
                { _returnKey, item.Object },
            };
            await BackAsync(parameters);
        }

        /// <summary>
        /// Any exception from filtering is swallowed, so FilteredItems keeps its previous value.
        /// With Items null, for example, filtering throws and the list stays null.
        /// </summary>
        protected void CheckQueryChanged()
        {
            try
            {
                FilteredItems = GetFilteredItems(Query);
            }
            catch (Exception) { }
        }

        protected ObservableCollection<SelectedItem> GetFilteredItems(string q)
        {
            // A blank or whitespace-only query skips filtering and returns a copy of all Items.
            if(!string.IsNullOrWhiteSpace(q)) try
            {
                // Titles starting with the query, ignoring case, come first. Titles containing it
                // elsewhere follow, with items already added skipped. Example: query "an" over
                // "Banana", "Anchor", "Plan" gives "Anchor", then "Banana" and "Plan" in their
                // original order.
                var temppList = Items?.Where(x => x.Title.StartsWith(q, StringComparison.OrdinalIgnoreCase))?.ToList() ?? new List<SelectedItem>();
                temppList.AddRange(Items.Where(x => x.Title.ToLower().Contains(q.ToLower()) && !temppList.Contains(x)));
                return new ObservableCollection<SelectedItem>(temppList);
            }
            catch (Exception) 
            {
                return new ObservableCollection<SelectedItem>(Items);
            }
            return new ObservableCollection<SelectedItem>(Items);
        }

        ICommand _selectCommand;
        public ICommand SelectCommand => _selectCommand ?? (_selectCommand = new Command<SelectedItem>((SelectedItem item) => { Select(item); }));

        /// <summary>
        /// IsEmpty has no backing field, so it is refreshed whenever FilteredItems is replaced.
        /// Changes made inside the existing collection do not trigger this refresh.
        /// </summary>
        protected override void OnPropertyChanged(PropertyChangedEventArgs args)
        {
            base.OnPropertyChanged(args);
            if (args.PropertyName == nameof(FilteredItems))
                RaisePropertyChanged(nameof(IsEmpty));
        }
    }

    /// <summary>
    /// One row of the pick list. Title is what is shown and searched, Selected marks the current
    /// choice so it cannot be picked again, and Object is the value handed back to the caller.
    /// </summary>
    public class SelectedItem : Prism.Mvvm.BindableBase
    {
        string _title;
        public string Title { get => _title; set => SetProperty(ref _title, value); }
        bool _selected;
        public bool Selected { get => _selected; set => SetProperty(ref _selected, value); }
        object _object;
        public object Object { get => _object; set => SetProperty(ref _object, value); }

        public SelectedItem(string title, bool selected, object obj)
        {
            Title = title;
            Selected = selected;
            Object = obj;
        }
    }
}

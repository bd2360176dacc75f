/*
 * Shows the list of stores, a search over them and the user's position. Initialize loads the shops
 * and wraps each in a MapModel kept in Stores. It copies them into SearchAddress, the collection
 * the search narrows. It then asks for location permission and, when granted, sets UserLocation.
 * Commands open a driving route to a shop in the platform map app and, after confirmation, dial a
 * shop's phone number.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using TelnoZa.Contracts;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using TelnoZa.Models;
using Prism.Navigation;
using System.Linq;
using Prism.Services;
using System.Collections.ObjectModel;
using TelnoZa.Services;
using TelnoZa.Extentions;
using System;
using TelnoZa.Localization;
using Xamarin.Essentials;

namespace TelnoZa.ViewModels
{
    public class ShopsPageViewModel : BaseViewModel
    {
        List<MapModel> _stores;
        public List<MapModel> Stores { get => _stores; set => SetProperty(ref _stores, value); }
        ObservableCollection<MapModel> _searchAddress;
        public ObservableCollection<MapModel> SearchAddress { get => _searchAddress; set => SetProperty(ref _searchAddress, value); }

        string _searchString;
        /// <summary>
        /// Prism's SetProperty calls SearchStore only when the value actually changes, so
        /// re-setting the same text does not search again.
        /// </summary>
        public string SearchString { get => _searchString; set => SetProperty(ref _searchString, value, SearchStore); }

        Position _userLocation;

        public Position UserLocation { get => _userLocation; set => SetProperty(ref _userLocation, value); }

        readonly IShopsService ShopsService;

        public ShopsPageViewModel(ILogService logService,
            INavigationService navigationService,
            IProfileService profileService,
            IPageDialogService pageDialogService,
            IShopsService shopsService
            ) : base(logService, navigationService, profileService, pageDialogService)
        {
            ShopsService = shopsService;

            SearchAddress = new ObservableCollection<MapModel>();
        }

        public override async void Initialize(INavigationParameters parameters)
        {
            base.Initialize(parameters);
            try
            {
                var shops = await ShopsService.GetShopsAsync();
                Stores = shops.Select(x => new MapModel(x)).ToList();
                
                SearchAddress = Stores.ToObservableCollection();
            }
            catch (Exception ex)
            {
                // A failed load shows the default error but keeps the page open, and the
                // permission request below still runs.
                ProcessException(ex);
                await ShowDefaultErrorAsync();
            }
            // The location lookup is async void and not awaited, so Initialize returns before
            // UserLocation is known.
            var status = await Permissions.RequestAsync<Permissions.LocationWhenInUse>();
            if (status == PermissionStatus.Granted)
                GetUserLocation();
        }

        async void GetUserLocation()
        {
            try
            {
                // Uses medium accuracy. A null location or any exception leaves UserLocation
                // unchanged.
                var location = await Geolocation.GetLocationAsync(new GeolocationRequest(GeolocationAccuracy.Medium));
                if (location != null)
                {
                    UserLocation = new Position(location.Latitude, location.Longitude);
                }
            }
            catch (Exception)
            {
            }
        }

        private ICommand _shopRouteCommand;
        public ICommand ShopRouteCommand => _shopRouteCommand ?? (_shopRouteCommand = new Command<MapModel>((MapModel parameter) => { OpenShopRouteAsync(parameter); }));

        private async void OpenShopRouteAsync(MapModel pin)
        {
            // Opens the platform map app at the pin's coordinates, labelled with the shop name, in
            // driving mode.
            await Xamarin.Essentials.Map.OpenAsync(pin.Position.Latitude, pin.Position.Longitude, new MapLaunchOptions
            {
                Name = pin.Shop.Name,
                NavigationMode = NavigationMode.Driving,
            });
        }


        /// <summary>
        /// Debounces typing by capturing the text, waiting one second and quitting if SearchString
        /// has changed since. Example: typing "a", "ab", "abc" within a second lets only the "abc"
        /// run filter.
        /// </summary>
        private async void SearchStore()
        {
            try
            {
                var entry = SearchString;
                await Task.Delay(1000);
                if (entry != SearchString) return;
                // The collection is cleared before being replaced. If filtering then throws, the
                // list is left empty.
                SearchAddress?.Clear();

                if (!string.IsNullOrWhiteSpace(entry)) 
                {
                    try
                    {
                       // Case-insensitive substring match on Shop.Title. A blank search restores
                       // every store.
                       SearchAddress = Stores
                        .Where(x => x.Shop.Title.ToLower().Contains(entry.ToLower())).ToObservableCollection();
                    }
                    catch (Exception)
                    {
                    }
                }
                else
                {
                    SearchAddress = Stores.ToObservableCollection();
                }
            }
            catch (Exception) { }
        }

        ICommand _phoneNumberCommand;
        public ICommand PhoneNumberCommand => _phoneNumberCommand ?? (_phoneNumberCommand = new Command<string>(ExecutePhoneNumberCommand));

        async void ExecutePhoneNumberCommand(string phone)
        {
            
                var call = await PageDialogService.DisplayAlertAsync(LocalizationResource.Support_ConfirmCall, LocalizationResource.Support_Confirmation, LocalizationResource.Support_Yes, LocalizationResource.Support_No);
                if (call)
                {
                 await Launcher.OpenAsync(new Uri ($"tel://{phone.Replace("(", "").Replace(")", "").Replace(" ","").Replace("-","")}"));
                }
            
        }
    }
}

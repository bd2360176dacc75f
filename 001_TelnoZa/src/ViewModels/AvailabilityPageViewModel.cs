/*
 * Loads the shops that stock one product and lets the user call a shop. Initialize first runs
 * base.Initialize, then fetches availability for Product, which carries an AutoInitialize
 * attribute for the "product" parameter. An InitializeException sends the user back after a
 * default error. Other failures show a stores error only when nothing is listed, and the busy flag
 * is cleared on every path.
 */
using System;
using System.Collections.ObjectModel;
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
    public class AvailabilityPageViewModel : BaseViewModel
    {
        private readonly IProductsService ProductsService;
        
        private ObservableCollection<ProductAvailability> _availabilityList;

        public ObservableCollection<ProductAvailability> AvailabilityList
        {
            get => _availabilityList;
            set => SetProperty(ref _availabilityList, value);
        }

        private Product _product;

        [AutoInitialize("product", true)]
        public Product Product
        {
            get => _product;
            private set => SetProperty(ref _product, value);
        }
        
        private ICommand _callCommand;

        public ICommand CallCommand =>
            _callCommand ??= new Command<string>(Call);

        public AvailabilityPageViewModel(
            ILogService logService,
            INavigationService navigationService,
            IProfileService profileService,
            IPageDialogService pageDialogService,
            IProductsService productsService)
            : base(logService, navigationService, profileService, pageDialogService)
        {
            ProductsService = productsService;

            Title = LocalizationResource.ThingDetail_Availability;
        }

        public override async void Initialize(INavigationParameters parameters)
        {
            try
            {
                IsBusy = true;
                
                // Must run before the fetch below, because that fetch reads Product.
                base.Initialize(parameters);
                
                AvailabilityList = (await ProductsService.GetProductShopsAvailabilityAsync(Product)).ToObservableCollection();

                IsInitialized = true;
            }
            catch (InitializeException)
            {
                // The page is treated as unusable: a default error, then back navigation. The
                // finally block still clears IsBusy afterwards.
                await ShowDefaultErrorAsync();
                await BackAsync();
            }
            catch (Exception e)
            {
                ProcessException(e);
                // AvailabilityList is assigned only on success, so after a failed first load it is
                // still null and the alert appears.
                if (AvailabilityList == null
                    || AvailabilityList.Count == 0)
                {
                    await ShowAlert(LocalizationResource.Error, LocalizationResource.Error_Stores);
                }
            }
            finally
            {
                IsBusy = false;
            }
        }
        
        
        /// <summary>
        /// The phone string comes from the command parameter and goes to the platform dialer
        /// unchanged, between the usual SetBusy check and reset.
        /// </summary>
        private void Call(string phone)
        {
            if(!SetBusy())
                return;

            PhoneDialer.Open(phone);

            IsBusy = false;
        }
    }
}

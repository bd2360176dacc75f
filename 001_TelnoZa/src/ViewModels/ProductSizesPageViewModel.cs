/*
 * Shows the product variants passed in under "sizes" and returns the chosen one to the previous
 * page. Sizes, Buy and ProductId carry AutoInitialize attributes keyed to the "sizes", "buy" and
 * "product_id" navigation parameters, and base initialization reads those parameters. Picking an
 * available variant goes back with "size" and the incoming Buy flag. The size guide command goes
 * back with "size_table_needed" set to true and the product id. Both commands first claim the busy
 * flag through SetBusy and clear it once navigation has returned.
 */
using Prism.Navigation;
using System;
using System.Collections.Generic;
using System.Windows.Input;
using TelnoZa.Contracts;
using TelnoZa.Models;
using TelnoZa.Utils;
using Xamarin.Forms;
using Prism.Services;

namespace TelnoZa.ViewModels
{
    public class ProductSizesPageViewModel : BaseViewModel
    {
        private List<Variant> _sizes;

        private ICommand _selectSizeCommand;
        private ICommand _sizeGuideCommand;

        [AutoInitialize("sizes", true)]
        public List<Variant> Sizes 
        { 
            get => _sizes; 
            private set => SetProperty(ref _sizes, value); 
        }

        [AutoInitialize("buy", false)]
        public bool Buy { get; private set; }

        [AutoInitialize("product_id", false)]
        public string ProductId { get; private set; }

        public ICommand SelectSizeCommand => _selectSizeCommand ?? (_selectSizeCommand = new Command<Variant>(SetSize));
        public ICommand SizeGuideCommand => _sizeGuideCommand ?? (_sizeGuideCommand = new Command(GoToSizeGuide));

        public ProductSizesPageViewModel(ILogService logService, INavigationService navigationService, IProfileService profileService, IPageDialogService pageDialogService)
            : base(logService, navigationService, profileService, pageDialogService)
        {
        }

        /// <summary>
        /// An InitializeException from the base is swallowed without logging, and any other
        /// exception is logged; in both cases the page stays open.
        /// </summary>
        public override async void Initialize(INavigationParameters parameters)
        {
            try
            {
                base.Initialize(parameters);
            }
            catch (InitializeException)
            {
            }
            catch (Exception e)
            {
                Logger.Error(nameof(ProductSizesPageViewModel), "Initizlize exception", e);
            }
        }

        private async void SetSize(Variant selectedItem)
        {
            // A null item, a variant whose Available is not true, or a page that is already busy
            // makes the tap do nothing.
            if (selectedItem?.Available != true || !SetBusy())
                return;

            var param = new NavigationParameters
            {
                {"size", selectedItem},
                {"buy", Buy}
            };
            await Navigation.GoBackAsync(param);
            IsBusy = false;
        }

        private async void GoToSizeGuide()
        {
            if(!SetBusy())
                return;

            var param = new NavigationParameters
            {
                { "size_table_needed", true },
                {"product_id", ProductId}
            };
            
            // This goes through the base BackAsync, while SetSize calls Navigation.GoBackAsync
            // directly.
            await BackAsync(param);
            IsBusy = false;
        }
    }
}

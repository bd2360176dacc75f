/*
 * Lists the product colour variants received under "colors" and, when one is picked, navigates
 * back and passes that product under the "color" key to the previous page.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using TelnoZa.Contracts;
using TelnoZa.Models;
using TelnoZa.Utils;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Forms;

namespace TelnoZa.ViewModels
{
    public class ProductColorsPageViewModel : BaseViewModel
    {
        private List<Product> _colors;
        private ICommand _selectColorCommand;

        /// <summary>
        /// Filled by the AutoInitialize attribute from the "colors" key; the private setter keeps
        /// other code from replacing the list.
        /// </summary>
        [AutoInitialize("colors", true)]
        public List<Product> Colors
        {
            get => _colors;
            private set => SetProperty(ref _colors, value);
        }

        public ICommand SelectColorCommand => _selectColorCommand ??= new Command<Product>(SetColor);
        
        public ProductColorsPageViewModel(
            ILogService logService, 
            INavigationService navigationService, 
            IProfileService profileService, 
            IPageDialogService pageDialogService) : base(logService, navigationService, profileService, pageDialogService)
        {
        }

        /// <summary>
        /// An InitializeException from base initialization is ignored; any other exception is
        /// logged as an error and not rethrown, so the page stays open either way.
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
                Logger.Error(nameof(ProductColorsPageViewModel), "Initizlize exception", e);
            }
        }

        /// <summary>
        /// The chosen product goes back as the "color" parameter; SetBusy stops repeated taps from
        /// starting a second navigation while one is in progress.
        /// </summary>
        private async void SetColor(Product product)
        {
            if (!SetBusy())
                return;

            var parameters = new NavigationParameters
            {
                { "color", product }
            };
            await Navigation.GoBackAsync(parameters);
            IsBusy = false;
        }
    }
}

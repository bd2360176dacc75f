/*
 * Handles the single button of an information popup by sending the user to a place in the app
 * chosen by Info.Type, then calling BackAsync. ProccessButtonAsync picks the branch. Product and
 * category branches load their item through a service, using the string in Info.Target, and
 * navigate from whichever page is currently shown. The other branches switch the MainTabbedPage to
 * a fixed tab index and may push a page onto that tab. Before most navigations the code waits
 * briefly, usually longer on iOS (250 ms) than elsewhere (50 ms).
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Prism.Navigation;
using Prism.Services;
using Rg.Plugins.Popup.Extensions;
using TelnoZa.Contracts;
using TelnoZa.Models;
using TelnoZa.Utils;
using TelnoZa.Views.Pages;
using TelnoZa.Views.PopUps;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace TelnoZa.ViewModels
{
    public class MainPopupViewModel : BaseViewModel
    {
        readonly ICategoriesService _categoriesService;
        readonly IProductsService _productService;

        private PopupInfo _info;
        /// <summary>
        /// Info supplies the button type and target string that ProccessButtonAsync reads; the
        /// AutoInitialize attribute ties it to the key "_popup_info_".
        /// </summary>
        [AutoInitialize("_popup_info_")]
        public PopupInfo Info
        {
            get => _info;
            set => SetProperty(ref _info, value);
        }
        
        public ICommand ButtonCommand { get; }
        
        public MainPopupViewModel(ICategoriesService categoriesService,
            IProductsService productsService,
            ILogService logService,
            INavigationService navigationService,
            IProfileService profileService,
            IPageDialogService pageDialogService) : base(logService, navigationService, profileService, pageDialogService)
        {
            _categoriesService = categoriesService;
            _productService = productsService;
            
            // The command is built with the base class's GetBusyCommand around
            // ProccessButtonAsync, so every button press goes through that helper.
            ButtonCommand = GetBusyCommand(async () => await ProccessButtonAsync());
        }

        private async Task ProccessButtonAsync()
        {
            // Info is read here, before the try block, so an exception raised by reading it is not
            // handled by the catch below.
            Logger.Trace(this, $"Process button with info type: {Info.Type}; targetId: {Info.Target}");
            
            try
            {
                // A type not listed in the switch navigates nowhere and still reaches BackAsync.
                switch (Info.Type)
                {
                    case InfoPopupButtonType.New:
                        await OpenNewCategoryAsync();
                        break;
                    case InfoPopupButtonType.Product:
                        await OpenProductAsync(Info.Target);
                        break;
                    case InfoPopupButtonType.Category:
                        await OpenCategoryAsync(Info.Target);
                        break;
                    case InfoPopupButtonType.Notifications:
                        await OpenNotificationsPageAsync();
                        break;
                    case InfoPopupButtonType.Comments:
                        await OpenCommentsPageAsync();
                        break;
                    case InfoPopupButtonType.Stores:
                        await OpenStoresPageAsync();
                        break;
                }
                // BackAsync runs only when the chosen branch finishes without throwing; on an
                // exception the catch shows the default error instead and BackAsync is skipped.
                await BackAsync();
            }
            catch (Exception e)
            {
                Logger.Debug(this, "", e);
                await ShowDefaultErrorAsync();
            }
        }


        private async Task OpenNewCategoryAsync()
        {
            // Expects MainPage to be a MainTabbedPage whose current tab is a NavigationPage rooted
            // at a MainCarouselPage; a different layout makes the cast or a later member access
            // throw, which ProccessButtonAsync's catch handles.
            var tabPage = ((MainTabbedPage)App.CurrentApp.MainPage).CurrentPage as NavigationPage;
            var page = tabPage.RootPage as MainCarouselPage;
            var tab = page.Children[1];
            
            // Both the index and the page are set to the carousel's second child, index 1.
            page.CurrentIndex = 1;
            page.CurrentPage = tab;
        }

        private async Task OpenCategoryAsync(string url)
        {
            var category = await _categoriesService.GetCategoryByUrlAsync(url);

            var pageName = "";
            // A null Children list counts the same as an empty one, so has_children is true only
            // for a non-null list with at least one item.
            var has_children = category.Children?.Any() == true;
            
            INavigationParameters parameters;
            // A leaf category opens its product list with "is_search" set to true; a category with
            // children opens SubSearchPage with just the child list.
            if (!has_children)
            {
                pageName = "CategoryProductsPage";
                parameters = new NavigationParameters
                {
                    {"category", category},
                    {"is_search", true}
                };
            }
            else
            {
                pageName = "SubSearchPage";
                parameters = new NavigationParameters
                {
                    {"catalogs", category.Children}
                };
            }

            // Waits 250 ms on iOS and 50 ms on other platforms before the current page is looked
            // up.
            await Task.Delay(DeviceInfo.Platform == DevicePlatform.iOS ? 250 : 50);
            // Navigation goes through the view model of the page found here rather than through
            // this view model's own Navigation, so the new page is pushed from that page.
            var currentPage = Prism.Common.PageUtilities.GetCurrentPage(Prism.PrismApplicationBase.Current.MainPage);
            var viewModel = currentPage?.BindingContext as BaseViewModel;
            // When the current page has no BaseViewModel binding context, nothing is navigated and
            // no error is raised; BackAsync still runs afterwards.
            if (viewModel != null)
            {
                await viewModel.Navigation.NavigateAsync(pageName, parameters);
            }
        }
        
        private async Task OpenProductAsync(string url)
        {
            // The product is loaded by the URL from Info.Target and handed to ProductPage under
            // the "product" key.
            var product = await _productService.GetProductByUrlAsync(url);

            var parameters = new NavigationParameters
            {
                {"product", product}
            };
            await Task.Delay(DeviceInfo.Platform == DevicePlatform.iOS ? 250 : 50);
            var page = Prism.Common.PageUtilities.GetCurrentPage(App.CurrentApp.MainPage);
            var viewModel = page?.BindingContext as BaseViewModel;
            if (viewModel != null)
            {
                await viewModel.Navigation.NavigateAsync("ProductPage", parameters);
            }
        }
        
        private async Task OpenNotificationsPageAsync()
        {
            var tabPage = (MainTabbedPage)App.CurrentApp.MainPage;
            if (DeviceInfo.Platform == DevicePlatform.iOS)
                await Task.Delay(250);
            
            // Tab index 3 must be a NavigationPage rooted at an AccountPage whose binding context
            // is a BaseViewModel; if any check fails, the method returns without switching tabs.
            var tab = tabPage.Children[3];
            if (tab is NavigationPage navigationPage)
            {
                if (navigationPage.RootPage is AccountPage accountPage)
                {
                    if (accountPage.BindingContext is BaseViewModel viewModel)
                    {
                        await Task.Delay(50);
                        
                        // The tab is selected first, and its stack is reset afterwards.
                        tabPage.CurrentIndex = 3;
                        tabPage.CurrentPage = tab;
                        
                        var page = (viewModel.Navigation as Prism.Common.IPageAware).Page;
                        if (page != null)
                        {
                            // Popping to root clears the account tab's stack so that the next page
                            // sits directly above AccountPage; when the user is not authorized,
                            // only the account root is left showing.
                            await page.Navigation.PopToRootAsync();
                            if (ProfileService?.IsAuthorized == true)
                            {
                                await Task.Delay(50);
                                await viewModel.Navigation.NavigateAsync("NotificationsPage");
                            }
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Follows the same tab-3 steps as OpenNotificationsPageAsync but pushes "ShopsPage" after
        /// the pop to root.
        /// </summary>
        private async Task OpenStoresPageAsync()
        {
            var tabPage = (MainTabbedPage)App.CurrentApp.MainPage;
            if (DeviceInfo.Platform == DevicePlatform.iOS)
                await Task.Delay(250);
            
            var tab = tabPage.Children[3];
            if (tab is NavigationPage navigationPage)
            {
                if (navigationPage.RootPage is AccountPage accountPage)
                {
                    if (accountPage.BindingContext is BaseViewModel viewModel)
                    {
                        await Task.Delay(50);
                        
                        tabPage.CurrentIndex = 3;
                        tabPage.CurrentPage = tab;
                        
                        var page = (viewModel.Navigation as Prism.Common.IPageAware).Page;
                        if (page != null)
                        {
                            await page.Navigation.PopToRootAsync();
                            if (ProfileService?.IsAuthorized == true)
                            {
                                await Task.Delay(50);
                                await viewModel.Navigation.NavigateAsync("ShopsPage");
                            }
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Selects tab index 4 without checking its page type or whether the user is authorized.
        /// </summary>
        private async Task OpenCommentsPageAsync()
        {
            var tabPage = (MainTabbedPage)App.CurrentApp.MainPage;
            if (DeviceInfo.Platform == DevicePlatform.iOS)
                await Task.Delay(250);
            
            var tab = tabPage.Children[4];
            
            await Task.Delay(50);
                        
            tabPage.CurrentIndex = 4;
            tabPage.CurrentPage = tab;
        }
    }
}

/*
 * Sets up the Prism application: it resolves services from the container, applies the saved
 * language, picks the first page and starts background refreshes of banners and device info. It
 * also wires push-notification and auth-token events, and each of these refreshes device info.
 * Incoming app links are routed by their last path segment to product, category, sale or novelty
 * pages. While the custom splash page is still the main page, the target is handed to the splash
 * view model to navigate to later. Otherwise the app waits briefly and navigates from the current
 * page's view model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Web;
using System.Threading;
using System.Threading.Tasks;

using Prism;
using Prism.Plugin.Popups;
using Prism.Ioc;
using Prism.Common;
using Prism.DryIoc;
using Prism.Navigation;

using Xamarin.Forms;
using Xamarin.Essentials;

using Newtonsoft.Json;
using Microsoft.Extensions.DependencyInjection;

using TelnoZa.Localization;
using TelnoZa.Models;
using TelnoZa.Contracts;
using TelnoZa.Resources;
using TelnoZa.Services;
using TelnoZa.ViewModels;
using TelnoZa.Views.Pages;
using TelnoZa.Extentions;

using Plugin.FirebasePushNotification;
using ZXing.Net.Mobile.Forms;
using Rg.Plugins.Popup.Pages;
using FFImageLoading;
using FFImageLoading.Svg.Forms;

namespace TelnoZa
{
    public partial class App : PrismApplication
    {
        /// <summary>
        /// API clients that OnInitialized gives Prism's navigation service, before any navigation
        /// starts.
        /// </summary>
        private IBaseAPI baseAPI;
        private IBaseAPI authAPIClient;

        /// <summary>
        /// Application.Current cast to App; null when the current application is not this class.
        /// </summary>
        public static App CurrentApp => Current as App;
        public LogService LogService { get; private set; }

        /// <summary>
        /// The platform initializer is handed to Prism so platform-specific registrations reach the
        /// container.
        /// </summary>
        public App(IPlatformInitializer initializer) : base(initializer)
        {

        }

        protected override async void OnInitialized()
        {
            // Resolved before the try block so the catch below can still log when a later step
            // fails.
            var logService = Container.Resolve<ILogService>();
            InitializeComponent();
            IProfileService profileService;
            try
            {
                logService.Initialize();
                logService.Trace(nameof(App), nameof(OnInitialized));

                profileService = Container.Resolve<IProfileService>();
                var authService = Container.Resolve<IAuthService>();
                baseAPI.SetNavigationService(NavigationService);
                authAPIClient.SetNavigationService(NavigationService);

                // The stored language is applied before profile initialization and before the
                // first navigation, so pages are created under that culture.
                Extending.TrySetCulture(Preferences.Get("appLang", ""));
                await profileService.InitAsync();

                // Subscribed only after the profile is initialized; from then on every auth token
                // change refreshes device info.
                authService.TokenChanged += OnAuthTokenChanged;
                var commonService = Container.Resolve<ICommonService>();
                // With no splash image path the app opens the tabbed page on its carousel tab
                // directly; otherwise the splash page comes first and can be given a different
                // target by the link handlers below.
                if (string.IsNullOrWhiteSpace(commonService.GetSplashImagePath()))
                {
                    await NavigationService.NavigateAsync("MainTabbedPage?selectedTab=MainCarouselPage");
                }
                else
                {
                    await NavigationService.NavigateAsync(nameof(CustomSplashPage));
                }

                
                // Started without awaiting, so navigation does not wait on the network. Banners
                // are refreshed before device info, and an exception inside this task is not
                // caught by the surrounding catch.
                Task.Run(async () =>
                {
                    await commonService.UpdateBannersAsync();
                    await commonService.UpdateDeviceInfoAsync();
                });

                AddGeneratedResources();
            }
            catch (Exception e)
            {
                logService.Error(this, exception: e);
            }
        }

        /// <summary>
        /// Computes layout values at runtime and stores them as application resources. The top
        /// padding is the status bar height; the bottom inset is used only on iOS and is 0
        /// elsewhere. The QR code is 80% of the screen width in device-independent units and half
        /// as tall. For example, a 1080 px wide display at density 3 gives 1080 * 0.8 / 3 = 288
        /// wide and 144 high.
        /// </summary>
        private void AddGeneratedResources()
        {
            var native = Container.Resolve<INative>();
            var topPadding = native.GetStatusBarHeight();
            var bottomBarHeight = Xamarin.Forms.Device.RuntimePlatform == Xamarin.Forms.Device.iOS ? native.GetBottomInsetSize() : 0;
            Resources[nameof(DynamicResources.PopupPagePadding)] = new Thickness() { Top = topPadding, Bottom = bottomBarHeight, Left = 0, Right = 0 };
            Resources[nameof(DynamicResources.PopupBottomPadding)] = new Thickness() { Top = 0, Bottom = bottomBarHeight, Left = 0, Right = 0 };
            var displayInfo = DeviceDisplay.MainDisplayInfo;
            var qrCodeWidth = displayInfo.Width * 0.8 / displayInfo.Density;
            var qrCodeHeight = qrCodeWidth / 2;
            Resources[nameof(DynamicResources.QrCodeHeight)] = qrCodeHeight;
            Resources[nameof(DynamicResources.QrCodeWidth)] = qrCodeWidth;
        }

        /// <summary>
        /// Subscribes to the "total" topic. Each handler is removed before it is added, so calling
        /// this more than once still leaves exactly one subscription per event.
        /// </summary>
        private void InitializePushNotification()
        {
            CrossFirebasePushNotification.Current.Subscribe("total");
            CrossFirebasePushNotification.Current.OnTokenRefresh -= OnNotificationTokenRefreshed;
            CrossFirebasePushNotification.Current.OnTokenRefresh += OnNotificationTokenRefreshed;
            CrossFirebasePushNotification.Current.OnNotificationReceived -= OnNotificationReceived;
            CrossFirebasePushNotification.Current.OnNotificationReceived += OnNotificationReceived;
            CrossFirebasePushNotification.Current.OnNotificationOpened -= OnNotificationOpened;
            CrossFirebasePushNotification.Current.OnNotificationOpened += OnNotificationOpened;
        }

        protected override void OnStart()
        {
            InitializePushNotification();
            // Not awaited, so OnStart returns at once and the icon update runs 2.5 seconds later.
            UpdateIconAsync();
        }

        /// <summary>
        /// Waits 2500 ms, then on the main thread reads the configuration and applies its AppIcon
        /// through the native service.
        /// </summary>
        private async Task UpdateIconAsync()
        {
            await Task.Delay(2500);
            await MainThread.InvokeOnMainThreadAsync(async () =>
            {
                var config = await Container.Resolve<IConfigService>().GetConfigurationAsync();
                await Container.Resolve<INative>().SetAppIconAsync(config.AppIcon);
            });
        }

        protected override void OnSleep()
        {

        }

        /// <summary>
        /// Runs on a thread-pool task. Device info is refreshed first, then the icon;
        /// UpdateIconAsync moves its own UI work onto the main thread.
        /// </summary>
        protected override void OnResume()
        {
            var commonService = Container.Resolve<ICommonService>();
            Task.Run(async () =>
            {
                await commonService.UpdateDeviceInfoAsync();
                await UpdateIconAsync();
            });
        }

        private async Task ShowReceivedNotificationAsync(IDictionary<string, object> data)
        {
            try
            {
                // iOS payloads nest the text under aps.alert, so the iOS keys are
                // "aps.alert.title" and "aps.alert.body"; other platforms use "title" and "body".
                var titleKey = DeviceInfo.Platform == DevicePlatform.iOS ? "aps.alert.title" : "title";
                var bodyKey = DeviceInfo.Platform == DevicePlatform.iOS ? "aps.alert.body" : "body";
                var page = PageUtilities.GetCurrentPage(MainPage);
                // The alert is shown only when both keys exist and the visible page is bound to a
                // BaseViewModel. Otherwise the notification is silently ignored.
                if (data.ContainsKey(titleKey) && data.ContainsKey(bodyKey) && page?.BindingContext is BaseViewModel vm)
                {
                    // On the main thread the alert is awaited directly; from another thread it is
                    // queued on the main thread without waiting.
                    if (MainThread.IsMainThread)
                        await vm.ShowAlert(data[titleKey].ToString(), data[bodyKey].ToString());
                    else
                        MainThread.BeginInvokeOnMainThread(async () => await vm.ShowAlert(data[titleKey].ToString(), data[bodyKey].ToString()));
                }
            }
            catch (Exception exception)
            {
                // A failed alert is logged as a warning and never reaches the notification plugin.
                var logService = Container.Resolve<ILogService>();
                logService?.Warn(this, "Show notification alert issue", exception);
            }
        }

        //MARK: - Notification
        void OnNotificationOpened(object source, FirebasePushNotificationResponseEventArgs e)
        {
            // The raw payload is logged as JSON before any checks, so empty payloads are recorded
            // too.
            LogService.Trace(this, JsonConvert.SerializeObject(e.Data));
            try
            {
                // A null or empty payload has nothing to open, so it is ignored.
                if (e.Data == null || e.Data.Count == 0)
                {
                    return;
                }
                if (MainThread.IsMainThread)
                {
                    // Already on the main thread, so the processing call is started without
                    // awaiting it.
                    CurrentApp?.ProcessOpenNotificationAsync(e.Data);
                }
                else
                {
                    MainThread.BeginInvokeOnMainThread(async () => 
                    {
                        await CurrentApp?.ProcessOpenNotificationAsync(e.Data);
                    });
                }
            }
            catch (Exception exception)
            {
                LogService?.Warn(CurrentApp, "Open notification issue", exception);
            }
        }

        void OnNotificationReceived(object source, FirebasePushNotificationDataEventArgs e)
        {
            // Not awaited; ShowReceivedNotificationAsync catches and logs its own failures.
            ShowReceivedNotificationAsync(e.Data);
        }

        /// <summary>
        /// A new push token must reach the server, so device info is resent.
        /// </summary>
        async void OnNotificationTokenRefreshed(object source, FirebasePushNotificationTokenEventArgs e)
        {
            Container.Resolve<ILogService>().Trace(this, "NewNotificationToken received");
            await Container.Resolve<ICommonService>().UpdateDeviceInfoAsync();
        }

        /// <summary>
        /// Device info is resent on every auth token change, so the server can pair the device with
        /// the current session.
        /// </summary>
        async void OnAuthTokenChanged(object sender, TokenChangedEventArgs e)
        {
            Container.Resolve<ILogService>().Trace(this, "Changed auth token.");
            await Container.Resolve<ICommonService>().UpdateDeviceInfoAsync();
        }

        protected override void OnAppLinkRequestReceived(Uri uri)
        {
            // Only links whose host ends with "store.example" are handled; any other link is
            // ignored.
            if (!uri.Host.EndsWith("store.example"))
            {
                return;
            }
            // Not awaited; ProcessLinkAsync handles its own errors.
            ProcessLinkAsync(uri.ToString());
        }

        /// <summary>
        /// Dispatches on the segment after the last '/'. A segment starting with lowercase 'p'
        /// opens a product and one starting with 'c' opens a category. Otherwise the whole segment
        /// is compared case-insensitively with "sale" and "novelty". For example, ".../p123" opens
        /// a product and ".../Sale" opens the sale list. A URL with no '/' or ending in '/' does
        /// nothing.
        /// </summary>
        private async Task ProcessLinkAsync(string url)
        {
            try
            {
                var lastSlashIndex = url.LastIndexOf("/");
                if (lastSlashIndex < 0 || lastSlashIndex == url.Length - 1)
                {
                    return;
                }
                var afterSlash = url[lastSlashIndex + 1];
                if (afterSlash == 'p')
                {
                    await OpenProductAsync(url);
                }
                else if (afterSlash == 'c')
                {
                    await OpenCategoryAsync(url);
                }
                else if (url.Substring(lastSlashIndex + 1)?.ToLower() == "sale")
                {
                    await OpenSaleAsync();
                }
                else if (url.Substring(lastSlashIndex + 1)?.ToLower() == "novelty")
                {
                    await OpenNoveltiesAsync();
                }
            }
            catch (Exception exception)
            {
                // Lookup or navigation failures are logged at debug level, and the root page's
                // view model shows the generic error.
                var logService = Container.Resolve<ILogService>();
                logService?.Debug(this, "Exception", exception);
                var page = MainPage;
                if (page?.BindingContext is BaseViewModel vm)
                {
                    await vm.ShowDefaultErrorAsync();
                }
            }
        }

        /// <summary>
        /// Opens the sale list. While the splash page is showing, the splash view model is told to
        /// go to the tabbed page with SalePage selected in the carousel. After start-up, SalePage
        /// is pushed with a search flag and the sale title key.
        /// </summary>
        private async Task OpenSaleAsync()
        {
            var pageName = nameof(SalePage);
            if (MainPage is CustomSplashPage page && page.BindingContext is CustomSplashPageViewModel vm)
            {
                vm.SetNavigateUri($"{nameof(MainTabbedPage)}?selectedTab={nameof(MainCarouselPage)}", new NavigationParameters() { { "_selected_carousel_page_", nameof(SalePage) } });
            }
            else
            {
                var parameters = new NavigationParameters();
                parameters.Add("is_search", true);
                parameters.Add("_title_key_", LocalizationResource.MainPage_Sale);
                // A short pause, 250 ms on iOS and 50 ms elsewhere, before the current page and
                // its navigation service are looked up.
                await Task.Delay(DeviceInfo.Platform == DevicePlatform.iOS ? 250 : 50);
                // Navigation goes through the visible page's view model so the new page is pushed
                // onto that page's stack. If that page is not bound to a BaseViewModel, nothing
                // happens.
                var vm2 = PageUtilities.GetCurrentPage(Application.Current.MainPage)?.BindingContext as BaseViewModel;
                if (vm2 != null)
                {
                    await vm2.Navigation.NavigateAsync(pageName, parameters);
                }
            }
        }

        /// <summary>
        /// Same flow as OpenSaleAsync, but targets NoveltiesPage with the novelty title key.
        /// </summary>
        private async Task OpenNoveltiesAsync()
        {
            var pageName = nameof(NoveltiesPage);
            if (MainPage is CustomSplashPage page && page.BindingContext is CustomSplashPageViewModel vm)
            {
                vm.SetNavigateUri($"{nameof(MainTabbedPage)}?selectedTab={nameof(MainCarouselPage)}", new NavigationParameters() { { "_selected_carousel_page_", nameof(NoveltiesPage) } });
            }
            else
            {
                var parameters = new NavigationParameters();
                parameters.Add("is_search", true);
                parameters.Add("_title_key_", LocalizationResource.MainPage_Novelty);
                await Task.Delay(DeviceInfo.Platform == DevicePlatform.iOS ? 250 : 50);
                var vm2 = PageUtilities.GetCurrentPage(Application.Current.MainPage)?.BindingContext as BaseViewModel;
                if (vm2 != null)
                {
                    await vm2.Navigation.NavigateAsync(pageName, parameters);
                }
            }
        }

        private async Task OpenCategoryAsync(string url)
        {
            // The category is resolved from the full link URL before any page is chosen.
            var category = await Container.Resolve<ICategoriesService>().GetCategoryByUrlAsync(url);
            var pageName = string.Empty;
            INavigationParameters parameters;
            // A leaf category, with null or empty Children, opens its product list. A category
            // with children opens the sub-search page with those children instead.
            if (category.Children is null || !category.Children.Any())
            {
                pageName = nameof(CategoryProductsPage);
                var p = new NavigationParameters();
                p.Add("category", category);
                p.Add("is_search", true);
                parameters = p;
            }
            else
            {
                pageName = "SubSearchPage";
                var p = new NavigationParameters();
                p.Add("catalogs", category.Children);
                parameters = p;
            }
            
            if (MainPage is CustomSplashPage  page && page.BindingContext is CustomSplashPageViewModel vm)
            {
                // The chosen page is appended to the tabbed-page URI, so the splash page later
                // navigates to the carousel tab and then pushes that page with the same
                // parameters.
                vm.SetNavigateUri($"{nameof(MainTabbedPage)}?selectedTab={nameof(MainCarouselPage)}/{pageName}", parameters);
            }
            else
            {
                await Task.Delay(DeviceInfo.Platform == DevicePlatform.iOS ? 250 : 50);
                var vm2 = PageUtilities.GetCurrentPage(Application.Current.MainPage)?.BindingContext as BaseViewModel;
                if (vm2 != null)
                {
                    await vm2.Navigation.NavigateAsync(pageName, parameters);
                }
                
            }
        }

        private async Task OpenProductAsync(string url)
        {
            // The product is fetched from the link URL and then passed to ProductPage as the
            // "product" parameter.
            var product = await Container.Resolve<IProductsService>().GetProductByUrlAsync(url);
            var parameters = new NavigationParameters();
            parameters.Add("product", product);
            if (MainPage is CustomSplashPage page && page.BindingContext is CustomSplashPageViewModel vm)
            {
                // While the splash page is showing, ProductPage is queued behind the tabbed page's
                // carousel tab instead of being opened now.
                vm.SetNavigateUri($"{nameof(MainTabbedPage)}?selectedTab={nameof(MainCarouselPage)}/ProductPage", parameters);
            }
            else
            {
                await Task.Delay(DeviceInfo.Platform == DevicePlatform.iOS ? 250 : 50);
                var vm2 = PageUtilities.GetCurrentPage(Application.Current.MainPage)?.BindingContext as BaseViewModel;
                if (vm2 != null)
                {
                    await vm2.Navigation.NavigateAsync("ProductPage", parameters);
                }
            }
        }

        /// <summary>
        /// Builds a new service collection and provider on each call and returns a named client.
        /// That client sends an Accept header of application/ld+json and times out after 15
        /// seconds.
        /// </summary>
        private HttpClient GetHTTPClient()
        {
            var services = new ServiceCollection();
            services.AddHttpClient("http_client", _client =>
            {
                _client.DefaultRequestHeaders.Accept.Add
                (new MediaTypeWithQualityHeaderValue("application/ld+json"));
                _client.Timeout = TimeSpan.FromMilliseconds(15000);
            });

            var serviceProvider = services.BuildServiceProvider();

            return serviceProvider.GetService<IHttpClientFactory>().CreateClient("http_client");
        }
    }
}

/*
 * Sets up dependency injection and navigation for this Prism application. RegisterTypes builds the
 * logger and two HTTP API clients by hand. The first client has no auth service and is handed to
 * AuthService; the second is built with that AuthService. It registers these three objects as
 * fixed instances, then registers the domain services as singletons, and finally pairs every page
 * and popup with its view model for navigation. Static helpers build DataTemplates for product and
 * wishlist item views; their commands bind through FindAncestor to the BindingContext of the
 * enclosing page.
 */
using FFImageLoading.Forms;
using FFImageLoading.Svg.Forms;
using Prism.Plugin.Popups;
using FFImageLoading.Forms.Platform;

using Microsoft.Extensions.DependencyInjection;
using Plugin.FirebasePushNotification;
using Prism;
using Prism.DryIoc;
using Prism.Ioc;
using Prism.Mvvm;
using System;
using TelnoZa.Contracts;
using TelnoZa.Services;
using TelnoZa.ViewModels;
using TelnoZa.Views.Pages;
using TelnoZa.Views.PopUps;
using Xamarin.Essentials;
using System.Threading.Tasks;
using Xamarin.Forms;
using TelnoZa.Models;
using TelnoZa.Views;
using Xamarin.CommunityToolkit.Helpers;
using Xamarin.Forms.Xaml;

namespace TelnoZa
{
    public partial class App : PrismApplication
    {
        /* 
         * The Xamarin Forms XAML Previewer in Visual Studio uses System.Activator.CreateInstance.
         * This imposes a limitation in which the App class must have a default constructor. 
         * App(IPlatformInitializer initializer = null) cannot be handled by the Activator.
         */
        public App() : this(null) { }

        /// <summary>
        /// Prism calls this override during application startup to fill the container before any
        /// page is created. The order of steps below matters because each object is built from the
        /// ones created before it.
        /// </summary>
        protected override void RegisterTypes(IContainerRegistry container)
        {
            // The logger is kept on the App as well as registered, so the same logger serves code
            // that doesn't resolve it from the container.
            LogService = new LogService();
            // This client gets no auth service, because the auth service needs a client of its own
            // before it can exist. Building this one first breaks that circular need.
            authAPIClient = new BaseAPI(GetHTTPClient(), LogService);
            var authService = new AuthService(LogService, authAPIClient);
            // The main client takes authService, so it can only be built after the line above.
            // Both clients share the same logger.
            baseAPI = new BaseAPI(GetHTTPClient(), LogService, authService);

            // RegisterInstance makes the container hand out these exact objects instead of
            // constructing new ones. Anything that resolves ILogService, IAuthService or IBaseAPI
            // therefore gets the objects created above.
            container.RegisterInstance<ILogService>(LogService);
            container.RegisterInstance<IAuthService>(authService);
            container.RegisterInstance<IBaseAPI>(baseAPI);

            // This runs after the instance registrations, so the services registered there can be
            // built from the logger, auth service and API client if their constructors ask for
            // them.
            RegisterServices(container);

            // NavigationPage is registered without a view model, so navigation paths can wrap
            // other pages in it by name.
            container.RegisterForNavigation<NavigationPage>();
            // Prism keys each registration by the view's class name, so navigation targets these
            // pages and popups by their view type name, not by the view model name.
            container.RegisterForNavigation<MainTabbedPage, MainTabbedPageViewModel>();
            container.RegisterForNavigation<MainCarouselPage, MainCarouselPageViewModel>();
            container.RegisterForNavigation<BookmarksPage, BookmarksPageViewModel>();
            container.RegisterForNavigation<CartPage, CartPageViewModel>();
            container.RegisterForNavigation<SignInPage, SignInPageViewModel>();
            container.RegisterForNavigation<ShopsPage, ShopsPageViewModel>();
            container.RegisterForNavigation<SelectCategoryPage, SelectCategoryPageViewModel>();
            container.RegisterForNavigation<AccountPage, AccountPageViewModel>();
            container.RegisterForNavigation<NotificationsPage, NotificationsPageViewModel>();
            container.RegisterForNavigation<ProductPage, ProductPageViewModel>();
            container.RegisterForNavigation<SearchPage, SearchPageViewModel>();
            container.RegisterForNavigation<CategoryProductsPage, CategoryProductsPageViewModel>();
            container.RegisterForNavigation<ProcessedOrderPage, ProcessedOrderPageViewModel>();
            container.RegisterForNavigation<CheckOutPage, CheckOutPageViewModel>();
            container.RegisterForNavigation<CashbackPage, CashbackPageViewModel>();
            container.RegisterForNavigation<MyOrdersPage, MyOrdersPageViewModel>();
            container.RegisterForNavigation<OrderPage, OrderPageViewModel>();
            container.RegisterForNavigation<SettingsPage, SettingsPageViewModel>();
            // A popup is registered the same way as a page; the popup navigation service
            // registered in RegisterServices is what allows these entries to be shown as popups.
            container.RegisterForNavigation<LanguagePopup, LanguagePageViewModel>();
            container.RegisterForNavigation<UserInfoPage, UserInfoPageViewModel>();
            // OrderPopup is paired with the shared BaseViewModel type rather than a view model of
            // its own.
            container.RegisterForNavigation<OrderPopup, BaseViewModel>();
            container.RegisterForNavigation<MainPopup, MainPopupViewModel>();
            container.RegisterForNavigation<VerificationPopup, VerificationPageViewModel>();
            container.RegisterForNavigation<ConnectionErrorPopUp, ConnectionErrorPageViewModel>();
            container.RegisterForNavigation<RecommendationPage, RecommendationPageViewModel>();
            container.RegisterForNavigation<ImagePopUp, ImagePageViewModel>();
            container.RegisterForNavigation<AvailabilityPage, AvailabilityPageViewModel>();
            container.RegisterForNavigation<CashbackAuthorizationAlertPopup, CashbackAuthorizationAlertPopupViewModel>();
            container.RegisterForNavigation<CategoryFiltersPage, CategoryFiltersPageViewModel>();
            container.RegisterForNavigation<ClientCardPage, ClientCardPageViewModel>();
            container.RegisterForNavigation<CommentsPage, CommentsPageViewModel>();
            container.RegisterForNavigation<CommentPopup, CommentPopupViewModel>();
            container.RegisterForNavigation<ContractPage, ContractPageViewModel>();
            container.RegisterForNavigation<CustomLabeledProductsPage, CustomLabeledProductsPageViewModel>();
            container.RegisterForNavigation<CustomSplashPage, CustomSplashPageViewModel>();
            container.RegisterForNavigation<DeliveryInfoPage, DeliveryInfoPageViewModel>();
            container.RegisterForNavigation<FilterPage, FilterPageViewModel>();
            container.RegisterForNavigation<LabeledFiltersPage, LabeledFiltersPageViewModel>();
            container.RegisterForNavigation<LiqPayPage, LiqPayPageViewModel>();
            container.RegisterForNavigation<NoveltiesPage, NoveltiesPageViewModel>();
            container.RegisterForNavigation<PasswordPage, PasswordPageViewModel>();
            container.RegisterForNavigation<SalePage, SalePageViewModel>();
            container.RegisterForNavigation<SearchResultProductsPage, SearchResultProductsPageViewModel>();
            container.RegisterForNavigation<SelectedListPage, SelectedListPageViewModel>();
            container.RegisterForNavigation<SignUpPage, SignUpPageViewModel>();
            container.RegisterForNavigation<SizeTablesPage, SizeTablesPageViewModel>();
            container.RegisterForNavigation<SubSearchPage, SubSearchPageViewModel>();
            container.RegisterForNavigation<SupportPage, SupportPageViewModel>();
            container.RegisterForNavigation<VideoPage, VideoPageViewModel>();
            container.RegisterForNavigation<WebViewPage, WebViewPageViewModel>();
            // BuyOneClickPopUp and CallBackPopUp both use BuyOneClickPageViewModel, so any change
            // to that view model affects both popups.
            container.RegisterForNavigation<BuyOneClickPopUp, BuyOneClickPageViewModel>();
            container.RegisterForNavigation<CallBackPopUp, BuyOneClickPageViewModel>();
            container.RegisterForNavigation<ColorVariantsPopup, ColorVariantsPageViewModel>();
            container.RegisterForNavigation<PaymentMethodsPopUp, PaymentMethodsPageViewModel>();
            container.RegisterForNavigation<ProductColorsPopup, ProductColorsPageViewModel>();
            container.RegisterForNavigation<ProductSizesPopup, ProductSizesPageViewModel>();
            container.RegisterForNavigation<RegisterNewUserPopup, RegisterNewUserPageViewModel>();
            container.RegisterForNavigation<SetQuantityPopUp, SetQuantityPageViewModel>();
            container.RegisterForNavigation<SizeVariantsPopup, SizeVariantsPageViewModel>();
            container.RegisterForNavigation<SortingPopup, SortingPageViewModel>();
        }

        /// <summary>
        /// RegisterSingleton makes each interface resolve to one shared implementation for the life
        /// of the container, so state held in these services is seen by every view model that uses
        /// them.
        /// </summary>
        private void RegisterServices(IContainerRegistry container)
        {
            container.RegisterSingleton<IProfileService, ProfileService>();
            container.RegisterSingleton<IConfigService, ConfigService>();
            container.RegisterSingleton<ICommonService, CommonService>();
            container.RegisterSingleton<IShopsService, ShopsService>();
            container.RegisterSingleton<IProductsService, ProductsService>();
            container.RegisterSingleton<IOrderService, OrderService>();
            container.RegisterSingleton<IWishlistService, WishlistService>();
            container.RegisterSingleton<IFiltersService, FiltersService>();
            container.RegisterSingleton<ICategoriesService, CategoriesService>();
            container.RegisterSingleton<ICommentsService, CommentsService>();
            container.RegisterSingleton<ICashbackService, CashbackService>();
            container.RegisterSingleton<IViewHelper, ViewHelper>();
            // This replaces the standard navigation service with the popup-aware one from
            // Prism.Plugin.Popups. Without it, navigating to the popup views registered above
            // would not show them as popups.
            container.RegisterPopupNavigationService();
        }

        /// <summary>
        /// Builds the item template for recommended products. The factory lambda runs once for each
        /// item shown, so each item gets its own view and bindings.
        /// </summary>
        private static DataTemplate CreateRecommendationProductTemplate()
        {
            return new DataTemplate(() =>
            {
                // The width is chosen per device idiom, for example 300 on a tablet and 150 on a
                // phone or any other idiom.
                var view = new DiscountedProductView
                {
                    WidthRequest = Xamarin.Forms.Device.Idiom == TargetIdiom.Tablet ? 300 : 150
                };
                // The recommendation flag is set as a fixed value rather than bound, so every view
                // from this template carries it.
                view.SetValue(Views.Controls.BaseProductView.IsRecommendationProperty, true);
                // The binding source is the ancestor ProductPage itself, so the path must pass
                // through its BindingContext to reach the page's view model. A plain binding would
                // look in the item's own BindingContext (the product) instead.
                view.SetBinding(Views.Controls.BaseProductView.WishlistCommandProperty,
                    new Binding("BindingContext.WishlistCommand", source: FindAncestor(typeof(ProductPage))));
                view.SetBinding(Views.Controls.BaseProductView.CommandProperty,
                    new Binding("BindingContext.GoToRecommendationCommand", source: FindAncestor(typeof(ProductPage))));
                return view;
            });
        }

        /// <summary>
        /// Builds the template for ordinary wishlist entries. Its command wiring is identical to
        /// the sale variant below, because both call BindWishlistItemCommands.
        /// </summary>
        private static DataTemplate CreateWishlistItemTemplate()
        {
            return new DataTemplate(() =>
            {
                var view = new Views.WishlistItemView();
                BindWishlistItemCommands(view);
                return view;
            });
        }

        /// <summary>
        /// Builds the same template as above but with SaleWishlistItemView, so sale items keep the
        /// same four commands.
        /// </summary>
        private static DataTemplate CreateSaleWishlistItemTemplate()
        {
            return new DataTemplate(() =>
            {
                var view = new SaleWishlistItemView();
                BindWishlistItemCommands(view);
                return view;
            });
        }

        /// <summary>
        /// The parameter is typed as BindableObject, so one method can wire up both wishlist view
        /// types. The source of every binding is the nearest ancestor BookmarksPage.
        /// </summary>
        private static void BindWishlistItemCommands(BindableObject view)
        {
            view.SetBinding(Views.Controls.WishlistItemView.ProductCommandProperty,
                new Binding("BindingContext.GoToProductCommand", source: FindAncestor(typeof(Views.Pages.BookmarksPage))));
            view.SetBinding(Views.Controls.WishlistItemView.ColorCommandProperty,
                new Binding("ColorCommand", source: FindAncestor(typeof(Views.Pages.BookmarksPage))));
            view.SetBinding(Views.Controls.WishlistItemView.BuyCommandProperty,
                new Binding("BindingContext.BuyCommand", source: FindAncestor(typeof(Views.Pages.BookmarksPage))));
            view.SetBinding(Views.Controls.WishlistItemView.DeleteCommandProperty,
                new Binding("BindingContext.DeleteCommand", source: FindAncestor(typeof(Views.Pages.BookmarksPage))));
        }

        /// <summary>
        /// FindAncestor walks up the visual tree to the first element of the given type. The
        /// binding has no source until the view is placed inside such a page.
        /// </summary>
        private static RelativeBindingSource FindAncestor(Type ancestorType)
        {
            return new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, ancestorType);
        }
    }
}

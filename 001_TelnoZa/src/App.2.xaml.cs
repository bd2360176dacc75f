using FFImageLoading.Forms;
using FFImageLoading.Svg.Forms;
using Prism.Plugin.Popups;
using TelnoZa.Constants;
using TelnoZa.Settings;
using FFImageLoading.Forms.Platform;

using Microsoft.Extensions.DependencyInjection;
using Plugin.FirebasePushNotification;
using Prism;
using Prism.DryIoc;
using Prism.Ioc;
using Prism.Mvvm;
using System;
using TelnoZa.Services;
using TelnoZa.Services.Common;
using TelnoZa.Services.Navigation;
using TelnoZa.Views.Pages;
using TelnoZa.Themes;
using Xamarin.Essentials;
using TelnoZa.Views.Modals;
using System.Threading.Tasks;
using TelnoZa.Resources.Languages;
using TelnoZa.Services.Settings;
using Xamarin.Forms;
using TelnoZa.Services.Api;
using TelnoZa.Services.Client;
using TelnoZa.Services.ErrorHandling;
using TelnoZa.Models;
using TelnoZa.IoC;
using TelnoZa.Services.Api.Authentications;
using TelnoZa.Services.Api.Biddings;
using TelnoZa.Services.Api.Carts;
using TelnoZa.Services.Api.Checkouts;
using TelnoZa.Services.Api.Credits;
using TelnoZa.Services.Api.General;
using TelnoZa.Services.Api.Identity;
using TelnoZa.Services.Api.Products;
using TelnoZa.Services.Api.Users;
using TelnoZa.Services.Connectivity;
using TelnoZa.Services.FCM;
using TelnoZa.Services.Translation;
using TelnoZa.Services.UserDialogs;
using TelnoZa.Views;
using Xamarin.CommunityToolkit.Helpers;
using Xamarin.Forms.Xaml;
using TelnoZa.Views.Pages.Bookmarks;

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

        public App(IPlatformInitializer initializer) : base(initializer) { }

        protected override async void OnInitialized()
        {
            InitializeComponent();

            await Task.Delay(TimeSpan.FromSeconds(1.5));
            await NavigationService.NavigateAsync(NavigationConstants.NavigationHome);
        }

        protected override void RegisterTypes(IContainerRegistry container)
        {
            container.RegisterForNavigation<NavigationPage>(NavigationConstants.NavigationNavigationPage);
            container.RegisterForNavigation<MainMenuPage>(NavigationConstants.NavigationMainMenuPage);
            container.RegisterForNavigation<HomePage>(NavigationConstants.NavigationHome);
            container.RegisterForNavigation<WishlistPage>(NavigationConstants.NavigationWishlistPage);
            container.RegisterForNavigation<CartPage>(NavigationConstants.NavigationCartPage);
            container.RegisterForNavigation<LoginPage>(NavigationConstants.NavigationLoginPage);
            container.RegisterForNavigation<LiveSellPage>(NavigationConstants.NavigationLiveSellPage);
            container.RegisterForNavigation<LiveBuyPage>(NavigationConstants.NavigationLiveBuyPage);
            container.RegisterForNavigation<LiveBuyProductFullscreenPage>(NavigationConstants.NavigationProductImagesFullscreenPage);
            container.RegisterForNavigation<ImagesPage>(NavigationConstants.NavigationImagesPage);
            container.RegisterForNavigation<ConsignmentShopsPage>(NavigationConstants.NavigationConsignmentShopsPage);
            container.RegisterForNavigation<SelectCategoryModalView>(NavigationConstants.NavigationSelectCategoryModal);
            container.RegisterForNavigation<ProfilePage>(NavigationConstants.NavigationProfile);
            container.RegisterForNavigation<OneSignalIdModalPage>(NavigationConstants.NavigationOneSignalIdModal);
            container.RegisterForNavigation<TimelineEventsPage>(NavigationConstants.NavigationTimelineEventsPage);
            container.RegisterForNavigation<ProductPage>(NavigationConstants.NavigationProductPage);
            container.RegisterForNavigation<LivePage>(NavigationConstants.NavigationLivePage);
            container.RegisterForNavigation<SearchPage>(NavigationConstants.NavigationSearchPage);
            container.RegisterForNavigation<CategoryLogoModalPage>(NavigationConstants.NavigationSelectBrandModalPage);
            container.RegisterForNavigation<ListProductPage>(NavigationConstants.NavigationListProductPage);
            container.RegisterForNavigation<ConfrimedOrderPage>(NavigationConstants.NavigationConfirmedOrderPage);
            container.RegisterForNavigation<FinishOrderPage>(NavigationConstants.NavigationFinishOrderPage);
            container.RegisterForNavigation<RateExchangePage>(NavigationConstants.NavigationRateExchangePage);
            container.RegisterForNavigation<BalancePage>(NavigationConstants.NavigationBalancePage);
            container.RegisterForNavigation<MyOrdersPage>(NavigationConstants.NavigationMyOrdersPage);
            container.RegisterForNavigation<OrderViewPage>(NavigationConstants.NavigationOrderViewPage);
            container.RegisterForNavigation<SettingsPage>(NavigationConstants.NavigationSettingsPage);
            container.RegisterForNavigation<LanguagesPage>(NavigationConstants.NavigationLanguagesPage);
            container.RegisterForNavigation<LanguageHasBeenChangedPopup>(NavigationConstants.NavigationLanguageHasBeenChangedPopup);
            container.RegisterForNavigation<InvitationPage>(NavigationConstants.NavigationInvitationPage);
            container.RegisterForNavigation<FavoriteMarketPage>(NavigationConstants.NavigationFavoriteMarketPage);
            container.RegisterForNavigation<OrganizeHomeSectionPage>(NavigationConstants.NavigationOrganizeHomeSectionPage);
            container.RegisterForNavigation<EditProfilePage>(NavigationConstants.NavigationEditProfilePage);
            container.RegisterForNavigation<OrderItemPopup>(NavigationConstants.NavigationOrderItemPopup);
            container.RegisterForNavigation<ShowingAdCampaignPopup>(NavigationConstants.NavigationShowingAdCampaignPopup);
            container.RegisterForNavigation<SuccessfullyPublishedPopup>(NavigationConstants.NavigationNeedUpdateAppPopup);
            container.RegisterForNavigation<EnterCodePopup>(NavigationConstants.NavigationPopupCodePage);
            container.RegisterForNavigation<AcceptCodePopup>(NavigationConstants.NavigationAcceptCodePage);
            container.RegisterForNavigation<ReferviewFailedPopup>(NavigationConstants.NavigationRefusedCodePage);
            container.RegisterForNavigation<GetBalancePopup>(NavigationConstants.NavigationGetBalancePage);
            container.RegisterForNavigation<OrProductView>(NavigationConstants.NavigationOrProductView);
            container.RegisterForNavigation<NoConnectionPopup>(NavigationConstants.NavigationPopupNoConnection);
            container.RegisterForNavigation<WelleriaFeePage>(NavigationConstants.NavigationWelleriaFeePage);
            container.RegisterForNavigation<CurrencyExchangeHasBeenChangedPopup>(NavigationConstants.NavigationCurrencyExchangeHasBeenChangedPopup);
            container.RegisterForNavigation<RecommendationPopup>(NavigationConstants.NavigationRecommendationPopup);
            container.RegisterForNavigation<BookmarksPage>(NavigationConstants.NavigationBookmarksPage);

            RegisterServices(container);
        }

        protected override void RegisterRequiredTypes(IContainerRegistry container)
        {
            base.RegisterRequiredTypes(container);

            RegisterAPIServices(container);
        }

        private void RegisterServices(IContainerRegistry container)
        {
            container.Register<ISettingsService, SettingsService>();
            container.RegisterSingleton<IAppEventsService, AppEventsService>();
            container.Register<IConnectivityService, ConnectivityService>();
            container.Register<IFCMService, FCMService>();
            container.Register<IErrorHandlingService, ErrorHandlingService>();
            container.RegisterPopupNavigationService();
        }

        protected override void ConfigureViewModelLocator()
        {
            ViewModelLocationProvider.Register(typeof(NavigationPage).ToString(),
                o => Container.Resolve<NavigationViewModel>());
            ViewModelLocationProvider.Register(typeof(MainMenuPage).ToString(),
                o => Container.Resolve<MainMenuViewModel>());
            ViewModelLocationProvider.Register(typeof(HomePage).ToString(),
                o => Container.Resolve<HomeViewModel>());
            ViewModelLocationProvider.Register(typeof(WishlistPage).ToString(),
               o => Container.Resolve<WishlistViewModel>());
            ViewModelLocationProvider.Register(typeof(CartPage).ToString(),
               o => Container.Resolve<CartViewModel>());
            ViewModelLocationProvider.Register(typeof(LoginPage).ToString(),
              o => Container.Resolve<LoginViewModel>());
            ViewModelLocationProvider.Register(typeof(LiveSellPage).ToString(),
              o => Container.Resolve<LiveSellViewModel>());
            ViewModelLocationProvider.Register(typeof(LiveBuyPage).ToString(),
              o => Container.Resolve<LiveBuyViewModel>());
            ViewModelLocationProvider.Register(typeof(LiveBuyProductFullscreenPage).ToString(),
              o => Container.Resolve<LiveBuyProductFullscreenViewModel>());
            ViewModelLocationProvider.Register(typeof(ImagesPage).ToString(),
              o => Container.Resolve<ImagesPageModel>());
            ViewModelLocationProvider.Register(typeof(ConsignmentShopsPage).ToString(),
              o => Container.Resolve<ConsignmentShopsViewModel>());
            ViewModelLocationProvider.Register(typeof(SelectCategoryModalView).ToString(),
              o => Container.Resolve<SelectCategoryModalViewModel>());
            ViewModelLocationProvider.Register(typeof(ProfilePage).ToString(),
              o => Container.Resolve<ProfileViewModel>());
            ViewModelLocationProvider.Register(typeof(OneSignalIdModalPage).ToString(),
              o => Container.Resolve<OneSignalIdModalViewModel>());
            ViewModelLocationProvider.Register(typeof(TimelineEventsPage).ToString(),
              o => Container.Resolve<TimelineEventsViewModel>());
            ViewModelLocationProvider.Register(typeof(ProductPage).ToString(),
              o => Container.Resolve<ProductViewModel>());
            ViewModelLocationProvider.Register(typeof(LivePage).ToString(),
              o => Container.Resolve<LiveViewModel>());
            ViewModelLocationProvider.Register(typeof(SearchPage).ToString(),
              o => Container.Resolve<SearchViewModel>());
            ViewModelLocationProvider.Register(typeof(CategoryLogoModalPage).ToString(),
              o => Container.Resolve<SelectBrandModalViewModel>());
            ViewModelLocationProvider.Register(typeof(ListProductPage).ToString(),
              o => Container.Resolve<ListProductViewModel>());
            ViewModelLocationProvider.Register(typeof(ConfrimedOrderPage).ToString(),
              o => Container.Resolve<ConfrimedOrderViewModel>());
            ViewModelLocationProvider.Register(typeof(FinishOrderPage).ToString(),
              o => Container.Resolve<FinishOrderViewModel>());
            ViewModelLocationProvider.Register(typeof(RateExchangePage).ToString(),
              o => Container.Resolve<RateExchangeViewModel>());
            ViewModelLocationProvider.Register(typeof(BalancePage).ToString(),
              o => Container.Resolve<UserBalanceViewModel>());
            ViewModelLocationProvider.Register(typeof(MyOrdersPage).ToString(),
              o => Container.Resolve<MyOrdersViewModel>());
            ViewModelLocationProvider.Register(typeof(OrderViewPage).ToString(),
              o => Container.Resolve<OrderViewModel>());
            ViewModelLocationProvider.Register(typeof(SettingsPage).ToString(),
              o => Container.Resolve<SettingsViewModel>());
            ViewModelLocationProvider.Register(typeof(LanguagesPage).ToString(),
              o => Container.Resolve<LanguagesViewModel>());
            ViewModelLocationProvider.Register(typeof(LanguageHasBeenChangedPopup).ToString(),
              o => Container.Resolve<LanguageHasBeenChangedPopupViewModel>());
            ViewModelLocationProvider.Register(typeof(InvitationPage).ToString(),
              o => Container.Resolve<InvitationViewModel>());
            ViewModelLocationProvider.Register(typeof(FavoriteMarketPage).ToString(),
              o => Container.Resolve<FavoriteMarketViewModel>());
            ViewModelLocationProvider.Register(typeof(OrganizeHomeSectionPage).ToString(),
              o => Container.Resolve<OrganizeHomeSectionViewModel>());
            ViewModelLocationProvider.Register(typeof(EditProfilePage).ToString(),
              o => Container.Resolve<EditProfileViewModel>());
            ViewModelLocationProvider.Register(typeof(OrderItemPopup).ToString(),
              o => Container.Resolve<OrderItemPopupViewModel>());
            ViewModelLocationProvider.Register(typeof(ShowingAdCampaignPopup).ToString(),
              o => Container.Resolve<ShowingAdCampaignPopupViewModel>());
            ViewModelLocationProvider.Register(typeof(SuccessfullyPublishedPopup).ToString(),
              o => Container.Resolve<SuccessfullyPublishedPopupViewModel>());
            ViewModelLocationProvider.Register(typeof(EnterCodePopup).ToString(),
              o => Container.Resolve<EnterCodePopupViewModel>());
            ViewModelLocationProvider.Register(typeof(AcceptCodePopup).ToString(),
              o => Container.Resolve<AcceptCodePopupViewModel>());
            ViewModelLocationProvider.Register(typeof(ReferviewFailedPopup).ToString(),
              o => Container.Resolve<ReferviewFailedPopupModel>());
            ViewModelLocationProvider.Register(typeof(GetBalancePopup).ToString(),
              o => Container.Resolve<GetBalancePopupViewModel>());
            ViewModelLocationProvider.Register(typeof(OrProductView).ToString(),
             o => Container.Resolve<OrProductViewModel>());
            ViewModelLocationProvider.Register(typeof(NoConnectionPopup).ToString(),
              o => Container.Resolve<NoConnectionPopupViewModel>());
            ViewModelLocationProvider.Register(typeof(ErrorPage).ToString(),
              o => Container.Resolve<ErrorPageViewModel>());
            ViewModelLocationProvider.Register(typeof(WelleriaFeePage).ToString(),
              o => Container.Resolve<WelleriaFeePageViewModel>());
            ViewModelLocationProvider.Register(typeof(CurrencyExchangeHasBeenChangedPopup).ToString(),
             o => Container.Resolve<CurrencyExchangeHasBeenChangedPopupViewModel>());
            ViewModelLocationProvider.Register(typeof(RecommendationPopup).ToString(),
              o => Container.Resolve<RecommendationPopupViewModel>());
            ViewModelLocationProvider.Register(typeof(BookmarksPage).ToString(),
              o => Container.Resolve<BookmarksViewModel>());
        }

        private void RegisterAPIServices(IContainerRegistry container)
        {
            container.RegisterSingleton<IAuthenticationsApiService, AuthenticationsApiService>();
            container.RegisterSingleton<IIdentityApiService, IdentityApiService>();
            container.RegisterSingleton<IProductsApiService, ProductsApiService>();
            container.RegisterSingleton<IGeneralApiService, GeneralApiService>();
            container.RegisterSingleton<ITranslationService, TranslationService>();
            container.RegisterSingleton<ICartsApiService, CartsApiService>();
            container.RegisterSingleton<ICheckoutApiService, CheckoutApiService>();
            container.RegisterSingleton<IBiddingApiService, BiddingApiService>();
            container.RegisterSingleton<ICreditApiService, CreditApiService>();
            container.RegisterSingleton<IUsersApiService, UsersApiService>();
            container.RegisterSingleton<IUserDialogsService, UserDialogsService>();
        }

        private static DataTemplate CreateRecommendationProductTemplate()
        {
            return new DataTemplate(() =>
            {
                var view = new DiscountedProductView
                {
                    WidthRequest = Device.Idiom == TargetIdiom.Tablet ? 300 : 150
                };
                view.SetValue(Views.Controls.BaseProductView.IsRecommendationProperty, true);
                view.SetBinding(Views.Controls.BaseProductView.WishlistCommandProperty,
                    new Binding("BindingContext.WishlistCommand", source: FindAncestor(typeof(ProductPage))));
                view.SetBinding(Views.Controls.BaseProductView.CommandProperty,
                    new Binding("BindingContext.GoToRecommendationCommand", source: FindAncestor(typeof(ProductPage))));
                return view;
            });
        }

        private static DataTemplate CreateWishlistItemTemplate()
        {
            return new DataTemplate(() =>
            {
                var view = new Views.WishlistItemView();
                BindWishlistItemCommands(view);
                return view;
            });
        }

        private static DataTemplate CreateSaleWishlistItemTemplate()
        {
            return new DataTemplate(() =>
            {
                var view = new SaleWishlistItemView();
                BindWishlistItemCommands(view);
                return view;
            });
        }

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

        private static RelativeBindingSource FindAncestor(Type ancestorType)
        {
            return new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, ancestorType);
        }
    }
}

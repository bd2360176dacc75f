using System;
using System.Reflection;
using FFImageLoading;
using FFImageLoading.Forms;
using Prism.Ioc;
using Rg.Plugins.Popup.Enums;
using Rg.Plugins.Popup.Pages;
using TelnoZa.Converters;
using TelnoZa.Views;
using TelnoZa.Views.Controls;
using TelnoZa.Views.DataTemplateSelectors;
using TelnoZa.Views.Pages;
using Xamarin.CommunityToolkit.Converters;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace TelnoZa
{
    public partial class App : Prism.DryIoc.PrismApplication
    {
        [System.CodeDom.Compiler.GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private void InitializeComponent()
        {
            var resources = new ResourceDictionary();
            Resources = resources;

            resources.MergedDictionaries.Add(LoadMergedDictionary("Resources/Colors.xaml"));
            resources.MergedDictionaries.Add(LoadMergedDictionary("Resources/Styles/LabelsStyles.xaml"));
            resources.MergedDictionaries.Add(LoadMergedDictionary("Resources/Styles/ButtonsStyles.xaml"));
            resources.MergedDictionaries.Add(LoadMergedDictionary("Resources/Styles/ActivityIndicatorsStyles.xaml"));

            resources.Add("BaseViewDTS", new BaseViewDTS());
            resources.Add("AccountViewDTS", new AccountViewDTS());
            resources.Add("GreaterThanConverter", new GreaterThanConverter());
            resources.Add("IsNullOrEmptyConverter", new IsNullOrEmptyConverter());
            resources.Add("IsNotNullOrEmptyConverter", new IsNotNullOrEmptyConverter());
            resources.Add("NotEqualConverter", new NotEqualConverter());
            resources.Add("EqualConverter", new EqualConverter());
            resources.Add("invBool", new InvertBoolConverter());
            resources.Add("DateTimeToString", new DateTimeToString());
            resources.Add("codeConverter", new StatusCodeConverter());
            resources.Add("OrderStatusConverter", new OrderStatusConverter());
            resources.Add("EqualToMultiConverter", new EqualToMultiConverter());
            resources.Add("EqualToConverter", new EqualToConverter());
            resources.Add("AnyTrueConverter", new AnyTrueConverter());
            resources.Add("DecimalToStringConverter", new DecimalToStringConverter());
            resources.Add("AllTrueConverter", new AllTrueConverter());

            resources.Add("WhiteButton", new Style(typeof(Button))
            {
                Setters =
                {
                    new Setter { Property = VisualElement.HeightRequestProperty, Value = 44d },
                    new Setter { Property = VisualElement.BackgroundColorProperty, Value = resources["PrimaryColor"] },
                    new Setter { Property = Button.BorderColorProperty, Value = resources["PrimaryDarkColor"] },
                    new Setter { Property = Button.TextColorProperty, Value = resources["PrimaryDarkColor"] },
                    new Setter { Property = Button.CornerRadiusProperty, Value = 0 },
                    new Setter { Property = Button.BorderWidthProperty, Value = 2d },
                },
            });

            resources.Add("Divider", new Style(typeof(BoxView))
            {
                Setters =
                {
                    new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.FromHex("#ccd3d3d3") },
                    new Setter { Property = VisualElement.HeightRequestProperty, Value = 1d },
                },
            });

            resources.Add("ShadowImage", new Style(typeof(Image))
            {
                Setters =
                {
                    new Setter { Property = Image.SourceProperty, Value = ImageSource.FromFile("Shadow_Background") },
                    new Setter { Property = VisualElement.HeightRequestProperty, Value = 3d },
                    new Setter { Property = Image.AspectProperty, Value = Aspect.Fill },
                    new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.Start },
                },
            });

            resources.Add("ImageIcon", new Style(typeof(Image))
            {
                Setters =
                {
                    new Setter { Property = VisualElement.HeightRequestProperty, Value = 25d },
                    new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.Center },
                    new Setter { Property = Image.AspectProperty, Value = Aspect.AspectFit },
                },
            });

            resources.Add(new Style(typeof(ContentPage))
            {
                ApplyToDerivedTypes = true,
                Setters =
                {
                    new Setter { Property = NavigationPage.HasNavigationBarProperty, Value = false },
                    new Setter { Property = Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.UseSafeAreaProperty, Value = true },
                },
            });

            resources.Add("PopupPageStyle", new Style(typeof(PopupPage))
            {
                Setters =
                {
                    new Setter { Property = PopupPage.SystemPaddingSidesProperty, Value = PaddingSide.Bottom },
                    new Setter { Property = PopupPage.HasSystemPaddingProperty, Value = Device.RuntimePlatform != Device.iOS },
                },
            });

            resources.Add("WishlistBuyButton", new Style(typeof(WishlistBuyButton))
            {
                Setters =
                {
                    new Setter { Property = VisualElement.HeightRequestProperty, Value = 44d },
                    new Setter { Property = VisualElement.BackgroundColorProperty, Value = resources["PrimaryDarkColor"] },
                    new Setter { Property = Button.TextColorProperty, Value = resources["PrimaryColor"] },
                    new Setter { Property = Button.CornerRadiusProperty, Value = 0 },
                },
            });

            resources.Add("CartItemStyle", new Style(typeof(Views.Controls.CartItemView))
            {
                ApplyToDerivedTypes = true,
                Setters =
                {
                    new Setter { Property = Layout.PaddingProperty, Value = new Thickness(5, 10, 5, 5) },
                    new Setter { Property = Grid.RowSpacingProperty, Value = 5d },
                    new Setter { Property = Grid.ColumnSpacingProperty, Value = 5d },
                    new Setter
                    {
                        Property = Grid.ColumnDefinitionsProperty,
                        Value = new ColumnDefinitionCollection
                        {
                            new ColumnDefinition { Width = GridLength.Auto },
                            new ColumnDefinition { Width = GridLength.Star },
                        },
                    },
                    new Setter
                    {
                        Property = Grid.RowDefinitionsProperty,
                        Value = new RowDefinitionCollection
                        {
                            new RowDefinition { Height = GridLength.Auto },
                            new RowDefinition { Height = new GridLength(1) },
                        },
                    },
                },
            });

            resources.Add("CartItemPropertyStyle", new Style(typeof(StackLayout))
            {
                Setters =
                {
                    new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.FillAndExpand },
                    new Setter { Property = StackLayout.OrientationProperty, Value = StackOrientation.Horizontal },
                    new Setter { Property = Layout.PaddingProperty, Value = new Thickness(0, 10, 10, 10) },
                },
            });

            resources.Add("CartItemImageStyle", new Style(typeof(CachedImage))
            {
                Setters =
                {
                    new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.Center },
                    new Setter { Property = VisualElement.WidthRequestProperty, Value = 120d },
                    new Setter { Property = CachedImage.AspectProperty, Value = Aspect.AspectFit },
                    new Setter { Property = CachedImage.DownsampleToViewSizeProperty, Value = true },
                },
            });

            resources.Add("CartItemDeleteButtonStyle", new Style(typeof(Button))
            {
                BasedOn = (Style)resources["BlackButton"],
                Setters =
                {
                    new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.Red },
                    new Setter { Property = View.MarginProperty, Value = new Thickness(0, 5, 0, 0) },
                },
            });

            var defaultCatalogueLoader = new DefaultCatalogueProductTemplate { root = this };
            var defaultCatalogueProductTemplate = new DataTemplate(defaultCatalogueLoader.LoadDataTemplate);
            defaultCatalogueLoader.parentValues = new object[] { defaultCatalogueProductTemplate, resources, this };
            resources.Add("DefaultCatalogueProductTemplate", defaultCatalogueProductTemplate);

            var discountedCatalogueLoader = new DiscountedCatalogueProductTemplate { root = this };
            var discountedCatalogueProductTemplate = new DataTemplate(discountedCatalogueLoader.LoadDataTemplate);
            discountedCatalogueLoader.parentValues = new object[] { discountedCatalogueProductTemplate, resources, this };
            resources.Add("DiscountedCatalogueProductTemplate", discountedCatalogueProductTemplate);

            resources.Add("CatalogueTemplateSelector", new ProductTemplateSelector
            {
                DefaultTemplate = defaultCatalogueProductTemplate,
                DiscountedProductTemplate = discountedCatalogueProductTemplate,
            });

            var defaultRecommendationLoader = new DefaultRecommendationTemplate { root = this };
            var defaultRecommendationTemplate = new DataTemplate(defaultRecommendationLoader.LoadDataTemplate);
            defaultRecommendationLoader.parentValues = new object[] { defaultRecommendationTemplate, resources, this };
            resources.Add("DefaultRecommendationTemplate", defaultRecommendationTemplate);

            var discountedRecommendationLoader = new DiscountedRecommendationTemplate { root = this };
            var discountedRecommendationTemplate = new DataTemplate(discountedRecommendationLoader.LoadDataTemplate);
            discountedRecommendationLoader.parentValues = new object[] { discountedRecommendationTemplate, resources, this };
            resources.Add("DiscountedRecommendationTemplate", discountedRecommendationTemplate);

            resources.Add("RecommendationTemplateSelector", new ProductTemplateSelector
            {
                DefaultTemplate = defaultRecommendationTemplate,
                DiscountedProductTemplate = discountedRecommendationTemplate,
            });

            var wishlistProductLoader = new WishlistProductTemplate { root = this };
            var wishlistProductTemplate = new DataTemplate(wishlistProductLoader.LoadDataTemplate);
            wishlistProductLoader.parentValues = new object[] { wishlistProductTemplate, resources, this };
            resources.Add("WishlistProductTemplate", wishlistProductTemplate);

            var wishlistSaleProductLoader = new WishlistSaleProductTemplate { root = this };
            var wishlistSaleProductTemplate = new DataTemplate(wishlistSaleProductLoader.LoadDataTemplate);
            wishlistSaleProductLoader.parentValues = new object[] { wishlistSaleProductTemplate, resources, this };
            resources.Add("WishlistSaleProductTemplate", wishlistSaleProductTemplate);

            resources.Add("WishlistTemplateSelector", new WishlistItemTemplateSelector
            {
                DefaultTemplate = wishlistProductTemplate,
                DiscountedProductTemplate = wishlistSaleProductTemplate,
            });

            var cartItemLoader = new CartItemTemplate { root = this };
            var cartItemTemplate = new DataTemplate(cartItemLoader.LoadDataTemplate);
            cartItemLoader.parentValues = new object[] { cartItemTemplate, resources, this };
            resources.Add("CartItemTemplate", cartItemTemplate);

            var cartItemNotEnoughLoader = new CartItemNotEnoughTemplate { root = this };
            var cartItemNotEnoughTemplate = new DataTemplate(cartItemNotEnoughLoader.LoadDataTemplate);
            cartItemNotEnoughLoader.parentValues = new object[] { cartItemNotEnoughTemplate, resources, this };
            resources.Add("CartItemNotEnoughTemplate", cartItemNotEnoughTemplate);

            var saleCartItemLoader = new SaleCartItemTemplate { root = this };
            var saleCartItemTemplate = new DataTemplate(saleCartItemLoader.LoadDataTemplate);
            saleCartItemLoader.parentValues = new object[] { saleCartItemTemplate, resources, this };
            resources.Add("SaleCartItemTemplate", saleCartItemTemplate);

            var saleCartItemNotEnoughLoader = new SaleCartItemNotEnoughTemplate { root = this };
            var saleCartItemNotEnoughTemplate = new DataTemplate(saleCartItemNotEnoughLoader.LoadDataTemplate);
            saleCartItemNotEnoughLoader.parentValues = new object[] { saleCartItemNotEnoughTemplate, resources, this };
            resources.Add("SaleCartItemNotEnoughTemplate", saleCartItemNotEnoughTemplate);

            resources.Add("CartItemTemplateSelector", new CartItemTemplateSelector
            {
                NotEnoughTemplate = cartItemNotEnoughTemplate,
                DiscountedProductTemplate = saleCartItemTemplate,
                DiscountedNotEnoughTemplate = saleCartItemNotEnoughTemplate,
                DefaultTemplate = cartItemTemplate,
            });

            var labelLoader = new CashbackLabelTemplate { root = this };
            var labelTemplate = new DataTemplate(labelLoader.LoadDataTemplate);
            labelLoader.parentValues = new object[] { labelTemplate, resources, this };
            resources.Add("LabelTemplate", labelTemplate);

            var imageLoader = new CashbackImageTemplate { root = this };
            var imageTemplate = new DataTemplate(imageLoader.LoadDataTemplate);
            imageLoader.parentValues = new object[] { imageTemplate, resources, this };
            resources.Add("ImageTemplate", imageTemplate);

            resources.Add("Selector", new CashbackPageItemParagraphTemplateSelector
            {
                ImageTemplate = imageTemplate,
                TextTemplate = labelTemplate,
            });
        }

        private static ResourceDictionary LoadMergedDictionary(string resourcePath)
        {
            var dictionary = new ResourceDictionary();
            dictionary.SetAndLoadSource(
                new Uri(resourcePath + ";assembly=TelnoZa", UriKind.RelativeOrAbsolute),
                resourcePath,
                typeof(App).GetTypeInfo().Assembly,
                null);
            return dictionary;
        }
    }
}

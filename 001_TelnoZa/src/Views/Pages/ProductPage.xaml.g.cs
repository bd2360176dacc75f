#pragma warning disable 1591

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using TelnoZa.Localization;
using TelnoZa.Models;
using TelnoZa.Services;
using TelnoZa.Views.Controls;
using Xamarin.CommunityToolkit.Converters;
using Xamarin.Forms;

namespace TelnoZa.Views.Pages {
    
    public partial class ProductPage : ContentPage {
        
        private CarouselView images;
        private IndicatorView imagesIndicator;
        private ScrollView scroll;
        private NavigationBar NavBar;
        private Label ThingName;
        private ProductPage ThisPage;
        
        private void InitializeComponent() {
            ThisPage = this;
            BackgroundColor = GetColorResource("PrimaryColor");
            
            // Navigation bar over the photos: back, cart; the title shows the name once it is scrolled away
            var backImage = new Image { Source = "ic_navigate_before" };
            var backTap = new TapGestureRecognizer();
            backTap.SetBinding(TapGestureRecognizer.CommandProperty, "BackCommand");
            backImage.GestureRecognizers.Add(backTap);
            
            var cartImage = new Image { Source = "ic_bottom_basket.png" };
            var cartTap = new TapGestureRecognizer();
            cartTap.SetBinding(TapGestureRecognizer.CommandProperty, "GoToCartCommand");
            cartImage.GestureRecognizers.Add(cartTap);
            
            NavBar = new NavigationBar {
                Title = "",
                TitleColor = GetColorResource("PrimaryDarkColor"),
                VerticalOptions = LayoutOptions.Start,
                LeftView = backImage,
                RightView = cartImage
            };
            NavBar.SizeChanged += NavBar_SizeChanged;
            
            // Photos, their indicator and the wishlist toggle
            images = new CarouselView { ItemTemplate = CreateMediaItemTemplate() };
            images.SetBinding(ItemsView.ItemsSourceProperty, "Product.Media");
            
            imagesIndicator = new IndicatorView {
                IndicatorColor = GetColorResource("LightGrayColor"),
                SelectedIndicatorColor = GetColorResource("PrimaryDarkColor"),
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.End,
                Margin = new Thickness(0, 0, 0, 10)
            };
            imagesIndicator.SetBinding(IndicatorView.ItemsSourceProperty, "Product.Media");
            images.IndicatorView = imagesIndicator;
            
            var wishlistImage = new Image {
                Source = "ic_heart_empty",
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.End,
                Margin = new Thickness(15),
                Style = (Style)FindStaticResource("ImageIcon")
            };
            var inWishlistTrigger = new DataTrigger(typeof(Image)) {
                Binding = new Binding("Product.IsInWishlist"),
                Value = true
            };
            inWishlistTrigger.Setters.Add(new Setter { Property = Image.SourceProperty, Value = ImageSource.FromFile("ic_heart") });
            wishlistImage.Triggers.Add(inWishlistTrigger);
            var wishlistTap = new TapGestureRecognizer();
            wishlistTap.SetBinding(TapGestureRecognizer.CommandProperty, "WishlistCommand");
            wishlistTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, "Product");
            wishlistImage.GestureRecognizers.Add(wishlistTap);
            
            var imagesGrid = new Grid { HeightRequest = GlobalSettings.ImageHeight };
            imagesGrid.Children.Add(images);
            imagesGrid.Children.Add(imagesIndicator);
            imagesGrid.Children.Add(wishlistImage);
            
            // Name, category, price with cashback
            ThingName = new Label {
                Style = (Style)FindStaticResource("PrimaryBoldLabelStyle"),
                FontSize = 18,
                HorizontalTextAlignment = TextAlignment.Center
            };
            ThingName.SetBinding(Label.TextProperty, "Product.Name");
            ThingName.PropertyChanged += ThingName_PropertyChanged;
            
            var categoryLabel = new Label {
                Style = (Style)FindStaticResource("DescriptionLabelStyle"),
                HorizontalTextAlignment = TextAlignment.Center
            };
            categoryLabel.SetBinding(Label.TextProperty, "Category.Name");
            categoryLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("Category.Name", converter: new IsNotNullOrEmptyConverter()));
            var categoryTap = new TapGestureRecognizer();
            categoryTap.SetBinding(TapGestureRecognizer.CommandProperty, "GoToCategoryCommand");
            categoryLabel.GestureRecognizers.Add(categoryTap);
            
            var price = new ContentView { ControlTemplate = new ControlTemplate(CreatePriceLabel) };
            var priceReducedTrigger = new DataTrigger(typeof(ContentView)) {
                Binding = new Binding("Product.PriceReduced"),
                Value = true
            };
            priceReducedTrigger.Setters.Add(new Setter { Property = TemplatedView.ControlTemplateProperty, Value = CreatePriceTemplate() });
            price.Triggers.Add(priceReducedTrigger);
            var cashbackTap = new TapGestureRecognizer();
            cashbackTap.SetBinding(TapGestureRecognizer.CommandProperty, "CashbackCommand");
            price.GestureRecognizers.Add(cashbackTap);
            
            var soldOutLabel = new Label {
                Text = LocalizationResource.ThingDetail_SoldOut,
                TextColor = Color.Red,
                Style = (Style)FindStaticResource("PrimaryBoldLabelStyle"),
                HorizontalTextAlignment = TextAlignment.Center
            };
            soldOutLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("Product.Available", converter: new InvertedBoolConverter()));
            
            // Choosers and links
            var colorRow = CreateRow(LocalizationResource.Cart_Colors, "ColorCommand", "NotSingleColor");
            colorRow.Children.Insert(1, CreateValueLabel("Product.Color", null));
            
            var sizeRow = CreateRow(LocalizationResource.ThingDetail_Size, "SizeCommand", "NotSingleSize");
            sizeRow.Children.Insert(1, CreateValueLabel("Variant.Size", LocalizationResource.ThingDetail_SelectSize));
            
            var sizeGuideRow = CreateRow(LocalizationResource.ThingDetail_SizeGuide, "SizeGuideCommand", null);
            var availabilityRow = CreateRow(LocalizationResource.ThingDetail_Availability, "AvailabilityCommand", null);
            var deliveryRow = CreateRow(LocalizationResource.ThingDetail_Delivery, "DeliveryInfoCommand", null);
            
            var videoRow = CreateRow(LocalizationResource.ThingDetail_Video, "GoToVideoCommand", null);
            videoRow.SetBinding(VisualElement.IsVisibleProperty, new Binding("Product.Media", converter: new HasVideoConverter()));
            
            var commentsRow = CreateRow(LocalizationResource.ThingDetail_Comments, "GoToCommentsCommand", null);
            commentsRow.Children.Insert(1, CreateValueLabel("Product.CommentCount", null));
            
            var shareRow = CreateRow(LocalizationResource.ThingDetail_Share, "ShareCommand", null);
            
            var buyButton = new Button {
                Text = LocalizationResource.ThingDetail_Buy,
                Style = (Style)FindStaticResource("BlackButton"),
                Margin = new Thickness(15, 10)
            };
            buyButton.SetBinding(Button.CommandProperty, "BuyCommand");
            buyButton.SetBinding(VisualElement.IsEnabledProperty, "Product.Available");
            
            // Description
            var descriptionTitle = new Label {
                Text = LocalizationResource.ThingDetail_Description,
                Style = (Style)FindStaticResource("PrimaryBoldLabelStyle"),
                Margin = new Thickness(15, 10, 15, 0)
            };
            var descriptionLabel = new Label {
                Style = (Style)FindStaticResource("PrimaryLabelStyle"),
                Margin = new Thickness(15, 0)
            };
            descriptionLabel.SetBinding(Label.TextProperty, "Description");
            var descriptionLayout = new StackLayout { Spacing = 5, Children = { descriptionTitle, descriptionLabel } };
            descriptionLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("Description", converter: new IsNotNullOrEmptyConverter()));
            
            // Recommended products
            var recommendedTitle = new Label {
                Text = LocalizationResource.ThingDetail_Recommended,
                Style = (Style)FindStaticResource("PrimaryBoldLabelStyle"),
                Margin = new Thickness(15, 10, 15, 0)
            };
            var recommendedView = new CollectionView {
                ItemsLayout = new LinearItemsLayout(ItemsLayoutOrientation.Horizontal),
                SelectionMode = SelectionMode.None
            };
            recommendedView.SetBinding(ItemsView.ItemsSourceProperty, "RecommendedProducts");
            recommendedView.SetDynamicResource(ItemsView.ItemTemplateProperty, "RecommendationTemplateSelector");
            var recommendedLayout = new StackLayout { Spacing = 5, Children = { recommendedTitle, recommendedView } };
            recommendedLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("RecommendedProducts", converter: new ListIsNotNullOrEmptyConverter()));
            
            scroll = new ScrollView {
                Content = new StackLayout {
                    Spacing = 10,
                    Padding = new Thickness(0, 0, 0, 20),
                    Children = {
                        imagesGrid,
                        ThingName,
                        categoryLabel,
                        price,
                        soldOutLabel,
                        colorRow,
                        sizeRow,
                        buyButton,
                        sizeGuideRow,
                        availabilityRow,
                        deliveryRow,
                        videoRow,
                        commentsRow,
                        shareRow,
                        descriptionLayout,
                        recommendedLayout
                    }
                }
            };
            
            var hint = new HintPopUp();
            hint.SetBinding(HintPopUp.ProductProperty, "HintProduct");
            hint.SetBinding(HintPopUp.IsProductVisibleProperty, "IsHintProductVisible");
            hint.SetBinding(HintPopUp.TitleProperty, "HintTitle");
            hint.SetBinding(HintPopUp.CommandProperty, "HintCommand");
            hint.SetBinding(HintPopUp.CommandTitleProperty, "HintCommandText");
            
            var busy = new BusyContainer();
            busy.SetBinding(VisualElement.IsVisibleProperty, "IsBusy");
            
            Content = new Grid {
                RowSpacing = 0,
                Children = {
                    scroll,
                    NavBar,
                    hint,
                    busy
                }
            };
        }
        
        private StackLayout CreateRow(string title, string commandPath, string arrowVisiblePath) {
            var titleLabel = new Label {
                Text = title,
                Style = (Style)FindStaticResource("PrimaryLabelStyle"),
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.StartAndExpand
            };
            var arrowImage = new Image { Source = "ic_navigate_next_black", Style = (Style)FindStaticResource("ImageIcon") };
            if (arrowVisiblePath != null)
                arrowImage.SetBinding(VisualElement.IsVisibleProperty, arrowVisiblePath);
            
            var row = new StackLayout {
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(15, 0),
                HeightRequest = 44,
                Children = { titleLabel, arrowImage }
            };
            var tap = new TapGestureRecognizer();
            tap.SetBinding(TapGestureRecognizer.CommandProperty, commandPath);
            row.GestureRecognizers.Add(tap);
            return row;
        }
        
        private Label CreateValueLabel(string path, string emptyText) {
            var label = new Label {
                Style = (Style)FindStaticResource("PrimaryBoldLabelStyle"),
                VerticalOptions = LayoutOptions.Center
            };
            label.SetBinding(Label.TextProperty, new Binding(path) { TargetNullValue = emptyText, FallbackValue = emptyText });
            return label;
        }
        
        private sealed class HasVideoConverter : IValueConverter {
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
                value is IEnumerable<Media> media && media.Any(x => x.IsVideo);
            
            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) =>
                throw new NotSupportedException();
        }
    }
}
#pragma warning restore 1591

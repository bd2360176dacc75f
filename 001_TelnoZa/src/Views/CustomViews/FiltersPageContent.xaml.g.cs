using TelnoZa.Extentions;
using TelnoZa.Views.Controls;
using TelnoZa.Views.DataTemplateSelectors;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TelnoZa.Views
{
    public partial class FiltersPageContent : Xamarin.Forms.Grid{
        void InitializeComponent(){
            filtersContent = this;

            var resources = new ResourceDictionary();

            var priceTemplate = new DataTemplate();
            var priceLoader = new PriceTemplateLoader { parentValues = new object[] { priceTemplate, resources, this }, root = this };
            ((Xamarin.Forms.Internals.IDataTemplate)priceTemplate).LoadTemplate = priceLoader.LoadDataTemplate;
            resources.Add("PriceTemplate", priceTemplate);

            var defaultTemplate = new DataTemplate();
            var defaultLoader = new DefaultTemplateLoader { parentValues = new object[] { defaultTemplate, resources, this }, root = this };
            ((Xamarin.Forms.Internals.IDataTemplate)defaultTemplate).LoadTemplate = defaultLoader.LoadDataTemplate;
            resources.Add("DefaultTemplate", defaultTemplate);

            var filterTemplateSelector = new FilterTemplateSelector
            {
                PriceTemplate = priceTemplate,
                DefaultTemplate = defaultTemplate
            };
            resources.Add("FilterTemplateSelector", filterTemplateSelector);

            Resources = resources;
            IsClippedToBounds = true;
            RowSpacing = 0;
            BackgroundColor = (Color)FindResource("PrimaryColor");
            RowDefinitions = new RowDefinitionCollection
            {
                new RowDefinition { Height = GridLength.Auto },
                new RowDefinition { Height = GridLength.Star },
                new RowDefinition { Height = GridLength.Auto }
            };

            NavBar = new NavigationBar { Title = Translate("Filter") };
            Grid.SetRow(NavBar, 0);

            NavBarImage = new Image
            {
                Source = "ic_cancel",
                HeightRequest = 18,
                Aspect = Aspect.AspectFit,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center
            };
            var backTap = new TapGestureRecognizer();
            backTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BackCommand"));
            NavBarImage.GestureRecognizers.Add(backTap);
            NavBar.LeftView = NavBarImage;

            var clearLabel = new Label
            {
                Text = Translate("Filter_ClearAll"),
                FontSize = 14,
                TextColor = Color.Gray,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.EndAndExpand
            };
            var clearTap = new TapGestureRecognizer();
            clearTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("ClearCommand"));
            clearLabel.GestureRecognizers.Add(clearTap);
            NavBar.RightView = clearLabel;
            Children.Add(NavBar);

            busy_container = new Grid
            {
                BackgroundColor = (Color)FindResource("PrimaryColor"),
                VerticalOptions = LayoutOptions.FillAndExpand,
                RowDefinitions = new RowDefinitionCollection
                {
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = GridLength.Auto }
                }
            };
            Grid.SetRow(busy_container, 1);

            CategoryList = new CollectionView
            {
                SelectionMode = SelectionMode.None,
                ItemTemplate = filterTemplateSelector,
                BackgroundColor = (Color)FindResource("PrimaryColor")
            };
            Grid.SetRow(CategoryList, 0);
            CategoryList.SetBinding(ItemsView.ItemsSourceProperty, new Binding("Filters"));

            var categoryExpander = new Expander();
            categoryExpander.SetBinding(Expander.IsExpandedProperty, new Binding("IsCategorySelectionEnabled", source: filtersContent));

            var categoryHeader = new Grid
            {
                RowDefinitions = new RowDefinitionCollection
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto }
                },
                ColumnDefinitions = new ColumnDefinitionCollection
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Auto }
                },
                RowSpacing = 3,
                ColumnSpacing = 0,
                Padding = new Thickness(10, 5),
                BackgroundColor = (Color)FindResource("PrimaryColor")
            };
            var categoryTap = new TapGestureRecognizer();
            categoryTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("SelectCategoryCommand"));
            categoryHeader.GestureRecognizers.Add(categoryTap);

            var categoryTitle = new Label
            {
                Text = Translate("Category"),
                Style = (Style)FindResource("PrimaryBoldLabelStyle"),
                FontSize = 18,
                TextColor = (Color)FindResource("PrimaryDarkColor"),
                HorizontalOptions = LayoutOptions.Start,
                HorizontalTextAlignment = TextAlignment.Start
            };
            Grid.SetRow(categoryTitle, 0);
            Grid.SetColumn(categoryTitle, 0);
            categoryHeader.Children.Add(categoryTitle);

            var selectedCategory = new Label
            {
                Style = (Style)FindResource("PrimaryLabelStyle"),
                TextColor = Color.Gray,
                FontSize = 14,
                MaxLines = 1,
                LineBreakMode = LineBreakMode.TailTruncation,
                HorizontalOptions = LayoutOptions.Start,
                HorizontalTextAlignment = TextAlignment.Start
            };
            Grid.SetRow(selectedCategory, 1);
            Grid.SetColumn(selectedCategory, 0);
            selectedCategory.SetBinding(Label.TextProperty, new Binding("Category.Name") { FallbackValue = Translate("Category_SelectTitle") });
            categoryHeader.Children.Add(selectedCategory);

            var nextImage = new Image
            {
                Source = "ic_navigate_next_black",
                HeightRequest = 20,
                HorizontalOptions = LayoutOptions.EndAndExpand
            };
            Grid.SetRow(nextImage, 0);
            Grid.SetRowSpan(nextImage, 2);
            Grid.SetColumn(nextImage, 1);
            categoryHeader.Children.Add(nextImage);

            categoryExpander.Content = categoryHeader;
            CategoryList.Header = categoryExpander;
            busy_container.Children.Add(CategoryList);

            var viewItemsButton = new Button
            {
                Text = Translate("Filter_ViewItems"),
                Margin = new Thickness(10),
                VerticalOptions = LayoutOptions.End,
                FontSize = 18,
                Style = (Style)FindResource("BlackButton")
            };
            Grid.SetRow(viewItemsButton, 1);
            viewItemsButton.SetBinding(Button.CommandProperty, new Binding("GoToProductsCommand"));
            busy_container.Children.Add(viewItemsButton);

            Children.Add(busy_container);
        }

        static string Translate(string key)
        {
            return (string)((IMarkupExtension)new TranslateExtension { Text = key }).ProvideValue(null);
        }
    }
}

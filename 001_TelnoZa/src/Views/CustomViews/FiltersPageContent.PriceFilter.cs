/*
 * Builds the price section of the filters panel in code: a title, a range slider, and two labels
 * showing the chosen lower and upper bounds. PriceFilterTemplate wraps the builder, so every item
 * gets its own new view tree. All bindings but one resolve against the item's binding context,
 * which must expose Min, Max, LowerValue and UpperValue. Lifting the finger off the slider runs
 * ConfirmPriceFilterCommand from the panel's own binding context, reached through filtersContent.
 * Colours and styles come from application resources looked up by key.
 */
using TelnoZa.Extentions;
using TelnoZa.Models;
using TelnoZa.ViewModels;
using TelnoZa.Views.Controls;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TelnoZa.Views
{
    public partial class FiltersPageContent : Grid
    {
        BaseFiltersPageViewModel viewModel;

        /// <summary>
        /// Each read makes a new DataTemplate, and the template calls CreatePriceFilterView for
        /// every item it realizes, so no controls are shared between items.
        /// </summary>
        DataTemplate PriceFilterTemplate => new DataTemplate(CreatePriceFilterView);

        View CreatePriceFilterView()
        {
            // Rows hold the title sized to its content, a fixed 50-unit strip for the slider, then
            // the from/to values.
            var root = new Grid
            {
                Padding = new Thickness(10, 5),
                BackgroundColor = GetResource<Color>("PrimaryColor"),
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = 50 },
                    new RowDefinition { Height = GridLength.Auto }
                }
            };

            var titleLabel = new Label
            {
                Text = Translate("Filter_Price"),
                Style = GetResource<Style>("PrimaryBoldLabelStyle"),
                FontSize = 18,
                TextColor = GetResource<Color>("PrimaryDarkColor"),
                HorizontalOptions = LayoutOptions.Start,
                HorizontalTextAlignment = TextAlignment.Start
            };
            Grid.SetRow(titleLabel, 0);
            root.Children.Add(titleLabel);

            var slider = new RangeSlider();
            Grid.SetRow(slider, 1);
            slider.SetBinding(RangeSlider.MinValueProperty, "Min");
            slider.SetBinding(RangeSlider.MaxValueProperty, "Max");
            slider.SetBinding(RangeSlider.LowerValueProperty, "LowerValue");
            slider.SetBinding(RangeSlider.UpperValueProperty, "UpperValue");
            // Only this binding uses filtersContent as its source, so the path climbs to the
            // panel's binding context instead of the price item's. The command is tied to the
            // slider's touch-up, not to each value change.
            slider.SetBinding(RangeSlider.TouchUpCommandProperty, new Binding("BindingContext.ConfirmPriceFilterCommand", source: filtersContent));
            root.Children.Add(slider);

            var valuesGrid = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star }
                }
            };
            Grid.SetRow(valuesGrid, 2);

            var fromLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 5,
                HorizontalOptions = LayoutOptions.Start
            };
            Grid.SetColumn(fromLayout, 0);

            var fromLabel = new Label
            {
                Text = Translate("Filter_From"),
                Style = GetResource<Style>("PrimaryLabelStyle"),
                TextColor = Color.Gray,
                FontSize = 14
            };
            fromLayout.Children.Add(fromLabel);

            var lowerValueLabel = new Label
            {
                Style = GetResource<Style>("PrimaryLabelStyle"),
                HorizontalTextAlignment = TextAlignment.Start,
                TextColor = Color.Gray,
                FontSize = 14
            };
            // The format {0:0} rounds to a whole number with no decimals, so 149.6 shows as 150.
            lowerValueLabel.SetBinding(Label.TextProperty, new Binding("LowerValue", stringFormat: "{0:0}"));
            fromLayout.Children.Add(lowerValueLabel);
            valuesGrid.Children.Add(fromLayout);

            var toLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 5,
                HorizontalOptions = LayoutOptions.End
            };
            Grid.SetColumn(toLayout, 1);

            var toLabel = new Label
            {
                Text = Translate("Filter_To"),
                Style = GetResource<Style>("PrimaryLabelStyle"),
                TextColor = Color.Gray,
                FontSize = 14
            };
            toLayout.Children.Add(toLabel);

            var upperValueLabel = new Label
            {
                Style = GetResource<Style>("PrimaryLabelStyle"),
                HorizontalTextAlignment = TextAlignment.Start,
                WidthRequest = 36,
                TextColor = Color.Gray,
                FontSize = 14
            };
            upperValueLabel.SetBinding(Label.TextProperty, new Binding("UpperValue", stringFormat: "{0:0}"));
            toLayout.Children.Add(upperValueLabel);
            valuesGrid.Children.Add(toLayout);

            root.Children.Add(valuesGrid);
            return root;
        }

        /// <summary>
        /// Casts the entry stored under the key in the application's resources. A missing key
        /// throws, and so does a value that is not a T.
        /// </summary>
        static T GetResource<T>(string key) => (T)Application.Current.Resources[key];
    }
}

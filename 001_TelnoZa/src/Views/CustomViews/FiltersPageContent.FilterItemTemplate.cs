/*
 * Builds the view for one filter entry: a two-row grid with the filter's name above a one-line
 * description, and an arrow on the right spanning both rows. The name, description and arrow
 * visibility bind to the item's Name, Description and IsEnabled. A tap passes the item to a
 * command on the shared filtersContent element's context. Colours and styles are looked up by key
 * through FindResource.
 */
using Xamarin.Forms;

namespace TelnoZa.Views
{
    public partial class FiltersPageContent
    {
        /// <summary>
        /// Each call builds a new grid, so every item gets its own elements and bindings.
        /// </summary>
        private object LoadFilterItemTemplate()
        {
            var itemGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto }
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Auto }
                },
                RowSpacing = 3d,
                ColumnSpacing = 0d,
                Padding = new Thickness(10d, 5d),
                BackgroundColor = (Color)FindResource("PrimaryColor")
            };

            var selectGesture = new TapGestureRecognizer();
            // The command comes from filtersContent's BindingContext, not from the item. The
            // item's own context is the filter itself, which has no SelectFilterCommand.
            selectGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.SelectFilterCommand", source: filtersContent));
            // The path "." binds the whole item, so the command receives the tapped filter object.
            selectGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
            itemGrid.GestureRecognizers.Add(selectGesture);

            var nameLabel = new Label
            {
                Style = (Style)FindResource("PrimaryBoldLabelStyle"),
                FontSize = 18d,
                TextColor = (Color)FindResource("PrimaryDarkColor"),
                HorizontalOptions = LayoutOptions.Start,
                HorizontalTextAlignment = TextAlignment.Start
            };
            Grid.SetRow(nameLabel, 0);
            Grid.SetColumn(nameLabel, 0);
            nameLabel.SetBinding(Label.TextProperty, new Binding("Name"));

            // When the item's IsEnabled is false, the name turns gray. Otherwise the
            // PrimaryDarkColor set above stays.
            var disabledTrigger = new DataTrigger(typeof(Label))
            {
                Binding = new Binding("IsEnabled"),
                Value = "False"
            };
            disabledTrigger.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = Color.Gray });
            nameLabel.Triggers.Add(disabledTrigger);
            itemGrid.Children.Add(nameLabel);

            var descriptionLabel = new Label
            {
                Style = (Style)FindResource("PrimaryLabelStyle"),
                TextColor = Color.Gray,
                FontSize = 14d,
                MaxLines = 1,
                LineBreakMode = LineBreakMode.TailTruncation,
                HorizontalOptions = LayoutOptions.Start,
                HorizontalTextAlignment = TextAlignment.Start
            };
            Grid.SetRow(descriptionLabel, 1);
            Grid.SetColumn(descriptionLabel, 0);
            descriptionLabel.SetBinding(Label.TextProperty, new Binding("Description"));
            itemGrid.Children.Add(descriptionLabel);

            var arrowImage = new Image
            {
                Source = "ic_navigate_next_black",
                HeightRequest = 20d,
                HorizontalOptions = LayoutOptions.EndAndExpand
            };
            Grid.SetRow(arrowImage, 0);
            // The arrow spans both rows, so it is centred beside the name and description.
            Grid.SetRowSpan(arrowImage, 2);
            Grid.SetColumn(arrowImage, 1);
            // The arrow shows only for enabled items. The tap gesture on the grid is still
            // attached either way.
            arrowImage.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsEnabled"));
            itemGrid.Children.Add(arrowImage);

            return itemGrid;
        }

        private object FindResource(string key)
        {
            // This element's own resources are checked before the application's, so a local key
            // overrides an application key with the same name.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            // Null when neither dictionary has the key. A (Color) cast on that result throws.
            return null;
        }
    }
}

/*
 * Builds, in code, the row template for a list of shipping methods on the checkout page. Each row
 * is a two-column grid: a read-only check box bound to the item's IsSelected, and a stack holding
 * its Name and Description. Tapping the row runs SelectShippingMethodCommand on the nearest
 * ancestor whose binding context is a CheckOutPageViewModel, passing the item itself. The
 * description label hides when empty and takes a style looked up in the page resources, then the
 * application's.
 */
using TelnoZa.ViewModels;
using TelnoZa.Views.Controls;
using Xamarin.CommunityToolkit.Converters;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TelnoZa.Views.Pages
{
    public partial class CheckOutPage : ContentPage
    {
        private DataTemplate CreateShippingMethodTemplate()
        {
            // The factory lambda runs for each realized item, so every row gets its own grid,
            // gesture and labels.
            return new DataTemplate(() =>
            {
                var grid = new Grid
                {
                    RowDefinitions = { new RowDefinition { Height = GridLength.Auto } },
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = new GridLength(44) },
                        new ColumnDefinition { Width = GridLength.Star }
                    }
                };

                var tapGesture = new TapGestureRecognizer();
                // The row's binding context is the item, so the ancestor lookup is what reaches
                // the command on the page's view model.
                tapGesture.SetBinding(
                    TapGestureRecognizer.CommandProperty,
                    new Binding(
                        "SelectShippingMethodCommand",
                        source: new RelativeBindingSource(
                            RelativeBindingSourceMode.FindAncestorBindingContext,
                            typeof(CheckOutPageViewModel))));
                // "." passes the whole row item as the command parameter.
                tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                grid.GestureRecognizers.Add(tapGesture);

                // Disabled so the user cannot toggle it directly and its state follows IsSelected
                // alone; opacity and color are set explicitly for the disabled box.
                var checkBox = new CheckBox
                {
                    Margin = new Thickness(0),
                    IsEnabled = false,
                    Opacity = 1,
                    Color = Color.Black,
                    VerticalOptions = LayoutOptions.Center
                };
                Grid.SetColumn(checkBox, 0);
                checkBox.SetBinding(CheckBox.IsCheckedProperty, new Binding("IsSelected"));
                grid.Children.Add(checkBox);

                var textStack = new StackLayout
                {
                    VerticalOptions = LayoutOptions.Center,
                    Spacing = 2,
                    MinimumHeightRequest = 44,
                    Padding = new Thickness(0, 12)
                };
                Grid.SetColumn(textStack, 1);

                var nameLabel = new Label();
                nameLabel.SetBinding(Label.TextProperty, new Binding("Name"));
                textStack.Children.Add(nameLabel);

                var descriptionLabel = new Label
                {
                    MaxLines = 1,
                    LineBreakMode = LineBreakMode.TailTruncation
                };
                descriptionLabel.SetBinding(Label.TextProperty, new Binding("Description"));
                descriptionLabel.SetBinding(
                    VisualElement.IsVisibleProperty,
                    new Binding("Description", converter: new IsNotNullOrEmptyConverter()));
                // Page resources are searched first; if neither dictionary has the key, the label
                // keeps its default style.
                if (Resources.TryGetValue("DescriptionLabelStyle", out var style)
                    || (Application.Current != null && Application.Current.Resources.TryGetValue("DescriptionLabelStyle", out style)))
                {
                    descriptionLabel.Style = (Style)style;
                }
                textStack.Children.Add(descriptionLabel);

                grid.Children.Add(textStack);
                return grid;
            });
        }
    }
}

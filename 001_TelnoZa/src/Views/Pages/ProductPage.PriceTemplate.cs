/*
 * Builds a control template that shows a product's current price in red beside its original price,
 * which is struck through. Both labels read their text from the Product path of the templated
 * control's binding context.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System; using System.Collections.Generic; using System.Linq; using System.Diagnostics;using System.Threading.Tasks;

namespace TelnoZa.Views.Pages
{
    public partial class ProductPage : ContentPage
    {
        private ControlTemplate CreatePriceTemplate()
        {
            // The factory runs for each control that applies the template, so every instance gets
            // its own labels.
            return new ControlTemplate(() =>
            {
                var layout = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Padding = new Thickness(10, 0),
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Start,
                    Spacing = 20
                };
                // Passes the templated parent's BindingContext down to the layout, so the
                // Product.Price and Product.OriginalPrice paths resolve against it.
                layout.SetBinding(BindableObject.BindingContextProperty, new TemplateBinding("BindingContext"));

                var priceLabel = new Label
                {
                    HorizontalOptions = LayoutOptions.Center,
                    FontSize = 14,
                    TextColor = Color.Red
                };
                // With a Price of 250, the label shows "₴ 250".
                priceLabel.SetBinding(Label.TextProperty, new Binding("Product.Price", stringFormat: "₴ {0}"));
                priceLabel.Style = (Style)FindStaticResource("PrimaryLabelStyle");
                layout.Children.Add(priceLabel);

                var originalPriceLabel = new Label();
                originalPriceLabel.SetBinding(Label.TextProperty, new Binding("Product.OriginalPrice", stringFormat: "₴ {0}"));
                originalPriceLabel.TextColor = (Color)FindStaticResource("PrimaryDarkColor");
                originalPriceLabel.BackgroundColor = (Color)FindStaticResource("PrimaryColor");
                originalPriceLabel.TextDecorations = TextDecorations.Strikethrough;
                // A dynamic resource reference re-applies the style if the PrimaryLabelStyle
                // resource is replaced at run time.
                originalPriceLabel.SetDynamicResource(VisualElement.StyleProperty, "PrimaryLabelStyle");
                originalPriceLabel.FontSize = 14;
                originalPriceLabel.HorizontalOptions = LayoutOptions.StartAndExpand;
                layout.Children.Add(originalPriceLabel);

                return layout;
            });
        }
    }
}

/*
 * Builds, in code, a one-line price label for the product page. It combines the bound price, the
 * bound cashback amount and a translated word into one formatted string, and turns the price red
 * when the product's price is reduced. Colors come from GetColorResource, which looks up keys
 * first in the page's resources and then in the application's.
 */
using TelnoZa.Extentions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TelnoZa.Views.Pages
{
    public partial class ProductPage : ContentPage
    {
        private Label CreatePriceLabel()
        {
            var label = new Label();
            // The label takes its BindingContext from the templated parent, so the Product.* paths
            // resolve against that parent's context.
            label.SetBinding(BindableObject.BindingContextProperty, new TemplateBinding("BindingContext"));
            label.TextColor = GetColorResource("PrimaryDarkColor");
            label.BackgroundColor = GetColorResource("PrimaryColor");
            label.FontSize = 18;
            label.HorizontalTextAlignment = TextAlignment.Center;
            label.VerticalTextAlignment = TextAlignment.Center;
            label.LineBreakMode = LineBreakMode.TailTruncation;
            label.HorizontalOptions = LayoutOptions.Fill;
            label.MaxLines = 1;

            var cashbackColor = GetColorResource("CashbackTextGrayColor");
            var formattedText = new FormattedString();

            var priceSpan = new Span();
            priceSpan.SetBinding(Span.TextProperty, new Binding("Product.Price", stringFormat: "₴ {0}"));
            formattedText.Spans.Add(priceSpan);

            // For example, Price 120 and CashbackAmount 5 render as "₴ 120 (5₴ Cashback)", with
            // the cashback word translated.
            formattedText.Spans.Add(new Span { Text = " (", TextColor = cashbackColor });

            var cashbackSpan = new Span { TextColor = cashbackColor };
            cashbackSpan.SetBinding(Span.TextProperty, new Binding("Product.CashbackAmount", stringFormat: "{0}₴"));
            formattedText.Spans.Add(cashbackSpan);

            formattedText.Spans.Add(new Span { Text = " " });

            // The translation is read once, here, and stored as fixed span text.
            var cashbackText = (string)((IMarkupExtension)new TranslateExtension { Text = "Cashback" }).ProvideValue(null);
            formattedText.Spans.Add(new Span { Text = cashbackText, TextColor = cashbackColor });

            formattedText.Spans.Add(new Span { Text = ")", TextColor = cashbackColor });

            label.FormattedText = formattedText;

            // When Product.PriceReduced matches "True", the setter overrides the label's
            // TextColor. Only the price span turns red, because the other spans set their own
            // color.
            var reducedTrigger = new DataTrigger(typeof(Label))
            {
                Binding = new Binding("Product.PriceReduced"),
                Value = "True"
            };
            reducedTrigger.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = Color.Red });
            label.Triggers.Add(reducedTrigger);

            return label;
        }

        private Color GetColorResource(string key)
        {
            if (Resources.TryGetValue(key, out var value)
                || (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value)))
            {
                // A resource under this key that isn't a Color makes the cast throw.
                return (Color)value;
            }

            return Color.Default;
        }
    }
}

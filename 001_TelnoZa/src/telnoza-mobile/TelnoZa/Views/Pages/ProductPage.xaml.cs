using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TelnoZa.Views.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProductPage : ContentPage
    {
        private View CreatePriceLabel()
        {
            var priceLabel = new Label();
            priceLabel.SetBinding(BindingContextProperty, new TemplateBinding("BindingContext"));
            priceLabel.Padding = new Thickness(10, 0);
            priceLabel.SetBinding(Label.TextProperty, new Binding("Product.Price", stringFormat: "₴ {0}"));
            priceLabel.TextColor = (Color)FindStaticResource("PrimaryDarkColor");
            priceLabel.BackgroundColor = (Color)FindStaticResource("PrimaryColor");
            priceLabel.TextDecorations = TextDecorations.None;
            priceLabel.SetDynamicResource(StyleProperty, "PrimaryLabelStyle");
            priceLabel.FontSize = 14;
            priceLabel.HorizontalTextAlignment = TextAlignment.Center;
            priceLabel.VerticalOptions = LayoutOptions.Start;
            return priceLabel;
        }

        private object FindStaticResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            return Application.Current.Resources[key];
        }
    }
}

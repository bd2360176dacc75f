#pragma warning disable 1591

namespace TelnoZa.Views.Pages {
    using System.Collections.Generic;
    using Xamarin.Forms;
    
    
    public partial class ProductPage : global::Xamarin.Forms.ContentPage {
        
        /// <summary>
        /// Builds the label that shows the product price inside the page template.
        /// </summary>
        private Label CreatePriceLabel() {
            var priceLabel = new Label();
            priceLabel.SetBinding(BindingContextProperty, new TemplateBinding("BindingContext"));
            priceLabel.TextColor = (Color)FindStaticResource("PrimaryDarkColor");
            priceLabel.BackgroundColor = (Color)FindStaticResource("PrimaryColor");
            priceLabel.FontSize = 18;
            priceLabel.SetBinding(Label.TextProperty, new Binding("Product.Price", stringFormat: "₴ {0}"));
            priceLabel.HorizontalTextAlignment = TextAlignment.Center;
            priceLabel.VerticalTextAlignment = TextAlignment.Center;
            priceLabel.LineBreakMode = LineBreakMode.TailTruncation;
            priceLabel.MaxLines = 1;
            
            var reducedPriceTrigger = new DataTrigger(typeof(Label)) {
                Binding = new Binding("Product.PriceReduced"),
                Value = "True"
            };
            reducedPriceTrigger.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = Color.Red });
            priceLabel.Triggers.Add(reducedPriceTrigger);
            return priceLabel;
        }
        
        private object FindStaticResource(string key) {
            if (Resources != null && Resources.TryGetValue(key, out var value)) {
                return value;
            }
            if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue(key, out value)) {
                return value;
            }
            throw new KeyNotFoundException($"StaticResource not found for key {key}");
        }
    }
}

#pragma warning restore 1591

/*
 * Builds the page's media item template: each Media item becomes a tappable image view whose image
 * comes from the item, while its discount badge and tap command come from the page's view model.
 */
using Prism.Mvvm;
using TelnoZa.Models;
using TelnoZa.Views.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TelnoZa.Views.Pages
{
    public partial class ProductPage : ContentPage
    {
        private DataTemplate CreateMediaItemTemplate()
        {
            // The factory runs once per displayed item, so each item gets its own view and gesture
            // recognizer.
            return new DataTemplate(() =>
            {
                var imageView = new VariantImageView();
                imageView.SetBinding(VariantImageView.ImageSourceProperty, nameof(Media.ImageSource));
                // The source is the page because the item's binding context is the Media item, not
                // the view model; the path resolves through the page's BindingContext.
                imageView.SetBinding(VariantImageView.DiscountProperty,
                    new Binding("BindingContext.Product.SaleLabel.Name", source: this) { FallbackValue = "" });
                imageView.SetBinding(VariantImageView.HasDiscountProperty,
                    new Binding("BindingContext.Product.PriceReduced", source: this));

                var tapGesture = new TapGestureRecognizer();
                tapGesture.SetBinding(TapGestureRecognizer.CommandProperty,
                    new Binding("BindingContext.ImageCommand", source: this));
                // This has no source, so it resolves against the Media item and passes that item's
                // image to the command.
                tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, nameof(Media.ImageSource));
                imageView.GestureRecognizers.Add(tapGesture);

                return imageView;
            });
        }
    }
}

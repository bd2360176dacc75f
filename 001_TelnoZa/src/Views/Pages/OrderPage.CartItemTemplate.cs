/*
 * Builds the row template for cart items on the order page: each item gets a swipe view holding a
 * fixed-size thumbnail beside a stack of name, total price, quantity and a remove button. All
 * bindings resolve against the cart item that is set as the row's binding context.
 */
using TelnoZa.Models;
using Xamarin.Forms;

namespace TelnoZa.Views.Pages
{
    public partial class OrderPage : ContentPage
    {
        private static DataTemplate CreateCartItemTemplate()
        {
            return new DataTemplate(() =>
            {
                var removeItem = new SwipeItem { Text = "Remove" };
                // Binding to "." passes the cart item itself as the command parameter, the same as
                // the remove button below.
                removeItem.SetBinding(SwipeItem.CommandParameterProperty, ".");

                var thumbnail = new Image { WidthRequest = 80, HeightRequest = 80, Aspect = Aspect.AspectFill };
                // The path walks variant, product and main picture, so a null link anywhere along
                // it leaves the image without a source.
                thumbnail.SetBinding(Image.SourceProperty, nameof(CartItem.Variant) + "." + nameof(Variant.Product) + "." + nameof(Product.MainPic) + "." + nameof(Media.ThumbnailSource));

                var priceLabel = new Label();
                // The {0:C} format shows the total in the current culture's currency.
                priceLabel.SetBinding(Label.TextProperty, nameof(CartItem.TotalPrice), stringFormat: "{0:C}");

                var nameLabel = new Label { FontAttributes = FontAttributes.Bold };
                nameLabel.SetBinding(Label.TextProperty, nameof(CartItem.Variant) + "." + nameof(Variant.Product) + "." + nameof(Product.Name));

                var quantityLabel = new Label();
                quantityLabel.SetBinding(Label.TextProperty, nameof(CartItem.Quantity));

                var removeButton = new Button { Text = "Remove" };
                removeButton.SetBinding(Button.CommandParameterProperty, ".");

                var details = new StackLayout
                {
                    Children = { nameLabel, priceLabel, quantityLabel, removeButton }
                };

                // The Auto column sizes to the 80-unit thumbnail, and the star column gives the
                // details all remaining width.
                var row = new Grid
                {
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = GridLength.Auto },
                        new ColumnDefinition { Width = GridLength.Star }
                    }
                };
                row.Children.Add(thumbnail, 0, 0);
                row.Children.Add(details, 1, 0);

                return new SwipeView
                {
                    RightItems = new SwipeItems { removeItem },
                    Content = row
                };
            });
        }
    }
}

/*
 * Builds one order item's view for the order page: a grid with a product thumbnail, total price,
 * product name, a quantity row and a comment button, all bound to the item as binding context.
 * LoadDataTemplate creates and wires the controls. FindResource and FindReference look up colors,
 * styles and named elements by walking parentValues. That field must therefore be set before
 * LoadDataTemplate runs. Tapping the grid and pressing the button each pass the bound item to a
 * command on the page's view model.
 */
namespace TelnoZa.Views.Pages {
    public partial class OrderPage : global::Xamarin.Forms.ContentPage {
        private sealed partial class OrderItemTemplate {
            /// <summary>
            /// Enclosing objects that FindResource and FindReference search, in array order; left
            /// null, both lookups throw from Enumerable.OfType.
            /// </summary>
            internal object[] parentValues;
            internal OrderPage root;

            internal object LoadDataTemplate() {
                var grid = new global::Xamarin.Forms.Grid();
                // Each call attaches a fresh name scope to the new grid, so every created item has
                // its own scope rather than sharing one.
                global::Xamarin.Forms.Internals.NameScope.SetNameScope(grid, new global::Xamarin.Forms.Internals.NameScope());
                grid.Padding = new global::Xamarin.Forms.Thickness(10d);
                grid.RowSpacing = 0d;
                grid.WidthRequest = 100d;
                // Row 0 is 150 units tall for the image, three auto rows size to the price, name
                // and quantity content, and row 4 is 40 units for the button; the Grid.SetRow
                // calls below use indices 0 to 4.
                grid.RowDefinitions = (global::Xamarin.Forms.RowDefinitionCollection)new global::Xamarin.Forms.RowDefinitionCollectionTypeConverter().ConvertFromInvariantString("150,auto,auto,auto,40");

                var tapGesture = new global::Xamarin.Forms.TapGestureRecognizer();
                // The command is read from the binding context of the element registered as "this"
                // in an enclosing name scope, not from the item itself.
                tapGesture.SetBinding(global::Xamarin.Forms.TapGestureRecognizer.CommandProperty, new global::Xamarin.Forms.Binding("BindingContext.GoToThingDetailCommand", source: FindReference("this")));
                // The "." path hands the whole bound order item to the command as its parameter.
                tapGesture.SetBinding(global::Xamarin.Forms.TapGestureRecognizer.CommandParameterProperty, new global::Xamarin.Forms.Binding("."));
                grid.GestureRecognizers.Add(tapGesture);

                var image = new global::FFImageLoading.Forms.CachedImage();
                global::Xamarin.Forms.Grid.SetRow(image, 0);
                // The same placeholder image is shown both while loading and when loading fails.
                image.SetValue(global::FFImageLoading.Forms.CachedImage.LoadingPlaceholderProperty, new global::FFImageLoading.Forms.ImageSourceConverter().ConvertFromInvariantString("ic_imageHolder"));
                image.SetValue(global::FFImageLoading.Forms.CachedImage.ErrorPlaceholderProperty, new global::FFImageLoading.Forms.ImageSourceConverter().ConvertFromInvariantString("ic_imageHolder"));
                image.SetBinding(global::FFImageLoading.Forms.CachedImage.SourceProperty, new global::Xamarin.Forms.Binding("Variant.Product.MainPic.ThumbnailSource"));
                image.SetValue(global::FFImageLoading.Forms.CachedImage.AspectProperty, global::Xamarin.Forms.Aspect.AspectFit);
                // Downsampling decodes the picture at the view's size instead of full resolution.
                image.SetValue(global::FFImageLoading.Forms.CachedImage.DownsampleToViewSizeProperty, true);
                grid.Children.Add(image);

                var priceLabel = new global::Xamarin.Forms.Label();
                global::Xamarin.Forms.Grid.SetRow(priceLabel, 1);
                // With TotalPrice of 250 the label shows "₴ 250".
                priceLabel.SetBinding(global::Xamarin.Forms.Label.TextProperty, new global::Xamarin.Forms.Binding("TotalPrice", stringFormat: "₴ {0}"));
                priceLabel.FontSize = 14d;
                // If the key is found neither in parentValues nor in application resources, the
                // application dictionary's indexer throws.
                priceLabel.TextColor = (global::Xamarin.Forms.Color)FindResource("PrimaryDarkColor");
                priceLabel.HorizontalOptions = global::Xamarin.Forms.LayoutOptions.Start;
                // Only this label takes its style as a dynamic resource, so it follows later
                // changes to that resource; the other labels keep the style found at build time.
                priceLabel.SetDynamicResource(global::Xamarin.Forms.VisualElement.StyleProperty, "PrimaryLabelStyle");
                grid.Children.Add(priceLabel);

                var nameLabel = new global::Xamarin.Forms.Label();
                global::Xamarin.Forms.Grid.SetRow(nameLabel, 2);
                nameLabel.SetBinding(global::Xamarin.Forms.Label.TextProperty, new global::Xamarin.Forms.Binding("Variant.Product.Name"));
                nameLabel.LineBreakMode = global::Xamarin.Forms.LineBreakMode.TailTruncation;
                nameLabel.FontSize = 12d;
                nameLabel.TextColor = (global::Xamarin.Forms.Color)FindResource("PrimaryDarkColor");
                nameLabel.HorizontalOptions = global::Xamarin.Forms.LayoutOptions.Start;
                nameLabel.Style = (global::Xamarin.Forms.Style)FindResource("PrimaryLabelStyle");
                grid.Children.Add(nameLabel);

                var quantityLayout = new global::Xamarin.Forms.StackLayout();
                global::Xamarin.Forms.Grid.SetRow(quantityLayout, 3);
                quantityLayout.Orientation = global::Xamarin.Forms.StackOrientation.Horizontal;
                quantityLayout.HorizontalOptions = global::Xamarin.Forms.LayoutOptions.FillAndExpand;

                var quantityCaptionLabel = new global::Xamarin.Forms.Label();
                // The translation is resolved once, with no service provider, when the item is
                // built.
                quantityCaptionLabel.Text = (string)((global::Xamarin.Forms.Xaml.IMarkupExtension)new global::TelnoZa.Extentions.TranslateExtension { Text = "MyOrders_Quantity" }).ProvideValue(null);
                quantityCaptionLabel.FontSize = 12d;
                quantityCaptionLabel.TextColor = (global::Xamarin.Forms.Color)FindResource("PrimaryDarkColor");
                // StartAndExpand here and EndAndExpand on the value label push the caption to the
                // left edge and the quantity to the right.
                quantityCaptionLabel.HorizontalOptions = global::Xamarin.Forms.LayoutOptions.StartAndExpand;
                quantityCaptionLabel.Style = (global::Xamarin.Forms.Style)FindResource("PrimaryLabelStyle");
                quantityLayout.Children.Add(quantityCaptionLabel);

                var quantityLabel = new global::Xamarin.Forms.Label();
                quantityLabel.SetBinding(global::Xamarin.Forms.Label.TextProperty, new global::Xamarin.Forms.Binding("Quantity"));
                quantityLabel.FontSize = 12d;
                quantityLabel.TextColor = (global::Xamarin.Forms.Color)FindResource("PrimaryDarkColor");
                quantityLabel.HorizontalOptions = global::Xamarin.Forms.LayoutOptions.EndAndExpand;
                quantityLabel.Style = (global::Xamarin.Forms.Style)FindResource("PrimaryLabelStyle");
                quantityLayout.Children.Add(quantityLabel);
                grid.Children.Add(quantityLayout);

                var commentButton = new global::Xamarin.Forms.Button();
                global::Xamarin.Forms.Grid.SetRow(commentButton, 4);
                commentButton.Margin = new global::Xamarin.Forms.Thickness(0d, 5d);
                commentButton.FontSize = 10d;
                commentButton.Padding = new global::Xamarin.Forms.Thickness(0d);
                // Read once from the localization resource, so the text does not change if the
                // culture changes later.
                commentButton.Text = global::TelnoZa.Localization.LocalizationResource.Button_LeaveAComment;
                // Finds the nearest ancestor whose binding context is an OrderPageViewModel and
                // uses that view model as the binding source, unlike the tap gesture, which goes
                // through a named element.
                var viewModelSource = new global::Xamarin.Forms.RelativeBindingSource(global::Xamarin.Forms.RelativeBindingSourceMode.FindAncestorBindingContext, typeof(global::TelnoZa.ViewModels.OrderPageViewModel));
                commentButton.SetBinding(global::Xamarin.Forms.Button.CommandProperty, new global::Xamarin.Forms.Binding("AddCommentCommand", source: viewModelSource));
                commentButton.SetBinding(global::Xamarin.Forms.Button.CommandParameterProperty, new global::Xamarin.Forms.Binding("."));
                commentButton.Style = (global::Xamarin.Forms.Style)FindResource("Button.BlackStyle");
                grid.Children.Add(commentButton);
                return grid;
            }

            /// <summary>
            /// Providers whose resources were never created are skipped. The first provider in
            /// parentValues holding the key wins. Example: if the second provider defines
            /// "PrimaryDarkColor", its value is returned and the application's entry is never read.
            /// </summary>
            private object FindResource(string key) {
                foreach (var provider in global::System.Linq.Enumerable.OfType<global::Xamarin.Forms.IResourcesProvider>(parentValues)) {
                    if (provider.IsResourcesCreated && provider.Resources.TryGetValue(key, out object value))
                        return value;
                }
                return global::Xamarin.Forms.Application.Current.Resources[key];
            }

            /// <summary>
            /// Returns the element from the first parent whose name scope knows the name. Parents
            /// without a scope are skipped through the null-conditional call, and null comes back
            /// if nothing matches.
            /// </summary>
            private object FindReference(string name) {
                foreach (var parent in global::System.Linq.Enumerable.OfType<global::Xamarin.Forms.BindableObject>(parentValues)) {
                    var scope = global::Xamarin.Forms.Internals.NameScope.GetNameScope(parent);
                    var element = scope?.FindByName(name);
                    if (element != null)
                        return element;
                }
                return null;
            }
        }
    }
}

/*
 * Builds, in code, the view tree for one comment in the comments list. LoadDataTemplate stacks
 * four parts: the comment body (date, name, purchase mark, text and a horizontal strip of photos),
 * an action row (likes, reply count, reply, separator, show/hide replies), a product card, and an
 * expander holding the replies above a divider. Display values bind to the item's own binding
 * context. Commands and the authorization flag bind to the nearest ancestor whose binding context
 * is a CommentsPageViewModel. The nested image and reply templates each receive a parent chain
 * built by WithParents, so their resource lookups search this item's containers before the chain
 * passed in here. Both parentValues and root must be set before LoadDataTemplate runs.
 */
using System.Collections.Generic;
using Xamarin.Forms;
using TelnoZa.Localization;
using TelnoZa.ViewModels;

namespace TelnoZa.Views.Pages
{
    public partial class CommentsPage : ContentPage
    {
        private sealed partial class CommentItemTemplate
        {
            /// <summary>
            /// Ordered chain of enclosing objects, innermost first. FindResource scans it in this
            /// order, and WithParents appends it after newer parents. It must be non-null before
            /// LoadDataTemplate runs, because both helpers read it.
            /// </summary>
            internal object[] parentValues;
            /// <summary>
            /// Not read here except to pass it on unchanged to the nested image and reply template
            /// loaders.
            /// </summary>
            internal CommentsPage root;

            /// <summary>
            /// Each call builds a new, independent tree and shares nothing with other calls except
            /// the two fields. Sections are added to itemLayout top to bottom, and that order is
            /// the on-screen order.
            /// </summary>
            internal object LoadDataTemplate()
            {
                // The bottom padding is zero, so the divider at the end of the item sits flush
                // with the next item.
                var itemLayout = new StackLayout
                {
                    Orientation = StackOrientation.Vertical,
                    Padding = new Thickness(15, 15, 15, 0),
                    Spacing = 6
                };

                // Author, date, purchase mark, text and photos
                var commentLayout = new StackLayout { Spacing = 6 };

                var dateLayout = new StackLayout { Orientation = StackOrientation.Horizontal };
                var dateLabel = new Label { FontSize = 12 };
                dateLabel.SetBinding(Label.TextProperty, new Binding("CreatedAtLabel"));
                // FindResource throws KeyNotFoundException if no parent and no application
                // resource holds the key. The cast throws if the stored value is not a Color.
                dateLabel.TextColor = (Color)FindResource("TextGrayColor");
                dateLayout.Children.Add(dateLabel);
                commentLayout.Children.Add(dateLayout);

                var nameLabel = new Label { FontFamily = "ProximaNovaBold" };
                nameLabel.SetBinding(Label.TextProperty, new Binding("Name"));
                commentLayout.Children.Add(nameLabel);

                var purchasedLayout = new StackLayout { Orientation = StackOrientation.Horizontal };
                // The whole purchase row, icon and text together, is hidden unless the item's
                // Bought is true.
                purchasedLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("Bought"));
                // The SVG comes from an embedded resource, parsed by the library converter from
                // its invariant string form.
                var purchasedIcon = new FFImageLoading.Svg.Forms.SvgCachedImage
                {
                    Source = (ImageSource)new FFImageLoading.Forms.ImageSourceConverter().ConvertFromInvariantString("resource://TelnoZa.Resources.Images.cart_check.svg"),
                    HeightRequest = 20,
                    VerticalOptions = LayoutOptions.Center,
                    WidthRequest = 20
                };
                purchasedLayout.Children.Add(purchasedIcon);
                var purchasedLabel = new Label
                {
                    Text = LocalizationResource.Comments_Purchased,
                    VerticalOptions = LayoutOptions.Center
                };
                purchasedLayout.Children.Add(purchasedLabel);
                commentLayout.Children.Add(purchasedLayout);

                var contentLabel = new Label();
                contentLabel.SetBinding(Label.TextProperty, new Binding("Content"));
                commentLayout.Children.Add(contentLabel);

                // A fixed 80-unit-high strip that scrolls horizontally. It is hidden when
                // HasImages is false even if Images still holds items.
                var imagesView = new CollectionView
                {
                    HeightRequest = 80,
                    SelectionMode = SelectionMode.None
                };
                imagesView.SetBinding(VisualElement.IsVisibleProperty, new Binding("HasImages"));
                imagesView.SetBinding(ItemsView.ItemsSourceProperty, new Binding("Images"));
                imagesView.ItemsLayout = new LinearItemsLayout(ItemsLayoutOrientation.Horizontal) { ItemSpacing = 20 };
                var imageTemplate = new DataTemplate();
                // The image template's chain is itself, the collection view, the comment layout,
                // the item layout, then this template's own parentValues. Its resource lookups try
                // them in that order.
                var imageTemplateLoader = new CommentTemplates.CommentImageTemplate
                {
                    parentValues = WithParents(imageTemplate, imagesView, commentLayout, itemLayout),
                    root = root
                };
                ((Xamarin.Forms.Internals.IDataTemplate)imageTemplate).LoadTemplate = imageTemplateLoader.LoadDataTemplate;
                imagesView.ItemTemplate = imageTemplate;
                commentLayout.Children.Add(imagesView);
                itemLayout.Children.Add(commentLayout);

                // Likes, reply count and reply actions
                var actionsLayout = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Spacing = 6
                };

                var likeLayout = new StackLayout
                {
                    WidthRequest = 55,
                    Orientation = StackOrientation.Horizontal,
                    Spacing = 3
                };
                // The command resolves on the page view model through ViewModelBinding. The "."
                // parameter passes the comment item itself, so the view model knows which comment
                // was tapped.
                likeLayout.SetBinding(Xamarin.CommunityToolkit.Effects.TouchEffect.CommandProperty, ViewModelBinding("LikeCommand"));
                likeLayout.SetBinding(Xamarin.CommunityToolkit.Effects.TouchEffect.CommandParameterProperty, new Binding("."));
                var likeImage = new Image { Source = "ic_heart_empty" };
                likeImage.Style = (Style)FindResource("ImageIcon");
                // While IsLiked matches the trigger value, the setter swaps in the filled heart.
                // When it stops matching, the image goes back to ic_heart_empty.
                var likedTrigger = new DataTrigger(typeof(Image))
                {
                    Binding = new Binding("IsLiked"),
                    Value = "true"
                };
                likedTrigger.Setters.Add(new Setter { Property = Image.SourceProperty, Value = ImageSource.FromFile("ic_heart") });
                likeImage.Triggers.Add(likedTrigger);
                likeLayout.Children.Add(likeImage);
                var likesLabel = new Label { VerticalOptions = LayoutOptions.Center };
                likesLabel.SetBinding(Label.TextProperty, new Binding("Likes"));
                likeLayout.Children.Add(likesLabel);
                actionsLayout.Children.Add(likeLayout);

                // FillAndExpand lets this block take the spare width, which pushes the reply,
                // separator and show labels to the right end of the row.
                var replyCountLayout = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Orientation = StackOrientation.Horizontal,
                    Spacing = 3
                };
                var replyCountImage = new Image { Source = "ic_bottom_comments" };
                replyCountImage.Style = (Style)FindResource("ImageIcon");
                replyCountLayout.Children.Add(replyCountImage);
                var replyCountLabel = new Label { VerticalOptions = LayoutOptions.Center };
                replyCountLabel.SetBinding(Label.TextProperty, new Binding("ReplyCount"));
                replyCountLayout.Children.Add(replyCountLabel);
                actionsLayout.Children.Add(replyCountLayout);

                // Shown only when the page view model's IsAuthorized is true. That flag is not
                // taken from the comment.
                var replyLabel = new Label { Text = LocalizationResource.Comments_Replay };
                replyLabel.SetBinding(VisualElement.IsVisibleProperty, ViewModelBinding("IsAuthorized"));
                replyLabel.SetBinding(Xamarin.CommunityToolkit.Effects.TouchEffect.CommandProperty, ViewModelBinding("ReplyCommand"));
                replyLabel.SetBinding(Xamarin.CommunityToolkit.Effects.TouchEffect.CommandParameterProperty, new Binding("."));
                replyLabel.VerticalOptions = LayoutOptions.Center;
                actionsLayout.Children.Add(replyLabel);

                var separatorLabel = new Label
                {
                    Text = "|",
                    VerticalOptions = LayoutOptions.Center
                };
                // AllTrueConverter combines the two bindings. For example, if the user is
                // authorized but HasReplies is false, the bar stays hidden together with the show
                // label while the reply label stays visible.
                var separatorVisibility = new MultiBinding
                {
                    Converter = (IMultiValueConverter)FindResource("AllTrueConverter")
                };
                separatorVisibility.Bindings.Add(ViewModelBinding("IsAuthorized"));
                separatorVisibility.Bindings.Add(new Binding("HasReplies"));
                separatorLabel.SetBinding(VisualElement.IsVisibleProperty, separatorVisibility);
                actionsLayout.Children.Add(separatorLabel);

                var showRepliesLabel = new Label { Text = LocalizationResource.Comments_Show };
                showRepliesLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("HasReplies"));
                showRepliesLabel.SetBinding(Xamarin.CommunityToolkit.Effects.TouchEffect.CommandProperty, ViewModelBinding("ExpandReplaysCommand"));
                showRepliesLabel.SetBinding(Xamarin.CommunityToolkit.Effects.TouchEffect.CommandParameterProperty, new Binding("."));
                showRepliesLabel.VerticalOptions = LayoutOptions.Center;
                showRepliesLabel.Style = (Style)FindResource("PrimaryBoldLabelStyle");
                // When Expand matches, the text changes to Comments_Hide. The same Expand property
                // drives the expander below, so the label text and the open state follow one
                // value.
                var expandedTrigger = new DataTrigger(typeof(Label))
                {
                    Binding = new Binding("Expand"),
                    Value = "true"
                };
                expandedTrigger.Setters.Add(new Setter { Property = Label.TextProperty, Value = LocalizationResource.Comments_Hide });
                showRepliesLabel.Triggers.Add(expandedTrigger);
                actionsLayout.Children.Add(showRepliesLabel);
                itemLayout.Children.Add(actionsLayout);

                // Product card of a reply to a product
                var productLayout = new StackLayout();
                // The card is hidden unless IsProductReply is true. Its tap opens the product with
                // the comment item as the parameter.
                productLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsProductReply"));
                productLayout.Orientation = StackOrientation.Horizontal;
                productLayout.Padding = new Thickness(0);
                productLayout.SetBinding(Xamarin.CommunityToolkit.Effects.TouchEffect.CommandProperty, ViewModelBinding("OpenProductCommand"));
                productLayout.SetBinding(Xamarin.CommunityToolkit.Effects.TouchEffect.CommandParameterProperty, new Binding("."));

                var productImage = new FFImageLoading.Forms.CachedImage
                {
                    HeightRequest = 80,
                    WidthRequest = 80,
                    DownsampleToViewSize = true,
                    Aspect = Aspect.AspectFill
                };
                productImage.SetBinding(FFImageLoading.Forms.CachedImage.SourceProperty, new Binding("ProductImage"));
                productLayout.Children.Add(productImage);

                var productInfoLayout = new StackLayout
                {
                    Orientation = StackOrientation.Vertical,
                    Spacing = 5
                };

                var replyToCommentLabel = new Label { Text = LocalizationResource.Comments_ReplyToComment };
                replyToCommentLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsProductReply"));
                replyToCommentLabel.TextColor = (Color)FindResource("TextGrayColor");
                productInfoLayout.Children.Add(replyToCommentLabel);

                var productNameLabel = new Label();
                productNameLabel.SetBinding(Label.TextProperty, new Binding("ProductName"));
                productNameLabel.MaxLines = 1;
                productNameLabel.LineBreakMode = LineBreakMode.TailTruncation;
                productInfoLayout.Children.Add(productNameLabel);

                var discountLayout = new StackLayout();
                // The red current price plus the struck-through old price appear only when
                // HasOldPrice is true. The plain price below binds the same flag through the
                // invBool converter.
                discountLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("HasOldPrice"));
                discountLayout.Orientation = StackOrientation.Horizontal;
                discountLayout.Spacing = 2;

                var discountPriceLabel = new Label();
                // The format puts the hryvnia sign before the bound value, for example 250 becomes
                // "₴ 250". The same format is used for the old price and the plain price.
                discountPriceLabel.SetBinding(Label.TextProperty, new Binding("ProductPrice", stringFormat: "₴ {0}"));
                discountPriceLabel.TextColor = Color.Red;
                discountPriceLabel.Style = (Style)FindResource("ProductPriceLabelStyle");
                discountLayout.Children.Add(discountPriceLabel);

                var oldPriceLabel = new Label
                {
                    HorizontalTextAlignment = TextAlignment.Start,
                    VerticalOptions = LayoutOptions.EndAndExpand,
                    TextDecorations = TextDecorations.Strikethrough
                };
                oldPriceLabel.SetBinding(Label.TextProperty, new Binding("ProductOldPrice", stringFormat: "₴ {0}"));
                oldPriceLabel.Style = (Style)FindResource("ProductPriceLabelStyle");
                discountLayout.Children.Add(oldPriceLabel);
                productInfoLayout.Children.Add(discountLayout);

                var priceLabel = new Label();
                priceLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("HasOldPrice", converter: (IValueConverter)FindResource("invBool")));
                priceLabel.HorizontalTextAlignment = TextAlignment.Start;
                priceLabel.VerticalOptions = LayoutOptions.EndAndExpand;
                priceLabel.SetBinding(Label.TextProperty, new Binding("ProductPrice", stringFormat: "₴ {0}"));
                priceLabel.Style = (Style)FindResource("ProductPriceLabelStyle");
                productInfoLayout.Children.Add(priceLabel);
                productLayout.Children.Add(productInfoLayout);
                itemLayout.Children.Add(productLayout);

                // Expandable replies and divider
                var repliesContainer = new StackLayout
                {
                    Padding = new Thickness(0),
                    Spacing = 0
                };

                // The open state is bound only to Expand. The header is a zero-height box, so
                // nothing in the item except that property opens or closes the replies.
                var repliesExpander = new Xamarin.CommunityToolkit.UI.Views.Expander();
                repliesExpander.SetBinding(Xamarin.CommunityToolkit.UI.Views.Expander.IsExpandedProperty, new Binding("Expand"));
                repliesExpander.Header = new BoxView { HeightRequest = 0 };

                var repliesContent = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Padding = new Thickness(0, 0, 0, 10)
                };
                var replyArrowImage = new Image { Source = "ic_reply_arrow" };
                replyArrowImage.Style = (Style)FindResource("ImageIcon");
                replyArrowImage.VerticalOptions = LayoutOptions.Start;
                repliesContent.Children.Add(replyArrowImage);

                var repliesLayout = new StackLayout { Padding = new Thickness(0, 5) };
                // BindableLayout creates one view per entry in Items through replyTemplate, and it
                // creates all of them at once instead of on scroll.
                repliesLayout.SetBinding(BindableLayout.ItemsSourceProperty, new Binding("Items"));
                var replyTemplate = new DataTemplate();
                // The reply template's chain runs from the template outward: layout, arrow row,
                // expander, container, item layout, then this template's own parents.
                var replyTemplateLoader = new CommentTemplates.ReplyTemplate
                {
                    parentValues = WithParents(replyTemplate, repliesLayout, repliesContent, repliesExpander, repliesContainer, itemLayout),
                    root = root
                };
                ((Xamarin.Forms.Internals.IDataTemplate)replyTemplate).LoadTemplate = replyTemplateLoader.LoadDataTemplate;
                BindableLayout.SetItemTemplate(repliesLayout, replyTemplate);
                repliesContent.Children.Add(repliesLayout);
                repliesExpander.Content = repliesContent;
                repliesContainer.Children.Add(repliesExpander);

                var divider = new BoxView();
                divider.Style = (Style)FindResource("Divider");
                repliesContainer.Children.Add(divider);
                itemLayout.Children.Add(repliesContainer);

                return itemLayout;
            }

            /// <summary>
            /// FindAncestorBindingContext walks up the visual tree to the first ancestor whose
            /// BindingContext is a CommentsPageViewModel. The binding resolves only after the item
            /// is attached under such an ancestor.
            /// </summary>
            private static Binding ViewModelBinding(string path)
            {
                return new Binding(path, source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(CommentsPageViewModel)));
            }

            /// <summary>
            /// Builds a new array with the given items first and parentValues after them, and
            /// leaves both inputs unchanged. For example, 4 items and 2 existing parents give 6
            /// entries: the items at 0–3 and the parents at 4–5.
            /// </summary>
            private object[] WithParents(params object[] items)
            {
                var values = new object[items.Length + parentValues.Length];
                items.CopyTo(values, 0);
                parentValues.CopyTo(values, items.Length);
                return values;
            }

            /// <summary>
            /// The first match in chain order wins, so an inner container's resource hides an outer
            /// one with the same key. Entries that are not VisualElements, such as DataTemplates,
            /// are skipped.
            /// </summary>
            private object FindResource(string key)
            {
                foreach (var parent in parentValues)
                {
                    if (parent is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out var value))
                        return value;
                }

                // This is the fallback after every parent misses. If Application.Current is null,
                // the lookup falls straight through to the exception.
                if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out var appValue))
                    return appValue;

                throw new KeyNotFoundException($"StaticResource not found for key {key}");
            }
        }
    }
}

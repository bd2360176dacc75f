/*
 * Builds the views for two item templates on the comments page: an 80-by-80 tappable image
 * thumbnail and a reply entry made of two stacked labels. Each class's LoadDataTemplate creates a
 * fresh view tree on every call and returns it untyped as object. The thumbnail binds its image to
 * the item itself. Its tap command comes from the page's view model, found by walking up the
 * visual tree, and the tapped item is passed back as the command parameter.
 */
using FFImageLoading;
using System;
using System.Collections.Concurrent;
using System.Runtime.CompilerServices;
using TelnoZa.ViewModels;
using Xamarin.CommunityToolkit.Effects;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace TelnoZa.Views.Pages {
    public partial class CommentsPage : ContentPage {
        sealed partial class CommentTemplates {
            internal sealed class CommentImageTemplate {
                internal object[] parentValues;
                internal CommentsPage root;

                public CommentImageTemplate() { }

                internal object LoadDataTemplate()
                {
                    var cachedImage = new global::FFImageLoading.Forms.CachedImage();
                    // Memory cache type keeps decoded thumbnails in memory only, not in the disk
                    // cache.
                    cachedImage.SetValue(global::FFImageLoading.Forms.CachedImage.CacheTypeProperty, global::FFImageLoading.Cache.CacheType.Memory);
                    cachedImage.SetValue(global::Xamarin.Forms.VisualElement.HeightRequestProperty, 80d);
                    cachedImage.SetValue(global::Xamarin.Forms.VisualElement.WidthRequestProperty, 80d);
                    cachedImage.SetValue(global::Xamarin.Forms.View.HorizontalOptionsProperty, global::Xamarin.Forms.LayoutOptions.Center);
                    cachedImage.SetValue(global::Xamarin.Forms.View.VerticalOptionsProperty, global::Xamarin.Forms.LayoutOptions.Center);
                    // Decoding at the 80-unit view size rather than full resolution saves memory;
                    // AspectFill then crops the image to fill the square.
                    cachedImage.SetValue(global::FFImageLoading.Forms.CachedImage.DownsampleToViewSizeProperty, true);
                    // The "." path makes each item itself the image source, for example a URI
                    // string.
                    cachedImage.SetBinding(global::FFImageLoading.Forms.CachedImage.SourceProperty, new Binding("."));
                    // The item's own binding context is only the image value and holds no command,
                    // so the binding walks up to the first ancestor whose BindingContext is a
                    // CommentsPageViewModel.
                    var relativeBindingSource = new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(CommentsPageViewModel));
                    cachedImage.SetBinding(TouchEffect.CommandProperty, new Binding("OpenImageCommand", source: relativeBindingSource));
                    // Passing the item tells the shared command which image was tapped.
                    cachedImage.SetBinding(TouchEffect.CommandParameterProperty, new Binding("."));
                    cachedImage.SetValue(global::FFImageLoading.Forms.CachedImage.AspectProperty, global::Xamarin.Forms.Aspect.AspectFill);
                    return cachedImage;
                }
            }
            internal sealed class ReplyTemplate {
                internal object[] parentValues;
                internal CommentsPage root;

                public ReplyTemplate() { }

                internal object LoadDataTemplate()
                {
                    var nameLabel = new global::Xamarin.Forms.Label();
                    var contentLabel = new global::Xamarin.Forms.Label();
                    var stackLayout = new global::Xamarin.Forms.StackLayout();
                    // Name and Content are looked up on the reply item at runtime; a missing
                    // property leaves the label empty rather than throwing.
                    nameLabel.SetBinding(global::Xamarin.Forms.Label.TextProperty, new Binding("Name"));
                    nameLabel.SetValue(global::Xamarin.Forms.View.HorizontalOptionsProperty, global::Xamarin.Forms.LayoutOptions.Start);
                    // A dynamic resource keeps tracking the style if the resource dictionary entry
                    // changes; an unknown key leaves the default style.
                    nameLabel.SetDynamicResource(global::Xamarin.Forms.VisualElement.StyleProperty, "PrimaryBoldLabelStyle");
                    stackLayout.Children.Add(nameLabel);
                    contentLabel.SetBinding(global::Xamarin.Forms.Label.TextProperty, new Binding("Content"));
                    // A StackLayout is vertical by default, so the order of the Add calls puts the
                    // name above the content.
                    stackLayout.Children.Add(contentLabel);
                    return stackLayout;
                }
            }
        }
    }
}

/*
 * Supplies the loaders behind App's lazily built list-item templates. InitializeComponent wraps
 * each loader's LoadDataTemplate in a DataTemplate, so Xamarin.Forms calls it whenever a row needs
 * a view, and each call returns a new view. The catalogue, recommendation and wishlist loaders get
 * their content from a template built by an App factory method. The three cart loaders create
 * their view directly and pass it through SaleCartItemTemplate.BindCartItemCommands.
 */
using TelnoZa.Views;

namespace TelnoZa
{
    public partial class App
    {
        /// <summary>What each template loader is handed: the app and the template's parents.</summary>
        private abstract class TemplateLoader
        {
            /// <summary>
            /// Set by InitializeComponent right after the loader is constructed.
            /// </summary>
            internal App root;
            /// <summary>
            /// Assigned only after the DataTemplate wrapping this loader exists, because that
            /// template is its first entry, followed by the resources and the app.
            /// </summary>
            internal object[] parentValues;
        }

        private sealed class DefaultCatalogueProductTemplate : TemplateLoader
        {
            internal object LoadDataTemplate() => CreateProductTemplate().CreateContent();
        }

        private sealed class DiscountedCatalogueProductTemplate : TemplateLoader
        {
            internal object LoadDataTemplate() => CreateDiscountedProductTemplate().CreateContent();
        }

        private sealed class DefaultRecommendationTemplate : TemplateLoader
        {
            internal object LoadDataTemplate() => CreateRecommendationTemplate().CreateContent();
        }

        private sealed class DiscountedRecommendationTemplate : TemplateLoader
        {
            internal object LoadDataTemplate() => CreateRecommendationProductTemplate().CreateContent();
        }

        private sealed class WishlistProductTemplate : TemplateLoader
        {
            internal object LoadDataTemplate() => CreateWishlistItemTemplate().CreateContent();
        }

        private sealed class WishlistSaleProductTemplate : TemplateLoader
        {
            internal object LoadDataTemplate() => CreateSaleWishlistItemTemplate().CreateContent();
        }

        private sealed class CartItemTemplate : TemplateLoader
        {
            /// <summary>
            /// Qualified as Views.CartItemView, which names the TelnoZa.Views type and not the
            /// Views.Controls.CartItemView that CartItemStyle targets.
            /// </summary>
            internal object LoadDataTemplate() => SaleCartItemTemplate.BindCartItemCommands(new Views.CartItemView());
        }

        private sealed class CartItemNotEnoughTemplate : TemplateLoader
        {
            internal object LoadDataTemplate() => SaleCartItemTemplate.BindCartItemCommands(new CartItemNotEnoughView());
        }

        private sealed class SaleCartItemNotEnoughTemplate : TemplateLoader
        {
            internal object LoadDataTemplate() => SaleCartItemTemplate.BindCartItemCommands(new SaleCartItemNotEnoughView());
        }
    }
}

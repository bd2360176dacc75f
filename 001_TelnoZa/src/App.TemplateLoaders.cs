using TelnoZa.Views;

namespace TelnoZa
{
    public partial class App
    {
        /// <summary>What each template loader is handed: the app and the template's parents.</summary>
        private abstract class TemplateLoader
        {
            internal App root;
            internal object[] parentValues;
        }

        private sealed class bf : TemplateLoader
        {
            internal object LoadDataTemplate() => CreateProductTemplate().CreateContent();
        }

        private sealed class bg : TemplateLoader
        {
            internal object LoadDataTemplate() => CreateDiscountedProductTemplate().CreateContent();
        }

        private sealed class bh : TemplateLoader
        {
            internal object LoadDataTemplate() => CreateRecommendationTemplate().CreateContent();
        }

        private sealed class bi : TemplateLoader
        {
            internal object LoadDataTemplate() => CreateRecommendationProductTemplate().CreateContent();
        }

        private sealed class bj : TemplateLoader
        {
            internal object LoadDataTemplate() => CreateWishlistItemTemplate().CreateContent();
        }

        private sealed class bk : TemplateLoader
        {
            internal object LoadDataTemplate() => CreateSaleWishlistItemTemplate().CreateContent();
        }

        private sealed class bl : TemplateLoader
        {
            internal object LoadDataTemplate() => SaleCartItemTemplate.BindCartItemCommands(new Views.CartItemView());
        }

        private sealed class bm : TemplateLoader
        {
            internal object LoadDataTemplate() => SaleCartItemTemplate.BindCartItemCommands(new CartItemNotEnoughView());
        }

        private sealed class bo : TemplateLoader
        {
            internal object LoadDataTemplate() => SaleCartItemTemplate.BindCartItemCommands(new SaleCartItemNotEnoughView());
        }
    }
}

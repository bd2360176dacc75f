using TelnoZa.Views;

namespace TelnoZa
{
    public partial class App
    {
        private sealed class bf
        {
            internal App root;
            internal object[] parentValues;

            internal object LoadDataTemplate() => CreateProductTemplate().CreateContent();
        }

        private sealed class bg
        {
            internal App root;
            internal object[] parentValues;

            internal object LoadDataTemplate() => CreateDiscountedProductTemplate().CreateContent();
        }

        private sealed class bh
        {
            internal App root;
            internal object[] parentValues;

            internal object LoadDataTemplate() => CreateRecommendationTemplate().CreateContent();
        }

        private sealed class bi
        {
            internal App root;
            internal object[] parentValues;

            internal object LoadDataTemplate() => CreateRecommendationProductTemplate().CreateContent();
        }

        private sealed class bj
        {
            internal App root;
            internal object[] parentValues;

            internal object LoadDataTemplate() => CreateWishlistItemTemplate().CreateContent();
        }

        private sealed class bk
        {
            internal App root;
            internal object[] parentValues;

            internal object LoadDataTemplate() => CreateSaleWishlistItemTemplate().CreateContent();
        }

        private sealed class bl
        {
            internal App root;
            internal object[] parentValues;

            internal object LoadDataTemplate() => SaleCartItemTemplate.BindCartItemCommands(new Views.CartItemView());
        }

        private sealed class bm
        {
            internal App root;
            internal object[] parentValues;

            internal object LoadDataTemplate() => SaleCartItemTemplate.BindCartItemCommands(new CartItemNotEnoughView());
        }

        private sealed class bo
        {
            internal App root;
            internal object[] parentValues;

            internal object LoadDataTemplate() => SaleCartItemTemplate.BindCartItemCommands(new SaleCartItemNotEnoughView());
        }
    }
}

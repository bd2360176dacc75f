/*
 * Holds two page names as string constants, each equal to its own identifier.
 */
namespace TelnoZa.Utils
{
    public static class PageNames
    {
        public const string SignUpPage = "SignUpPage";
        public const string CategoryProductsPage = "CategoryProductsPage";
    }
}

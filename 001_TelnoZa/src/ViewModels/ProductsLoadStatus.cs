/*
 * Product list load states; ProductsLoaded is 0, so it, not None, is the default.
 */
namespace TelnoZa.ViewModels
{
    public enum ProductsLoadStatus
    {
        ProductsLoaded,
        EmptyListLoaded,
        Failure,
        Loading,
        None
    }
}

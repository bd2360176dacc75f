/*
 * Hint kinds; None is last, so the default value is AddedToWishlist.
 */
namespace TelnoZa.Models
{
    public enum HintType
    {
        AddedToWishlist,
        RemovedFromWishlist,
        AddedToCart,
        None
    }
}

/*
 * Wishlist contract, with items fetched plain or with details. Adding takes a product id, but
 * removing takes the wishlist item id.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TelnoZa.Models;

namespace TelnoZa.Contracts
{
    public interface IWishlistService
    {
        Task<IEnumerable<WishlistItem>> GetWishlistItemsWithDetailsAsync();
        Task<IEnumerable<WishlistItem>> GetWishlistItemsAsync();
        Task AddProductToWishlistAsync(string productId);
        Task RemoveProductFromWishlistAsync(string itemId);
    }
}

/*
 * Applies the product rule to wishlist rows: the template depends on the PriceReduced flag of the
 * wrapped Product. It uses the two templates inherited from ProductTemplateSelector, and any input
 * that is not a WishlistItem throws.
 */
using System;

using Xamarin.Forms;

using TelnoZa.Models;

namespace TelnoZa.Views.DataTemplateSelectors
{
    public class WishlistItemTemplateSelector : ProductTemplateSelector
    {
        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            var wishlistItem = item as WishlistItem;

            if(!(item is WishlistItem))
            {
                throw new ArgumentException();
            }

            // The flag is read from the wrapped Product, not from the wishlist item itself.
            if(!wishlistItem.Product.PriceReduced)
            {
                return DefaultTemplate;
            }
            else
            {
                return DiscountedProductTemplate;
            }
        }
    }
}

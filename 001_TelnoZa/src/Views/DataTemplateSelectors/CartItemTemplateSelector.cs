/*
 * Picks a cart row template from two flags: whether the item's variant has a reduced price and
 * whether IsEnough holds. Discounted items use DiscountedProductTemplate or
 * DiscountedNotEnoughTemplate, and other items use DefaultTemplate or NotEnoughTemplate. The first
 * and third templates come from ProductTemplateSelector, whose Product check is not used here.
 */
using System;

using Xamarin.Forms;

using TelnoZa.Models;

namespace TelnoZa.Views.DataTemplateSelectors
{
    public class CartItemTemplateSelector : ProductTemplateSelector
    {
        public DataTemplate NotEnoughTemplate { get; set; }
        public DataTemplate DiscountedNotEnoughTemplate { get; set; }
        
        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            var cartItem = item as CartItem;

            if(cartItem == null)
            {
                // Anything that is not a CartItem, including null, is rejected and gets no
                // template.
                throw new ArgumentException();
            }
            
            if(cartItem.Variant.PriceReduced)
            {
                if(cartItem.IsEnough)
                {
                    return DiscountedProductTemplate;
                }
                else 
                {
                    return DiscountedNotEnoughTemplate;
                }
            }
            else
            {
                if(cartItem.IsEnough)
                {
                    return DefaultTemplate;
                }
                else 
                {
                    return NotEnoughTemplate;
                }
            }
        }
    }
}

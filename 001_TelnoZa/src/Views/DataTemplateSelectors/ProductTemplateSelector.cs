/*
 * Chooses DiscountedProductTemplate for a Product whose PriceReduced is set and DefaultTemplate
 * otherwise. Both templates are settable properties that the cart and wishlist selectors derived
 * from this class reuse.
 */
using System;

using Xamarin.Forms;

using TelnoZa.Models;

namespace TelnoZa.Views.DataTemplateSelectors
{
    public class ProductTemplateSelector : DataTemplateSelector
    {
        public DataTemplate DiscountedProductTemplate { get; set; }
        public DataTemplate DefaultTemplate { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            var product = item as Product;

            // A null item also fails the is test, so it throws ArgumentException instead of
            // reaching the PriceReduced check.
            if(!(item is Product))
            {
                throw new ArgumentException();
            }

            if(!product.PriceReduced)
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

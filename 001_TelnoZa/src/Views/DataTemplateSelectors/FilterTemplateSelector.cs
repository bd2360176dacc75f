/*
 * Gives PriceTemplate to a PriceFilter and DefaultTemplate to any other BaseFilter. An item that
 * is not a filter, including null, throws ArgumentException.
 */
using System;

using Xamarin.Forms;

using TelnoZa.Models;

namespace TelnoZa.Views.DataTemplateSelectors
{
    public class FilterTemplateSelector : DataTemplateSelector
    {
        public DataTemplate PriceTemplate  { get; set; }
        public DataTemplate DefaultTemplate  { get; set; }
        
        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            var filter = item as BaseFilter;
            
            if(!(item is BaseFilter))
            {
                throw new ArgumentException();
            }

            // The is test also matches subclasses of PriceFilter, so they share the price layout.
            if(filter is PriceFilter)
            {
                return PriceTemplate;
            }
            else
            {
                return DefaultTemplate;
            }
        }
    }
}

/*
 * Returns ImageTemplate for a cashback paragraph of the Image type and TextTemplate for a
 * paragraph of any other type. Null items and items that are not paragraphs throw.
 */
using System;

using Xamarin.Forms;

using TelnoZa.Models;

namespace TelnoZa.Views.DataTemplateSelectors
{
    public class CashbackPageItemParagraphTemplateSelector : DataTemplateSelector
    {
        public DataTemplate ImageTemplate { get; set; }
        public DataTemplate TextTemplate { get; set; }
        
        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            if (item == null)
            {
                throw new ArgumentNullException();
            }

            var paragraph = item as ICashbackPageItemParagraph;
            
            if(!(item is ICashbackPageItemParagraph))
            {
                throw new ArgumentException();
            }
            
            // Every paragraph type value other than Image falls to the text template.
            if(paragraph.Type != CashbackPageItemParagraphType.Image)
            {
                return TextTemplate;
            }
            else
            {
                return ImageTemplate;
            }
        }
    }
}

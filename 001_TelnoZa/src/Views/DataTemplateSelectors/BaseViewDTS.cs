/*
 * Chooses a category template. A Category whose Name equals the localized sale label gets
 * SaleCategoryView, and every other Category gets DefaultCategoryView. The chosen template
 * receives the container's binding context before it is returned. Anything that is not a Category
 * is looked up in an empty type map, so it ends with null.
 */
using System;
using System.Collections.Generic;

using Xamarin.Essentials;
using Xamarin.Forms;

using TelnoZa.Models;
using TelnoZa.Localization;

namespace TelnoZa.Views.DataTemplateSelectors
{
    public class BaseViewDTS : DataTemplateSelector
    {
        private Dictionary<Type, DataTemplate> Associations =
            new Dictionary<Type, DataTemplate>();
        private DataTemplate saleTemplate = new DataTemplate(typeof(SaleCategoryView));
        private DataTemplate categoryTemplate = new DataTemplate(typeof(DefaultCategoryView));

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
			try
			{
                DataTemplate template = null;

                Category category = item as Category;

                if (category != null)
                {
                    // If the localized string is null, the fallback makes only a category with an
                    // empty name match.
                    if (category.Name == (LocalizationResource.MainPage_Sale ?? ""))
                    {
                        template = saleTemplate;
                    }
                    else
                    {
                        template = categoryTemplate;
                    }
                }
                else
                {
                    // Nothing is added to this map, so a non-Category item gets a null template,
                    // and the SetValue below throws into the catch.
                    Associations.TryGetValue(item?.GetType(), out template);
                }

                template.SetValue(BaseContentView.ParrentBindingContextProperty, container.BindingContext);

				return template;
			}
			catch(Exception ex) 
			{ 
			}

            return null;
        }
    }
}

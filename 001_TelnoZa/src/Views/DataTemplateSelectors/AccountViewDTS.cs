/*
 * Picks row templates for an account list. The string "separator" gets a band 50 high in the
 * primary colour, "line" gets a light grey rule 1 high, and an AccountInfo gets AccountInfoView.
 * The chosen template receives the container's binding context through
 * ParrentBindingContextProperty before it is returned. Any other item leaves the template null,
 * the SetValue call then throws, and the catch returns null.
 */
using System;
using System.Collections.Generic;

using Xamarin.Forms;

using TelnoZa.Models;

namespace TelnoZa.Views.DataTemplateSelectors
{
    public class AccountViewDTS : DataTemplateSelector
    {
        /// <summary>
        /// Keyed by the item's exact runtime type, so a subclass of AccountInfo finds no entry.
        /// </summary>
        private Dictionary<Type, DataTemplate> Associations =
            new Dictionary<Type, DataTemplate>
                {
                    { typeof(AccountInfo), new DataTemplate(typeof(AccountInfoView)) }
                };
        /// <summary>
        /// The template is built once and reused, and each separator row gets a new Grid from
        /// GetSeparator.
        /// </summary>
        private DataTemplate separatorTemplate = new DataTemplate(GetSeparator);
        private DataTemplate lineTemplate = new DataTemplate(GetLine);

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
			try
			{
                DataTemplate template = null;

                if(item?.GetType() == typeof(string))
                {
                    string v = (string)item;

                    if(v == "separator")
                    {
                        template = separatorTemplate;
                    }
                    
                    if(v == "line")
                    {
                        template = lineTemplate;
                    }
                }
                else
                {
                    // For a null item the key is null, so TryGetValue throws
                    // ArgumentNullException, and the catch below handles it.
                    Associations.TryGetValue(item?.GetType(), out template);
                }

                // The shared template is changed on every call, so it holds the binding context of
                // the most recent container.
                template.SetValue(BaseContentView.ParrentBindingContextProperty, container.BindingContext);
                return template;
			}
			catch(Exception ex) 
			{ 
                return null;
			}
        }

        public static View GetSeparator()
        {
            var grid = new Grid();
            grid.HeightRequest = 50;
            grid.BackgroundColor = TelnoZa.CoreResources.Res.PrimaryColor;
            return grid;
        }
        
        public static View GetLine()
        {
            var grid = new Grid();
            grid.HeightRequest = 1;
            grid.BackgroundColor = Color.LightGray;
            return grid;
        }
    }
}

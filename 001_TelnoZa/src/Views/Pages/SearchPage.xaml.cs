/*
 * Page code-behind whose focus and unfocus handlers show and hide the XAML element named box, only
 * when running on iOS; on other platforms both handlers do nothing.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TelnoZa.Views.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SearchPage : ContentPage
    {
        public SearchPage()
        {
            // Must run before either handler, since it creates box from the XAML.
            InitializeComponent();
        }

        void OnFocus(Object ob, EventArgs args)
        {
            if (Device.RuntimePlatform == Device.iOS)
            {
                box.IsVisible = true;
            }
         }

        /// <summary>
        /// Undoes OnFocus, hiding box again on iOS.
        /// </summary>
        void OnUnfocus(Object ob, EventArgs args)
        {
            if (Device.RuntimePlatform == Device.iOS)
            {
                box.IsVisible = false;
            }
        }
    }
}

/*
 * Code-behind for a content page whose layout is compiled from XAML: the constructor builds it,
 * and a handler runs when an SvgImage's binding context changes, expecting a
 * CashbackPageItemImage.
 */
namespace TelnoZa.Views.Pages
{
    using System;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    using TelnoZa.ViewModels;
    using TelnoZa.Models;
    using TelnoZa.Views.Controls;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CashbackPage : ContentPage
    {
        public CashbackPage()
        {
            InitializeComponent();
        }

        void SvgImage_BindingContextChanged(object sender, EventArgs e)
        {
            // Events from any sender other than an SvgImage return at once.
            if (!(sender is SvgImage svgImage))
            {
                return;
            }

            _ = svgImage.BindingContext as CashbackPageItemImage;
        }
    }
}

/*
 * Code-behind for a CartItemView subclass; construction builds the children its XAML declares,
 * compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using TelnoZa.Models;
using TelnoZa.Views.Controls;

namespace TelnoZa.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SaleCartItemView : Controls.CartItemView
    {
        public SaleCartItemView()
        {
            InitializeComponent();
        }
    }
}

/*
 * Code-behind for a cart item view that derives from CartItemView.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using TelnoZa.Models;
using TelnoZa.Views.Controls;

namespace TelnoZa.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SaleCartItemNotEnoughView : Controls.CartItemView
    {
        public SaleCartItemNotEnoughView()
        {
            // Builds the XAML-declared children; named elements stay unset until this runs.
            InitializeComponent();
        }
    }
}

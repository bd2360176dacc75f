/*
 * Code-behind for a WishlistItemView subclass; constructing it builds the layout its compiled XAML
 * declares.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using TelnoZa.Resources;
using TelnoZa.Views.Controls;

namespace TelnoZa.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SaleWishlistItemView : Controls.WishlistItemView
    {
        public SaleWishlistItemView()
        {
            // Must run before any named XAML element is used.
            InitializeComponent();
        }
    }
}

/*
 * Adds XAML-defined content to the Controls.WishlistItemView base; the base is namespace-qualified
 * because an unqualified name would resolve to this same-named class.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using TelnoZa.Views.Controls;

namespace TelnoZa.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WishlistItemView : Controls.WishlistItemView
    {
        public WishlistItemView()
        {
            InitializeComponent();
        }
    }
}

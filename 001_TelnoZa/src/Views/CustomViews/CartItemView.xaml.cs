/*
 * Subclasses Controls.CartItemView and loads compiled XAML; the base is written with its namespace
 * because it has this class's name.
 */
using TelnoZa.Views.Controls;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace TelnoZa.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class CartItemView : Controls.CartItemView
    {
        public CartItemView()
		{
			InitializeComponent();
		}
	}
}

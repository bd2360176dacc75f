/*
 * Subclasses Controls.CartItemView and loads its own compiled XAML, so it inherits that base
 * type's members.
 */
using TelnoZa.Views.Controls;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace TelnoZa.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class CartItemNotEnoughView : Controls.CartItemView
	{
		public CartItemNotEnoughView()
		{
			InitializeComponent();
		}
	}
}

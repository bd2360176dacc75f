/*
 * Code-behind that builds a Xamarin.Forms page from its compiled XAML markup.
 */
using TelnoZa.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TelnoZa.Views.Pages
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class OrderPage : ContentPage
	{
		public OrderPage()
		{
			// Creates the XAML-declared controls; named elements stay null until this runs.
			InitializeComponent();
		}
	}
}

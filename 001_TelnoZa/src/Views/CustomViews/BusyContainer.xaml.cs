/*
 * Code-behind for a ContentView whose constructor only loads its compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TelnoZa.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class BusyContainer : ContentView
	{
        public BusyContainer()
		{
			InitializeComponent();
		}
    }
}

/*
 * Code-behind for a Xamarin.Forms page whose content comes entirely from its compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using TelnoZa.ViewModels;

namespace TelnoZa.Views.Pages
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NoveltiesPage : ContentPage
    {
        public NoveltiesPage()
        {
            // Builds the XAML-declared content; named elements are null until this call runs.
            InitializeComponent();
        }
    }
}

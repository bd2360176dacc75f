/*
 * Code-behind for a Xamarin.Forms content page whose layout is compiled from XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TelnoZa.Views.Pages
{

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LabeledFiltersPage : ContentPage
    {
        public LabeledFiltersPage()
        {
            // Builds the XAML-declared controls; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}

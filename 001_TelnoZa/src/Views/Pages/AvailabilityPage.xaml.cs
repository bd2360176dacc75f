/*
 * Xamarin.Forms page code-behind whose XAML layout is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using TelnoZa.Models;

namespace TelnoZa.Views.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AvailabilityPage : ContentPage
    {
        public AvailabilityPage()
        {
            // Creates the controls declared in XAML, so nothing can use them before this runs.
            InitializeComponent();
        }
    }
}

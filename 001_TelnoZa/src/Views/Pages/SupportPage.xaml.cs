/*
 * Code-behind for a Xamarin.Forms page whose compiled XAML supplies all its content.
 */
using DryIoc;
using Prism.DryIoc;
using Prism.Ioc;
using TelnoZa.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TelnoZa.Views.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SupportPage : ContentPage
    {
        public SupportPage()
        {
            // Builds the XAML-declared controls; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}

/*
 * Code-behind whose constructor only loads the view's XAML layout, which is compiled at build
 * time.
 */
using Rg.Plugins.Popup.Extensions;
using TelnoZa.Extentions;
using TelnoZa.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TelnoZa.Views.PopUps
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SortingPopup
    {
        public SortingPopup()
        {
            // Builds the XAML elements; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}

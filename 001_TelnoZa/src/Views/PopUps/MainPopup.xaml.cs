/*
 * Code-behind for a popup page whose content comes from compiled XAML; construction only loads
 * that markup.
 */
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Enums;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Color = Xamarin.Forms.Color;

namespace TelnoZa.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainPopup : PopupPage
    {
        public MainPopup()
        {
            // Builds the XAML-declared visual tree; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}

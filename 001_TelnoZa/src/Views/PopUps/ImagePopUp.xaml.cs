/*
 * A popup page whose layout is compiled from XAML; constructing it loads that markup and adds no
 * further behavior.
 */
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Enums;
using Rg.Plugins.Popup.Interfaces.Animations;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TelnoZa.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ImagePopUp : PopupPage
    {
        public ImagePopUp()
        {
            // Builds the controls declared in XAML, so none of them exist until this call returns.
            InitializeComponent();
        }
    }
}

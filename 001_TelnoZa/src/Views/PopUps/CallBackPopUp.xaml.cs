/*
 * Code-behind for a popup page whose layout comes entirely from its compiled XAML.
 */
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TelnoZa.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CallBackPopUp : PopupPage
    {
        public CallBackPopUp()
        {
            // Builds the XAML-declared content; without it the popup shows nothing.
            InitializeComponent();
        }
    }
}

/*
 * Code-behind for a popup page, built on the Rg.Plugins.Popup base page, with its layout compiled
 * from XAML.
 */
using Rg.Plugins.Popup.Pages;
using TelnoZa.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TelnoZa.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BuyOneClickPopUp: PopupPage
    {
        public BuyOneClickPopUp()
        {
            // Builds the XAML-declared layout, so named controls exist only after this call
            // returns.
            InitializeComponent();
        }
    }
}

/*
 * Popup page whose content is defined entirely in compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Pages;

namespace TelnoZa.Views.PopUps
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProductColorsPopup : PopupPage
    {
        public ProductColorsPopup()
        {
            // Loads the XAML-defined controls onto this page.
            InitializeComponent();
        }
    }
}

/*
 * Popup page whose error image file name comes from a per-language lookup plus an .svg suffix.
 */
using Rg.Plugins.Popup.Pages;
using TelnoZa.Extentions;
using Xamarin.Forms.Xaml;

namespace TelnoZa.Views.PopUps
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConnectionErrorPopUp : PopupPage
    {
        public ConnectionErrorPopUp()
        {
            InitializeComponent();
            // Must run after InitializeComponent, which creates errorImage from the XAML.
            errorImage.ImageName = "NoConnection".Localize() + ".svg";
        }
    }
}

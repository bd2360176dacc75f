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
            string imageName = "NoConnection".Localize();
            errorImage.ImageName = imageName + ".svg";
        }
    }
}

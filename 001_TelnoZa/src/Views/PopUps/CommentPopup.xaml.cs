/*
 * A popup page from the Rg.Plugins.Popup library whose constructor only loads its compiled XAML.
 */
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TelnoZa.Views.PopUps
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CommentPopup : PopupPage
    {
        public CommentPopup()
        {
            InitializeComponent();
        }
    }
}

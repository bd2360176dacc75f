/*
 * Code-behind for a popup page on the Rg.Plugins.Popup base; its layout comes entirely from
 * compiled XAML.
 */
using Rg.Plugins.Popup.Pages;
using TelnoZa.ViewModels;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using TelnoZa.Extentions;
using Prism.Navigation;
using TelnoZa.Models;

namespace TelnoZa.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PaymentMethodsPopUp : PopupPage
    {
        public PaymentMethodsPopUp()
        {
            // Builds the controls declared in the paired XAML; named elements stay null until this
            // runs.
            InitializeComponent();
        }
    }
}

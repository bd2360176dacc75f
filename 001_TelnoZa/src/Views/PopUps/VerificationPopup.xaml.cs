/*
 * Popup page that hands the hardware back button to the verification view model's back action when
 * that model is its binding context, otherwise falling back to default handling.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TelnoZa.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VerificationPopup : Rg.Plugins.Popup.Pages.PopupPage
    {
        public VerificationPopup()
        {
            InitializeComponent();
        }

        protected override bool OnBackButtonPressed()
        {
            if (BindingContext is ViewModels.VerificationPageViewModel viewModel)
            {
                viewModel.BackAsync(null);
                // Returning true marks the press as handled, so the base popup's own back handling
                // does not also run.
                return true;
            }

            return base.OnBackButtonPressed();
        }
    }
}

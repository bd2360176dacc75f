/*
 * Popup page that sends a hardware back press to the bound SizeVariantsPageViewModel's
 * BackCommand, falling back to default handling when no such view model is bound.
 */
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using TelnoZa.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TelnoZa.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ColorVariantsPopup : PopupPage
    {
        public ColorVariantsPopup()
        {
            InitializeComponent();
        }
        
        protected override bool OnBackButtonPressed()
        {
            var vm = BindingContext as SizeVariantsPageViewModel;
            if (vm == null)
            {
                return base.OnBackButtonPressed();
            }
            vm.BackCommand?.Execute(null);
            // Returning true marks the press handled even if BackCommand is null, so the default
            // back handling does not run.
            return true;
        }
    }
}

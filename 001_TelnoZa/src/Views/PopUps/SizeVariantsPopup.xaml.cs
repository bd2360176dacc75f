/*
 * A popup page that sends the hardware back press to its bound view model's back command, or uses
 * default handling when no such view model is bound.
 */
using Rg.Plugins.Popup.Pages;
using TelnoZa.ViewModels;
using Xamarin.Forms.Xaml;

namespace TelnoZa.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SizeVariantsPopup : PopupPage
    {
        public SizeVariantsPopup()
        {
            InitializeComponent();
        }

        protected override bool OnBackButtonPressed()
        {
            var vm = this.BindingContext as SizeVariantsPageViewModel;

            if (vm == null)
                return base.OnBackButtonPressed();

            vm.BackCommand?.Execute(null);
            // Returning true marks the press as handled, even when BackCommand is null.
            return true;
        }
    }
}

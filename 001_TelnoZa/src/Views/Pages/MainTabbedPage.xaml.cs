/*
 * Selects the fourth tab once the bound view model reports a language change, by listening to the
 * view model's change notifications and then detaching. When the selected tab is about to change
 * and the page shown in the tab being left is a CartPage, that page is popped without animation.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Prism.Common;
using TelnoZa.Views.Controls;
using TelnoZa.ViewModels;
using Prism.Mvvm;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using TabbedPage = Xamarin.Forms.TabbedPage;

namespace TelnoZa.Views.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainTabbedPage : ExtendedTabbedPage
    {
        public MainTabbedPage()
        {
            InitializeComponent();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            if (BindingContext is MainTabbedPageViewModel vm)
            {
                // Subscribes again on every binding-context change; the handler removes itself
                // only after IsLangChanged is seen true.
                vm.PropertyChanged += Vm_PropertyChanged;
            }
        }

        private void Vm_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (BindingContext is MainTabbedPageViewModel vm && vm.IsLangChanged)
            {
		        // Index 3 is the fourth child, so at least four tabs must exist.
		        CurrentPage = Children[3];
                vm.PropertyChanged -= Vm_PropertyChanged;
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            if (BindingContext is MainTabbedPageViewModel vm && vm.IsLangChanged)
            {
                vm.PropertyChanged -= Vm_PropertyChanged;
            }
        }

        protected override void OnPropertyChanging([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanging(propertyName);

            // Runs before CurrentIndex is updated, so CurrentIndex still points at the tab being
            // left.
            if (propertyName == nameof(CurrentIndex) && CurrentIndex >= 0 && Children?.Count >= CurrentIndex
                && PageUtilities.GetCurrentPage(Children[CurrentIndex]) is CartPage cartPage)
            {
                // The pop is not awaited, and passing false turns off the animation.
                cartPage.Navigation.PopAsync(false);
            }
        }
    }
}

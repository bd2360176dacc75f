/*
 * Forwards entry and picker changes to the bound UserInfoPageViewModel's UserChanged, ignoring
 * events while the binding context is another type or null; an unfocused picker is also hidden.
 */
using System;
using TelnoZa.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TelnoZa.Views.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UserInfoPage : ContentPage
    {
        public UserInfoPage()
        {
            InitializeComponent();
        }

        private void Entry_TextChanged(object sender, EventArgs e)
        {
            if (BindingContext is not UserInfoPageViewModel vm) return;
            vm.UserChanged();
        }

        private void Picker_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (BindingContext is not UserInfoPageViewModel vm) return;
            vm.UserChanged();
        }

        private void Picker_Unfocused(object sender, EventArgs e)
        {
            if (BindingContext is not UserInfoPageViewModel vm || sender is not VisualElement ve) return;
            // Hides whichever element raised the event, so any picker wired to this handler hides
            // itself.
            ve.IsVisible = false;
            vm.UserChanged();
        }
    }
}

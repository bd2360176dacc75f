/*
 * Code-behind for a XAML-defined content page; its layout is compiled ahead of time.
 */
namespace TelnoZa.Views.Pages {


    [global::Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class PasswordPage : global::Xamarin.Forms.ContentPage {

        public PasswordPage() {
            // Builds the page's controls from its XAML, so it must run before they're used.
            this.InitializeComponent();
        }
    }
}

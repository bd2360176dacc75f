/*
 * Code-behind for a Xamarin.Forms page whose XAML is compiled at build time.
 */
using Xamarin.Forms.Xaml;

namespace TelnoZa.Views.Pages {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MyOrdersPage : Xamarin.Forms.ContentPage {
        public MyOrdersPage() {
            // Builds the controls declared in the page's XAML.
            this.InitializeComponent();
        }
    }
}

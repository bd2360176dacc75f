/*
 * Code-behind for a Xamarin.Forms page whose content is declared in XAML.
 */
namespace TelnoZa.Views.Pages {
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    
    
    public partial class SearchResultProductsPage : ContentPage {

        public SearchResultProductsPage() {
            // Loads the XAML-declared controls, so named elements are usable only after this call.
            this.InitializeComponent();
        }
    }
}

/*
 * Code-behind for a XAML-defined content page; its constructor just loads the markup layout.
 */
namespace TelnoZa.Views.Pages
{
    using Xamarin.Forms;
    using Xamarin.Forms.Internals;
    using Xamarin.Forms.Xaml;

    [XamlFilePath("Views/Pages/CustomLabeledProductsPage.xaml")]
    public partial class CustomLabeledProductsPage : ContentPage
    {
        public CustomLabeledProductsPage()
        {
            // Builds the page's controls from its XAML.
            InitializeComponent();
        }
    }
}

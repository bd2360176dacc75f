/*
 * Code-behind for a content page; the constructor only builds its XAML layout.
 */
namespace TelnoZa.Views.Pages
{
    using Xamarin.Forms;

    public partial class CategoryProductsPage : ContentPage
    {
        public CategoryProductsPage()
        {
            InitializeComponent();
        }
    }
}

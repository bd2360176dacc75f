/*
 * Code-behind for a Grid-derived view; its constructor builds the children declared in compiled
 * XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using TelnoZa.Views.Pages;

namespace TelnoZa.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SaleCategoryView : Grid
    {
        public SaleCategoryView()
        {
            InitializeComponent();
        }
    }
}

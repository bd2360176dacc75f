/*
 * Code-behind for a XAML-defined view based on BaseProductView, whose markup is compiled at build
 * time.
 */
using TelnoZa.Views.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TelnoZa.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DiscountedProductView : BaseProductView
    {
        public DiscountedProductView()
        {
            // Builds the controls declared in the XAML; named elements stay null until this call
            // runs.
            InitializeComponent();
        }
    }
}

/*
 * Code-behind for a sale page that only builds its XAML-declared layout.
 */
using TelnoZa.Views.Controls;

namespace TelnoZa.Views.Pages
{
    public partial class SalePage : ExtendedContentPage
    {
        public SalePage()
        {
            InitializeComponent();
        }
    }
}

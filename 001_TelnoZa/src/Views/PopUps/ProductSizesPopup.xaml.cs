/*
 * A popup page whose content comes from its XAML markup, with no logic of its own.
 */
using Rg.Plugins.Popup.Pages;
using TelnoZa.Models;
using TelnoZa.ViewModels;
using Xamarin.Forms;

namespace TelnoZa.Views.PopUps
{
    public partial class ProductSizesPopup : PopupPage
    {
        public ProductSizesPopup()
        {
            // Loads the XAML layout; named elements stay null until it runs.
            InitializeComponent();
        }
    }
}

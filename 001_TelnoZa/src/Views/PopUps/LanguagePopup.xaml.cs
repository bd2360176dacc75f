/*
 * Popup page whose constructor only loads its XAML-declared layout.
 */
using Rg.Plugins.Popup.Pages;

namespace TelnoZa.Views.PopUps
{
    public partial class LanguagePopup : PopupPage
	{
		public LanguagePopup()
		{
			// Named XAML elements stay null until this call runs.
			InitializeComponent();
        }
	}
}

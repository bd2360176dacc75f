using Rg.Plugins.Popup.Pages;
using TelnoZa.Helpers;

namespace TelnoZa.Views.PopUps
{
    public partial class LanguagePopup : PopupPage
	{
		public LanguagePopup()
		{
			InitializeComponent();
        }
	}
}

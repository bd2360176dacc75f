/*
 * Declares a Xamarin.Forms content page whose constructor only loads its XAML-defined layout.
 */
using FFImageLoading.Forms;
using TelnoZa.ViewModels;
using Xamarin.Forms;

namespace TelnoZa.Views.Pages
{
	public partial class CommentsPage : ContentPage
	{
		private ContentPage This;
		private RefreshView CommentsRefreshView;
		private CollectionView CommentsCollection;

		public CommentsPage()
		{
			// Builds the page from its XAML markup before the page is shown.
			InitializeComponent();
		}
	}
}

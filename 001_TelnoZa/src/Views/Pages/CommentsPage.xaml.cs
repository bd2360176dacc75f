using FFImageLoading.Forms;
using TelnoZa.ViewModels;
using Xamarin.Forms;

namespace TelnoZa.Views.Pages
{
	public partial class CommentsPage : ContentPage
	{
		private ContentPage This;
		private RefreshView CartRefreshView;
		private CollectionView CartCollection;

		public CommentsPage()
		{
			InitializeComponent();
		}
	}
}

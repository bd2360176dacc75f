using FFImageLoading.Forms;
using TelnoZa.Animations;
using TelnoZa.ViewModels;
using TelnoZa.Views.Base;
using Xamarin.Forms;

namespace TelnoZa.Views.Pages
{
	public partial class CommentsPage : ContentPage
	{
		private ContentPage This;
		private RefreshView CartRefreshView;
		private CollectionView CartCollection;

		private void InitializeComponent()
		{
			This = this;

			var backButtonView = new BackButtonView();
			backButtonView.SetBinding(BackButtonView.ShowBackButtonProperty, nameof(CommentsPageViewModel.ShowBackButton));
			backButtonView.SetBinding(BackButtonView.BackCommandProperty, nameof(CommentsPageViewModel.BackCommand));

			var cartIconView = new CartIconView();
			cartIconView.SetBinding(CartIconView.ClickedCommandProperty, nameof(CommentsPageViewModel.GoToCartCommand));

			var header = new Grid
			{
				ColumnDefinitions =
				{
					new ColumnDefinition { Width = GridLength.Auto },
					new ColumnDefinition { Width = GridLength.Star },
					new ColumnDefinition { Width = GridLength.Auto }
				}
			};
			header.Children.Add(backButtonView, 0, 0);
			header.Children.Add(cartIconView, 2, 0);

			var noRepliesImage = new CachedImage();
			noRepliesImage.SetBinding(CachedImage.SourceProperty, nameof(CommentsPageViewModel.NoRepliesImage));

			CartCollection = new CollectionView { EmptyView = noRepliesImage };
			CartCollection.SetBinding(ItemsView.ItemsSourceProperty, nameof(CommentsPageViewModel.Comments));
			CartCollection.SetBinding(ReachItemsView.ReachItemCommandProperty, nameof(CommentsPageViewModel.LoadMoreCommand));

			CartRefreshView = new RefreshView { Content = CartCollection };
			CartRefreshView.SetBinding(RefreshView.IsRefreshingProperty, nameof(CommentsPageViewModel.IsRefreshing));
			CartRefreshView.SetBinding(RefreshView.CommandProperty, nameof(CommentsPageViewModel.RefreshCommand));

			var loaderLayout = new LoaderLayout();
			loaderLayout.SetBinding(LoaderLayout.IsLoadingProperty, nameof(CommentsPageViewModel.IsBusy));

			SetBinding(AddCommentCommandProperty, nameof(CommentsPageViewModel.AddCommentsCommand));

			var root = new Grid
			{
				RowDefinitions =
				{
					new RowDefinition { Height = GridLength.Auto },
					new RowDefinition { Height = GridLength.Star }
				}
			};
			root.Children.Add(header, 0, 0);
			root.Children.Add(CartRefreshView, 0, 1);
			root.Children.Add(loaderLayout, 0, 0);
			Grid.SetRowSpan(loaderLayout, 2);

			Content = root;
		}
	}
}

using System;

using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

using TelnoZa.Localization;
using TelnoZa.ViewModels;
using TelnoZa.Views.Controls;

namespace TelnoZa.Views.Pages
{
    public partial class CommentsPage : ContentPage
    {
        private void InitializeComponent()
        {
            This = this;
            BackgroundColor = (Color)FindResource("PrimaryColor");

            var grid = new Grid
            {
                RowDefinitions = new RowDefinitionCollection
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Star }
                }
            };

            var backImage = new Image { Source = "ic_navigate_before.png" };
            backImage.SetBinding(IsVisibleProperty, "ShowBackButton");
            var backTap = new TapGestureRecognizer();
            backTap.SetBinding(TapGestureRecognizer.CommandProperty, "BackCommand");
            backImage.GestureRecognizers.Add(backTap);

            var cartImage = new Image { Source = "ic_bottom_basket.png" };
            var cartTap = new TapGestureRecognizer();
            cartTap.SetBinding(TapGestureRecognizer.CommandProperty, "GoToCartCommand");
            cartImage.GestureRecognizers.Add(cartTap);

            var navigationBar = new NavigationBar();
            Grid.SetRow(navigationBar, 0);
            navigationBar.SetValue(NavigationBar.TitleProperty, LocalizationResource.Comments_Title);
            navigationBar.TitleColor = (Color)FindResource("PrimaryDarkColor");
            navigationBar.BackgroundColor = (Color)FindResource("PrimaryColor");
            navigationBar.LeftView = backImage;
            navigationBar.RightView = cartImage;
            grid.Children.Add(navigationBar);

            CommentsRefreshView = new RefreshView();
            Grid.SetRow(CommentsRefreshView, 1);
            CommentsRefreshView.SetBinding(RefreshView.IsRefreshingProperty, "IsRefreshing");
            CommentsRefreshView.SetBinding(RefreshView.CommandProperty, "RefreshCommand");

            CommentsCollection = new CollectionView
            {
                ItemSizingStrategy = ItemSizingStrategy.MeasureAllItems,
                SelectionMode = SelectionMode.None,
                RemainingItemsThreshold = 2,
                ItemsUpdatingScrollMode = ItemsUpdatingScrollMode.KeepScrollOffset
            };
            CommentsCollection.SetBinding(ItemsView.ItemsSourceProperty, "Comments");
            CommentsCollection.SetBinding(ItemsView.RemainingItemsThresholdReachedCommandProperty, "LoadMoreCommand");
            CommentsCollection.ItemTemplate = new DataTemplate(new CommentItemTemplate { root = this, parentValues = new object[] { CommentsCollection, CommentsRefreshView, grid, this } }.LoadDataTemplate);

            var emptyImage = new Image { Aspect = Aspect.AspectFit };
            emptyImage.SetBinding(Image.SourceProperty, "NoRepliesImage");
            var emptyVisibility = new MultiBinding { Converter = (IMultiValueConverter)FindResource("AllTrueConverter") };
            emptyVisibility.Bindings.Add(new Binding("IsRefreshing", converter: (IValueConverter)FindResource("invBool")));
            emptyVisibility.Bindings.Add(new Binding("IsInitialized"));
            emptyImage.SetBinding(IsVisibleProperty, emptyVisibility);
            CommentsCollection.EmptyView = emptyImage;

            CommentsCollection.Footer = new StackLayout { HeightRequest = 64 };

            CommentsRefreshView.Content = CommentsCollection;
            grid.Children.Add(CommentsRefreshView);

            var busyIndicator = new ActivityIndicator
            {
                Color = Color.Black,
                Margin = new Thickness(10),
                HeightRequest = 40,
                WidthRequest = 40,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Start
            };
            Grid.SetRow(busyIndicator, 1);
            busyIndicator.SetBinding(ActivityIndicator.IsRunningProperty, "IsBusy");
            var busyVisibility = new MultiBinding { Converter = (IMultiValueConverter)FindResource("AllTrueConverter") };
            busyVisibility.Bindings.Add(new Binding("IsBusy"));
            busyVisibility.Bindings.Add(new Binding("IsRefreshing", converter: (IValueConverter)FindResource("invBool")));
            busyIndicator.SetBinding(IsVisibleProperty, busyVisibility);
            grid.Children.Add(busyIndicator);

            var shadowImage = new Image { Style = (Style)FindResource("ShadowImage") };
            Grid.SetRow(shadowImage, 1);
            grid.Children.Add(shadowImage);

            var addCommentButton = new Button
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.End,
                Margin = new Thickness(10),
                FontSize = 18,
                Text = LocalizationResource.Button_LeaveAComment
            };
            Grid.SetRow(addCommentButton, 1);
            addCommentButton.SetBinding(Button.CommandProperty, "AddCommentsCommand");
            addCommentButton.Style = (Style)FindResource("Button.BlackStyle");
            grid.Children.Add(addCommentButton);

            Content = grid;
        }

        private object FindResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            return Application.Current.Resources[key];
        }
    }
}

/*
 * Lets a tap on a bookmark's color run the view model's color command, with the popup's vertical
 * position computed from the tapped element. The page sets its tap handler into a
 * one-way-to-source command, so the XAML binding receives the command instead of supplying one. On
 * a tap it animates the collection's height to the tapped row's container, scrolls the item to the
 * top, awaits the command and then animates back to the full height captured on the first size
 * change.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Input;
using Prism.Ioc;
using TelnoZa.Contracts;
using TelnoZa.Models;
using TelnoZa.ViewModels;
using TelnoZa.Views.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TelnoZa.Views.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BookmarksPage
    {
        public static readonly BindableProperty ColorCommandProperty =
            BindableProperty.Create(nameof(ColorCommand), typeof(ICommand), typeof(BookmarksPage), null, BindingMode.OneWayToSource);
        public ICommand ColorCommand
        {
            get => (ICommand)GetValue(ColorCommandProperty);
            set => SetValue(ColorCommandProperty, value);
        }
        private const string WishlistAnimation = "wishlist_animation";
        private const uint WishlistAnimationDuration = 300;
        private double _wishlistViewMaxHeight;
        private TelnoZa.Contracts.IViewHelper _viewHelper;
        /// <summary>
        /// Resolved from the Prism container on first use, then cached in the backing field.
        /// </summary>
        private IViewHelper ViewHelper => _viewHelper ?? (_viewHelper = Prism.PrismApplicationBase.Current.Container.Resolve<IViewHelper>());

        public BookmarksPage()
        {
            InitializeComponent();
            ColorCommand = new Command<CollectionItemClickedParameter<WishlistItem>>(OnColorTapped);
        }

        public async void OnColorTapped(CollectionItemClickedParameter<WishlistItem> parameter)
        {
            // Taps are ignored unless the binding context is the expected view model and it is
            // neither busy nor loading.
            if (!(BindingContext is BookmarksPageViewModel bookmarksPageViewModel) ||
                bookmarksPageViewModel.IsBusy ||
                bookmarksPageViewModel.IsLoading)
            {
                return;
            }

            var sender = parameter.Sender;
            var item = parameter.Item;

            var currentLabel = sender.Parent as View;
            var currentStackLayout = currentLabel.Parent as StackLayout;
            var point = ViewHelper.GetCoordinatesOnView(sender);
            var collectionPoint = ViewHelper.GetCoordinatesOnScreen(Collection);
            // Adds the Y offset, within the stack layout, of the child that contains the sender.
            foreach (var x in currentStackLayout.Children)
            {
                if (x == sender.Parent)
                {
                    point.Y = point.Y + x.Y;
                    break;
                }
            }

            // Shifts the point by the collection's screen Y and the sender's height, placing the
            // popup just below the tapped element; e.g. 50 + 120 + 20 = 190.
            point.Y += collectionPoint.Y + sender.Height;
            var viewHeight = (currentStackLayout.Parent as View).Height;

            Application.Current.Resources["ColorPopupTop"] = point.Y;

            ScrollToTop(item, viewHeight, Collection);

            await bookmarksPageViewModel.ColorCommand.ExecuteAsync(item);

            // Both animations share this name, so this stops a resize still running from
            // ScrollToTop before the height is restored.
            Collection.AbortAnimation(WishlistAnimation);

            var animation = new Animation();
            animation.Add(0, 1, new Animation(v => Collection.HeightRequest = v, Collection.HeightRequest, _wishlistViewMaxHeight));
            animation.Commit(Collection, WishlistAnimation, 16, WishlistAnimationDuration);
        }
        
        /// <summary>
        /// The scroll runs in the finished callback, so it happens only after the height animation
        /// ends.
        /// </summary>
        private void ScrollToTop(object args, double viewHeight, CollectionView collectionView)
        {
            var animation = new Animation();
            animation.Add(0, 1,
                new Animation(v => collectionView.HeightRequest = v, collectionView.HeightRequest, viewHeight));
            animation.Commit(collectionView, WishlistAnimation, 16, WishlistAnimationDuration, null, (v, c) =>
            {
                collectionView.ScrollTo(args, null, ScrollToPosition.Start);
            });
        }


        /// <summary>
        /// Captures the first positive height as the full height and then detaches, so this runs
        /// once; pinning HeightRequest and top alignment gives later animations an explicit
        /// starting height.
        /// </summary>
        private void WishlistView_OnCollectionViewSizeChanged(object sender, EventArgs e)
        {
            if (!(sender is CollectionView collectionView))
            {
                return;
            }

            if (collectionView.Height <= 0) return;

            collectionView.SizeChanged -= WishlistView_OnCollectionViewSizeChanged;
            _wishlistViewMaxHeight = collectionView.Height;
            collectionView.HeightRequest = _wishlistViewMaxHeight;
            collectionView.VerticalOptions = LayoutOptions.Start;
        }
    }
}

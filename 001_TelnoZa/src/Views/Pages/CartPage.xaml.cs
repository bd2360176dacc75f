/*
 * Code-behind for the cart page that positions selection popups and resizes the cart list around
 * them. Each of the three item commands records where its popup should appear in an application
 * resource and then runs the matching view-model command. The page follows the view model's
 * popup-opened and popup-closed events. When a popup opens, the list animates to a smaller height
 * and scrolls the chosen item to the top; when it closes, the list grows back to the refresh
 * view's height.
 */
using System;
using System.Windows.Input;
using Prism;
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
	public partial class CartPage : ContentPage
	{
		/// <summary>
		/// Resolved from the Prism container in the constructor; it supplies the coordinates that
		/// popup positions are built from.
		/// </summary>
		private readonly IViewHelper ViewHelper;

		private double _maxHeight;
		/// <summary>
		/// Each tap handler writes this before running its view-model command, and the popup-opened
		/// handler reads it later. A tap must therefore come before the open event for the shrink
		/// to use the right height.
		/// </summary>
		private double _minimizedCollectionHeight;

		public static readonly BindableProperty ColorCommandProperty =
			BindableProperty.Create(
				nameof(ColorCommand),
				typeof(ICommand),
				typeof(CartPage),
				default(ICommand),
				BindingMode.OneWay);

		public static readonly BindableProperty SizeCommandProperty =
			BindableProperty.Create(
				nameof(SizeCommand),
				typeof(ICommand),
				typeof(CartPage),
				default(ICommand),
				BindingMode.OneWay);

		public static readonly BindableProperty QuantityCommandProperty =
			BindableProperty.Create(
				nameof(QuantityCommand),
				typeof(ICommand),
				typeof(CartPage),
				default(ICommand),
				BindingMode.OneWay);

		public ICommand ColorCommand
		{
			get => (ICommand)GetValue(ColorCommandProperty);
			set => SetValue(ColorCommandProperty, value);
		}

		public ICommand SizeCommand
		{
			get => (ICommand)GetValue(SizeCommandProperty);
			set => SetValue(SizeCommandProperty, value);
		}

		public ICommand QuantityCommand
		{
			get => (ICommand)GetValue(QuantityCommandProperty);
			set => SetValue(QuantityCommandProperty, value);
		}

		/// <summary>
		/// Length of both height animations, in milliseconds, as LayoutTo expects.
		/// </summary>
		private uint Duration { get; set; } = 300u;

		public CartPage()
		{
			InitializeComponent();

			ViewHelper = PrismApplicationBase.Current.Container.Resolve<IViewHelper>();

			ColorCommand = new Command<CollectionItemClickedParameter<CartItem>>(OnColorTapped);
			SizeCommand = new Command<CollectionItemClickedParameter<CartItem>>(OnSizeTapped);
			QuantityCommand = new Command<CollectionItemClickedParameter<CartItem>>(OnQuantityTapped);
		}

		/// <summary>
		/// This runs before BindingContext is replaced, so the old view model can still be reached
		/// to detach its handlers. OnBindingContextChanged then attaches them to the new one, so
		/// handlers do not pile up across context changes.
		/// </summary>
		protected override void OnPropertyChanging([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
		{
			base.OnPropertyChanging(propertyName);

			if (propertyName == nameof(BindingContext))
			{
				OnBindingContextChanging();
			}
		}

		private void OnBindingContextChanging()
		{
			var vm = BindingContext as CartPageViewModel;
			if (vm != null)
			{
				vm.OnSelectionPopupOpened -= VM_OnSelectionPopupOpened;
				vm.OnSelectionPopupClosed -= VM_OnSelectionPopupClosed;
			}
		}

		protected override void OnBindingContextChanged()
		{
			base.OnBindingContextChanged();

			var vm = BindingContext as CartPageViewModel;
			if (vm != null)
			{
				vm.OnSelectionPopupOpened += VM_OnSelectionPopupOpened;
				vm.OnSelectionPopupClosed += VM_OnSelectionPopupClosed;
			}
		}

		private void VM_OnSelectionPopupClosed(object sender, EventArgs e)
		{
			RestoreCollectionHeight();
		}

		private void VM_OnSelectionPopupOpened(object sender, Xamarin.Forms.Internals.EventArg<CartItem> e)
		{
			ScrollToTop(e.Data, _minimizedCollectionHeight);
		}

		private void OnCollectionViewSizeChanged(object sender, EventArgs e)
		{
			// The list reports zero height until it is laid out, so this waits for a real height.
			// The handler then detaches itself, so the height is captured only once.
			if (CartCollection.Height <= 0)
			{
				return;
			}

			CartCollection.SizeChanged -= OnCollectionViewSizeChanged;

			_maxHeight = CartCollection.Height;
			// Pins the first measured height as an explicit request and aligns the list to the top
			// of its space.
			CartCollection.HeightRequest = _maxHeight;
			CartCollection.VerticalOptions = LayoutOptions.Start;
		}

		private void OnColorTapped(CollectionItemClickedParameter<CartItem> parameter)
		{
			CartPageViewModel viewModel = BindingContext as CartPageViewModel;
			// This is true when there is no view model or when it is busy, so the tap goes on only
			// for an idle CartPageViewModel.
			if (viewModel?.IsBusy != false)
			{
				return;
			}

			View sender = parameter.Sender;
			CartItem item = parameter.Item;

			// Colour and size popups open just below the tapped view. For example, Y 120 + refresh
			// view Y 60 + Android top padding 24 + view height 40 gives 244.
			double popupTop = GetViewYCoordinate(sender, true);
			_minimizedCollectionHeight = parameter.RootView.Height;

			Application.Current.Resources["ColorPopupTop"] = popupTop;
			viewModel.ColorCommand.Execute(item);
		}

		private void OnSizeTapped(CollectionItemClickedParameter<CartItem> parameter)
		{
			CartPageViewModel viewModel = BindingContext as CartPageViewModel;
			if (viewModel?.IsBusy != false)
			{
				return;
			}

			View sender = parameter.Sender;
			CartItem item = parameter.Item;

			double popupTop = GetViewYCoordinate(sender, true);
			_minimizedCollectionHeight = parameter.RootView.Height;

			Application.Current.Resources["SizePopupTop"] = popupTop;
			viewModel.SizeCommand.Execute(item);
		}

		private void OnQuantityTapped(CollectionItemClickedParameter<CartItem> parameter)
		{
			CartPageViewModel viewModel = BindingContext as CartPageViewModel;
			if (viewModel?.IsBusy != false)
			{
				return;
			}

			View sender = parameter.Sender;
			CartItem item = parameter.Item;

			// The quantity popup is aligned to the tapped view's top edge rather than its bottom.
			double popupTop = GetViewYCoordinate(sender, false);
			_minimizedCollectionHeight = parameter.RootView.Height;

			Application.Current.Resources["QuantityPopupTop"] = popupTop;
			viewModel.QuantityCommand.Execute(item);
		}

		private async void ScrollToTop(object args, double viewHeight)
		{
			var rect = CartCollection.Bounds;
			rect.Height = viewHeight;

			// The scroll waits until the height animation has finished, so the item is brought to
			// the start of the already-shrunk list.
			await CartCollection.LayoutTo(rect, Duration);

			CartCollection.ScrollTo(args, position: ScrollToPosition.Start);
		}

		private async void RestoreCollectionHeight()
		{
			var rect = CartCollection.Bounds;
			// The list is restored to the refresh view's current height, not to the stored
			// _maxHeight.
			rect.Height = CartRefreshView.Height;

			await CartCollection.LayoutTo(rect, Duration);
		}

		private double GetViewYCoordinate(View view, bool isBottom)
		{
			var coords = ViewHelper.GetCoordinatesOnView(view);
			double result = coords.Y + CartRefreshView.Y;
			result += GetTopOffset();
			if (isBottom)
			{
				result += view.Height;
			}

			return result;
		}

		private double GetTopOffset()
		{
			// The page's top padding is counted only on Android; other platforms add nothing.
			return Xamarin.Forms.Device.RuntimePlatform == Xamarin.Forms.Device.Android
				? Padding.Top
				: 0;
		}
	}
}

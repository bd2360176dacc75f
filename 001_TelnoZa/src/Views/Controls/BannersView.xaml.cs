/*
 * Shows a list of banners as a grid whose single row height follows the first banner image's
 * aspect ratio, and rotates through the banners on a timer. Setting Banners hides or shows the
 * view and loads the first image to learn its ratio, and size changes then re-apply that ratio to
 * the row. CurrentBanner and CurrentBannerIndex are kept in step through their change callbacks.
 * IsActive starts or stops the timer, whose callback moves the index forward on the main thread.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using TelnoZa.Contracts;
using TelnoZa.Models;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TelnoZa.Views.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BannersView : Grid
    {
        public static readonly BindableProperty BannersProperty = BindableProperty.Create(
            nameof(Banners),
            typeof(List<Banner>),
            typeof(BannersView),
            default(List<Banner>),
            BindingMode.OneWay,
            null,
            OnBannersPropertyChanged);

        public static readonly BindableProperty CurrentBannerProperty = BindableProperty.Create(
            nameof(CurrentBanner),
            typeof(Banner),
            typeof(BannersView),
            default(Banner),
            BindingMode.TwoWay,
            null,
            OnCurrentBannerPropertyChanged);

        public static readonly BindableProperty LogServiceProperty = BindableProperty.Create(
            nameof(LogService),
            typeof(ILogService),
            typeof(BannersView),
            default(ILogService),
            BindingMode.OneTime);

        public static readonly BindableProperty IsActiveProperty = BindableProperty.Create(
            nameof(IsActive),
            typeof(bool),
            typeof(BannersView),
            false,
            BindingMode.TwoWay,
            propertyChanged: OnActiveChanged);

        public static readonly BindableProperty CurrentBannerIndexProperty = BindableProperty.Create(
            nameof(CurrentBannerIndex),
            typeof(int),
            typeof(BannersView),
            0,
            BindingMode.TwoWay,
            null,
            OnCurrentBannerIndexChanged);

        public static readonly BindableProperty TouchCommandProperty = BindableProperty.Create(
            nameof(TouchCommand),
            typeof(ICommand),
            typeof(BannersView),
            default(ICommand),
            BindingMode.OneWay);

        /// <summary>
        /// Width divided by height of the first banner image; zero means no image has loaded yet,
        /// and OnSizeChanged waits until it is set.
        /// </summary>
        private double _ratio = 0;
        /// <summary>
        /// Created stopped in the constructor and only started by OnActiveChanged, so banners do
        /// not rotate until IsActive becomes true.
        /// </summary>
        private readonly System.Threading.Timer _scrollTimer;
        /// <summary>
        /// Milliseconds used as both the first delay and the repeat period of the timer.
        /// </summary>
        private const int _timeout = 5000;

        public List<Banner> Banners
        {
            get => (List<Banner>)GetValue(BannersProperty);
            set => SetValue(BannersProperty, value);
        }

        public Banner CurrentBanner
        {
            get => (Banner)GetValue(CurrentBannerProperty);
            set => SetValue(CurrentBannerProperty, value);
        }

        public ILogService LogService
        {
            get => (ILogService)GetValue(LogServiceProperty);
            set => SetValue(LogServiceProperty, value);
        }

        public bool IsActive
        {
            get => (bool)GetValue(IsActiveProperty);
            set => SetValue(IsActiveProperty, value);
        }

        public ICommand TouchCommand
        {
            get => (ICommand)GetValue(TouchCommandProperty);
            set => SetValue(TouchCommandProperty, value);
        }

        /// <summary>
        /// Computed rather than bindable, so OnBannersPropertyChanged raises its change notice by
        /// hand.
        /// </summary>
        public int BannersCount
        {
            get => Banners?.Count ?? 0;
        }

        public bool IsIndicatorVisible
        {
            get => BannersCount > 1;
        }

        public int CurrentBannerIndex
        {
            get => (int)GetValue(CurrentBannerIndexProperty);
            set => SetValue(CurrentBannerIndexProperty, value);
        }

        public BannersView()
        {
            InitializeComponent();

            // Both due time and period are Infinite, so the timer never fires until Change is
            // called.
            _scrollTimer = new System.Threading.Timer(ChangeBanner, null, System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);

            this.SizeChanged += OnSizeChanged;
        }

        /// <summary>
        /// Runs on a timer thread, so the index is only written inside the main-thread call below.
        /// With three banners and index 2, nextIndex is 3, which is not below Count, so it wraps to
        /// 0. If Banners is null the lifted comparison is false and no wrap happens, but
        /// OnCurrentBannerIndexChanged then ignores the value.
        /// </summary>
        private void ChangeBanner(object state)
        {
            var nextIndex = CurrentBannerIndex + 1;
            if (nextIndex >= Banners?.Count)
            {
                nextIndex = 0;
            }

            MainThread.BeginInvokeOnMainThread(() =>
            {
              CurrentBannerIndex = nextIndex;
            });
        }

        private static void OnCurrentBannerPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is BannersView bannersView)
            {
                // A banner not in the list gives -1, which OnCurrentBannerIndexChanged ignores as
                // out of range; a null list gives 0. With duplicate banners IndexOf returns the
                // first match.
                bannersView.CurrentBannerIndex = bannersView.Banners?.IndexOf(bannersView.CurrentBanner) ?? 0;
            }
        }

        private static void OnBannersPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is BannersView view)
            {
                view.OnPropertyChanged(nameof(view.BannersCount));
                view.OnPropertyChanged(nameof(view.CurrentBannerIndex));
                view.OnPropertyChanged(nameof(view.IsIndicatorVisible));

                // Rows are dropped first, so a new list never keeps the height from an earlier
                // image.
                view.RowDefinitions.Clear();

                // Only the first banner's App value decides visibility and the row ratio; a null,
                // empty or blank value hides the whole view.
                var firstImageUrl = (newValue as List<Banner>)?.FirstOrDefault()?.App;
                if (string.IsNullOrWhiteSpace(firstImageUrl))
                {
                    view.IsVisible = false;
                    return;
                }

                view.IsVisible = true;

                FFImageLoading.ImageService
                    .Instance
                    .LoadUrl(firstImageUrl)
                    .DownSample(width: (int)view.Width)
                    .Success((info, result) =>
                    {
                        // Stored even when Width is still 0, so OnSizeChanged can build the row
                        // once the view gets a size. A 1200 by 400 image gives a ratio of 3.
                        view._ratio = (float)info.OriginalWidth / (float)info.OriginalHeight;
                        if (view.Width > 0)
                        {
                            MainThread.BeginInvokeOnMainThread(() =>
                            {
                                // Row changes go through the main thread because the success
                                // callback is not assumed to run on it. At width 360 and ratio 3
                                // the row is 120 high.
                                view.RowDefinitions.Add(new RowDefinition { Height = (int)view.Width / view._ratio });
                            });
                        }
                    })
                    .Error((ex) =>
                    {
                        view.LogService?.Warn(view, $"Cannot load image: {firstImageUrl}");
                    })
                    .Preload();
            }
        }

        private static void OnActiveChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (!(bindable is BannersView bannersView))
            {
                return;
            }

            var isActive = (bool)newValue;
            // The same value serves as delay and period, so an active view advances every five
            // seconds, and inactive stops it.
            bannersView._scrollTimer.Change(isActive ? _timeout : System.Threading.Timeout.Infinite, isActive ? _timeout : System.Threading.Timeout.Infinite);
        }

        private static void OnCurrentBannerIndexChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (!(bindable is BannersView bannersView) || bannersView.Banners == null)
            {
                return;
            }

            var newIndex = (int)newValue;
            // Equal, negative or too-large indexes leave CurrentBanner unchanged, which also ends
            // the round trip with OnCurrentBannerPropertyChanged.
            if (
                (int)oldValue == newIndex
                || newIndex < 0
                || newIndex >= bannersView.Banners.Count)
            {
                return;
            }

            bannersView.CurrentBanner = bannersView.Banners[newIndex];
        }

        private void OnSizeChanged(object sender, System.EventArgs e)
        {
            if (_ratio == 0 || Width <= 0)
            {
                return;
            }

            // Width is cut to a whole number before the division, so 360.7 wide with ratio 3 still
            // gives 120.
            var newHeight = (int)Width / _ratio;
            // Skips rebuilding when the first row already has this height, so repeated size events
            // with the same width do no layout work.
            if (RowDefinitions?.FirstOrDefault()?.Height.Value == newHeight)
            {
                return;
            }

            RowDefinitions.Clear();
            RowDefinitions.Add(new RowDefinition { Height = newHeight });
        }
    }
}

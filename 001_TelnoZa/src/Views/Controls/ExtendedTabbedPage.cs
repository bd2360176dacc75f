/*
 * Extends TabbedPage with extra bindable settings and reports tab state back to the bound source.
 * IconSize, BarIndicatorColor, SwipeEnabled and TabFontSize flow one way into the page, and this
 * class stores them without reading them. CurrentIndex and IsCurrentPageRoot are OneWayToSource,
 * so the page writes them and the binding pushes them out to the view model. Both are recalculated
 * each time the selected tab changes.
 */
using Xamarin.Forms;

namespace TelnoZa.Views.Controls
{
    public class ExtendedTabbedPage : TabbedPage
    {
        public static BindableProperty IconSizeProperty =
            BindableProperty.Create(nameof(IconSize), typeof(double), typeof(ExtendedTabbedPage), 0d,
                BindingMode.OneWay);

        public static readonly BindableProperty BarIndicatorColorProperty = BindableProperty.Create(
            nameof(BarIndicatorColor), typeof(Color), typeof(ExtendedTabbedPage), Color.White,
            BindingMode.OneWay);

        public static readonly BindableProperty SwipeEnabledProperty =
            BindableProperty.Create(nameof(SwipeEnabled), typeof(bool), typeof(ExtendedTabbedPage), true,
                BindingMode.OneWay);

        /// <summary>
        /// Starts at -1, which is what IndexOf also returns when no child is selected.
        /// </summary>
        public static readonly BindableProperty CurrentIndexProperty =
            BindableProperty.Create(nameof(CurrentIndex), typeof(int), typeof(ExtendedTabbedPage), -1,
                BindingMode.OneWayToSource);

        public static readonly BindableProperty IsCurrentPageRootProperty =
            BindableProperty.Create(nameof(IsCurrentPageRoot), typeof(bool), typeof(ExtendedTabbedPage), false,
                BindingMode.OneWayToSource);

        public static readonly BindableProperty TabFontSizeProperty =
            BindableProperty.Create(nameof(TabFontSize), typeof(double), typeof(ExtendedTabbedPage), 13d,
                BindingMode.OneWay);

        public double IconSize
        {
            get { return (double) GetValue(IconSizeProperty); }
            set { SetValue(IconSizeProperty, value); }
        }

        public Color BarIndicatorColor
        {
            get { return (Color) GetValue(BarIndicatorColorProperty); }
            set { SetValue(BarIndicatorColorProperty, value); }
        }

        public bool SwipeEnabled
        {
            get { return (bool) GetValue(SwipeEnabledProperty); }
            set { SetValue(SwipeEnabledProperty, value); }
        }

        public int CurrentIndex
        {
            get { return (int) GetValue(CurrentIndexProperty); }
            set { SetValue(CurrentIndexProperty, value); }
        }

        public bool IsCurrentPageRoot
        {
            get { return (bool) GetValue(IsCurrentPageRootProperty); }
            set { SetValue(IsCurrentPageRootProperty, value); }
        }

        public double TabFontSize
        {
            get { return (double) GetValue(TabFontSizeProperty); }
            set { SetValue(TabFontSizeProperty, value); }
        }

        protected override void OnCurrentPageChanged()
        {
            var currentNavigationPage = CurrentPage as NavigationPage;
            // The value is true when the tab is not a NavigationPage, or when its navigation stack
            // is at the root page. It is only updated on a tab switch, so pushes inside a tab's
            // stack leave it unchanged.
            IsCurrentPageRoot =
                currentNavigationPage == null || currentNavigationPage.CurrentPage == currentNavigationPage.RootPage;
            // For example, selecting the third tab sets CurrentIndex to 2.
            CurrentIndex = Children.IndexOf(CurrentPage);

            base.OnCurrentPageChanged();
        }
    }
}

// Stand-in for Xamarin.Forms.PlatformConfiguration: the platform-specific attached properties the XAML and code set.
using Xamarin.Forms;

namespace Xamarin.Forms.PlatformConfiguration
{
    public interface IConfigPlatform { }

    public sealed class Android : IConfigPlatform { }

    public sealed class iOS : IConfigPlatform { }
}

namespace Xamarin.Forms.PlatformConfiguration.iOSSpecific
{
    /// <summary>
    /// This stub has only the static accessors; Xamarin.Forms also exposes them as extension
    /// methods on On&lt;iOS&gt;() for pages.
    /// </summary>
    public static class Page
    {
        public static readonly BindableProperty UseSafeAreaProperty = BindableProperty.Create("UseSafeArea", typeof(bool), typeof(Page), false);

        public static bool GetUseSafeArea(BindableObject element) => (bool)element.GetValue(UseSafeAreaProperty);

        public static void SetUseSafeArea(BindableObject element, bool value) => element.SetValue(UseSafeAreaProperty, value);
    }
}

namespace Xamarin.Forms.PlatformConfiguration.AndroidSpecific
{
    public enum ToolbarPlacement { Default, Top, Bottom }

    public static class TabbedPage
    {
        public static readonly BindableProperty ToolbarPlacementProperty = BindableProperty.Create("ToolbarPlacement", typeof(ToolbarPlacement), typeof(TabbedPage), ToolbarPlacement.Top);
        public static readonly BindableProperty IsSwipePagingEnabledProperty = BindableProperty.Create("IsSwipePagingEnabled", typeof(bool), typeof(TabbedPage), true);
        public static readonly BindableProperty IsSmoothScrollEnabledProperty = BindableProperty.Create("IsSmoothScrollEnabled", typeof(bool), typeof(TabbedPage), true);
        public static readonly BindableProperty OffscreenPageLimitProperty = BindableProperty.Create("OffscreenPageLimit", typeof(int), typeof(TabbedPage), 3);

        public static ToolbarPlacement GetToolbarPlacement(BindableObject element) => (ToolbarPlacement)element.GetValue(ToolbarPlacementProperty);
        public static void SetToolbarPlacement(BindableObject element, ToolbarPlacement value) => element.SetValue(ToolbarPlacementProperty, value);
        public static bool GetIsSwipePagingEnabled(BindableObject element) => (bool)element.GetValue(IsSwipePagingEnabledProperty);
        public static void SetIsSwipePagingEnabled(BindableObject element, bool value) => element.SetValue(IsSwipePagingEnabledProperty, value);
        public static bool GetIsSmoothScrollEnabled(BindableObject element) => (bool)element.GetValue(IsSmoothScrollEnabledProperty);
        public static void SetIsSmoothScrollEnabled(BindableObject element, bool value) => element.SetValue(IsSmoothScrollEnabledProperty, value);
        public static int GetOffscreenPageLimit(BindableObject element) => (int)element.GetValue(OffscreenPageLimitProperty);
        public static void SetOffscreenPageLimit(BindableObject element, int value) => element.SetValue(OffscreenPageLimitProperty, value);
    }
}

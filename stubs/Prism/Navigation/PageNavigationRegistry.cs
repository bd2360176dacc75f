// Stand-in for Prism.Forms (Prism.Navigation / Prism.Ioc): the registered page names and RegisterForNavigation.
using System;
using System.Collections.Generic;
using System.Linq;
using Prism.Mvvm;
using Prism.Navigation;
using Xamarin.Forms;

namespace Prism.Navigation
{
    public static class PageNavigationRegistry
    {
        private static readonly Dictionary<string, Type> _pages = new Dictionary<string, Type>();

        public static void Register(string name, Type pageType) => _pages[name] = pageType;

        public static Type GetPageType(string name) => name != null && _pages.TryGetValue(name, out var type) ? type : null;

        public static string GetPageName(Type pageType) => _pages.FirstOrDefault(x => x.Value == pageType).Key;

        public static IEnumerable<string> Names => _pages.Keys;
    }
}

namespace Prism.Ioc
{
    public static class IContainerRegistryExtensions
    {
        public static void RegisterForNavigation<TView>(this IContainerRegistry registry, string name = null) where TView : Page =>
            registry.RegisterForNavigation(typeof(TView), name ?? typeof(TView).Name);

        public static void RegisterForNavigation<TView, TViewModel>(this IContainerRegistry registry, string name = null) where TView : Page
        {
            ViewModelLocationProvider.Register<TView, TViewModel>();
            registry.RegisterForNavigation(typeof(TView), name ?? typeof(TView).Name);
        }

        public static void RegisterForNavigation(this IContainerRegistry registry, Type viewType, string name)
        {
            registry.Register(typeof(object), viewType, name);
            PageNavigationRegistry.Register(name, viewType);
        }
    }
}

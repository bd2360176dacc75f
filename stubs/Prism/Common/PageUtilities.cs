// Stand-in for Prism.Forms (Prism.Common.PageUtilities): finding the visible page and calling pages and view models.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Prism.Navigation;
using Xamarin.Forms;

namespace Prism.Common
{
    public static class PageUtilities
    {
        // The page the user sees under any popup: the top modal (or mainPage), then down through NavigationPage /
        // TabbedPage (MultiPage) / MasterDetailPage to the current leaf.
        public static Page GetCurrentPage(Page mainPage)
        {
            if (mainPage == null) return null;
            var page = mainPage.Navigation?.ModalStack?.LastOrDefault() ?? mainPage;
            return GetOnNavigatedToTarget(page);
        }

        public static Page GetOnNavigatedToTarget(Page page)
        {
            while (true)
            {
                Page next = page switch
                {
                    NavigationPage navigationPage => navigationPage.CurrentPage,
                    MultiPage<Page> multiPage => multiPage.CurrentPage,
                    _ => null,
                };
                if (next == null || next == page) return page;
                page = next;
            }
        }

        // The page's top-level ancestor (a MainPage or a modal page).
        public static Page GetRootPage(Page page)
        {
            while (page?.Parent is Page parent) page = parent;
            return page;
        }

        public static void InvokeViewAndViewModelAction<T>(object view, Action<T> action) where T : class
        {
            if (view is T viewAsT) action(viewAsT);
            if (OwnViewModel(view) is T viewModelAsT) action(viewModelAsT);
        }

        public static async Task InvokeViewAndViewModelActionAsync<T>(object view, Func<T, Task> action) where T : class
        {
            if (view is T viewAsT) await action(viewAsT);
            if (OwnViewModel(view) is T viewModelAsT) await action(viewModelAsT);
        }

        // The view's BindingContext unless it is only inherited from the parent (a TabbedPage's NavigationPage children).
        private static object OwnViewModel(object view) =>
            view is Element element && element.BindingContext is object context && !ReferenceEquals(context, view)
                && !(element.Parent is BindableObject parent && ReferenceEquals(parent.BindingContext, context)) ? context : null;

        public static async Task<bool> CanNavigateAsync(object page, INavigationParameters parameters)
        {
            var result = true;
            InvokeViewAndViewModelAction<IConfirmNavigation>(page, x => result &= x.CanNavigate(parameters));
            if (!result) return false;
            await InvokeViewAndViewModelActionAsync<IConfirmNavigationAsync>(page, async x => result &= await x.CanNavigateAsync(parameters));
            return result;
        }

        // IInitialize / IInitializeAsync on the page and its view model, then on the pages inside it (tabs, stack).
        public static async Task OnInitializedAsync(Page page, INavigationParameters parameters)
        {
            if (page == null) return;
            InvokeViewAndViewModelAction<IInitialize>(page, x => x.Initialize(parameters));
            await InvokeViewAndViewModelActionAsync<IInitializeAsync>(page, x => x.InitializeAsync(parameters));
            foreach (var child in GetChildPages(page)) await OnInitializedAsync(child, parameters);
        }

        public static void OnNavigatedFrom(Page page, INavigationParameters parameters)
        {
            if (page != null) InvokeViewAndViewModelAction<INavigatedAware>(page, x => x.OnNavigatedFrom(parameters));
        }

        // OnNavigatedTo on the page and down through its current children (NavigationPage top, selected tab).
        public static void OnNavigatedTo(Page page, INavigationParameters parameters) => OnNavigatedTo(page, parameters, null);

        internal static void OnNavigatedTo(Page page, INavigationParameters parameters, ICollection<Page> skip)
        {
            if (page == null || skip?.Contains(page) == true) return;
            InvokeViewAndViewModelAction<INavigatedAware>(page, x => x.OnNavigatedTo(parameters));
            Page child = page switch
            {
                NavigationPage navigationPage => navigationPage.CurrentPage,
                MultiPage<Page> multiPage => multiPage.CurrentPage,
                _ => null,
            };
            if (child != null && child != page) OnNavigatedTo(child, parameters, skip);
        }

        // IDestructible.Destroy on the page, its view model and every page inside it (deepest first).
        public static void DestroyPage(Page page)
        {
            if (page == null) return;
            foreach (var child in GetChildPages(page).Reverse()) DestroyPage(child);
            InvokeViewAndViewModelAction<IDestructible>(page, x => x.Destroy());
        }

        public static IEnumerable<Page> GetChildPages(Page page) => page switch
        {
            NavigationPage navigationPage => navigationPage.Navigation.NavigationStack.ToList(),
            MultiPage<Page> multiPage => multiPage.Children.ToList(),
            _ => Enumerable.Empty<Page>(),
        };
    }
}

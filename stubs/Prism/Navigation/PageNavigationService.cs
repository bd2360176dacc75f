// Stand-in for Prism.Forms (PageNavigationService) and Prism.Plugin.Popups (PopupPageNavigationService): moves Xamarin.Forms
// pages by registered names ("A/B", "?selectedTab=", "../", "app:///", modal, popups) and calls the pages' lifecycle.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Prism.AppModel;
using Prism.Common;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Navigation;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Prism.Navigation
{
    public class PageNavigationService : INavigationService, IPageAware
    {
        private static readonly ConditionalWeakTable<Page, object> _attached = new ConditionalWeakTable<Page, object>();

        // > 0 while a navigation service moves pages itself; page events seen then are not the device's back button.
        private static int _moving;

        protected readonly IContainerProvider Container;

        public PageNavigationService(IContainerProvider container)
        {
            Container = container;
        }

        // The page whose view model got this service; null for the application's own service.
        public Page Page { get; set; }

        protected virtual bool UsePopupNavigation => false;

        protected static Application App => Application.Current;

        protected virtual Page GetCurrentPage() =>
            Page ?? (UsePopupNavigation ? PopupNavigation.Instance.PopupStack.LastOrDefault() : null) ?? PageUtilities.GetCurrentPage(App?.MainPage);

        // The page shown on top: the last popup, else the visible page under the modals.
        protected Page GetTopPage() =>
            (Page)PopupNavigation.Instance.PopupStack.LastOrDefault() ?? PageUtilities.GetCurrentPage(App?.MainPage);

        public Task<INavigationResult> NavigateAsync(string name) => NavigateAsync(name, null, null, true);

        public Task<INavigationResult> NavigateAsync(string name, INavigationParameters parameters) => NavigateAsync(name, parameters, null, true);

        public Task<INavigationResult> NavigateAsync(Uri uri) => NavigateAsync(uri, null, null, true);

        public Task<INavigationResult> NavigateAsync(Uri uri, INavigationParameters parameters) => NavigateAsync(uri, parameters, null, true);

        public Task<INavigationResult> NavigateAsync(Uri uri, INavigationParameters parameters, bool? useModalNavigation, bool animated) =>
            NavigateAsync(uri.OriginalString, parameters, useModalNavigation, animated);

        public Task<INavigationResult> GoBackAsync() => GoBackAsync(null, null, true);

        public Task<INavigationResult> GoBackAsync(INavigationParameters parameters) => GoBackAsync(parameters, null, true);

        public virtual Task<INavigationResult> NavigateAsync(string name, INavigationParameters parameters, bool? useModalNavigation, bool animated) =>
            OnMainThread(name, () => NavigateInternalAsync(name, parameters, useModalNavigation, animated));

        public virtual Task<INavigationResult> GoBackAsync(INavigationParameters parameters, bool? useModalNavigation, bool animated) =>
            OnMainThread("..", () => GoBackInternalAsync(parameters, useModalNavigation, animated));

        public virtual Task<INavigationResult> GoBackToRootAsync(INavigationParameters parameters = null) =>
            OnMainThread("GoBackToRoot", () => GoBackToRootInternalAsync(parameters));

        // Stand-in hook (not in Prism): every navigation's path ("..", "GoBackToRoot" for going back) and result, failed ones
        // included, so the device can show what the app only logs.
        public static event Action<string, INavigationResult> NavigationCompleted;

        // Pages are moved on the main thread, as Xamarin.Forms requires; errors come back in the result, as in Prism.
        private static Task<INavigationResult> OnMainThread(string path, Func<Task<INavigationResult>> navigate)
        {
            async Task<INavigationResult> Run()
            {
                var result = await navigate();
                NavigationCompleted?.Invoke(path, result);
                return result;
            }
            if (!Device.IsInvokeRequired) return Run();
            var done = new TaskCompletionSource<INavigationResult>();
            Device.BeginInvokeOnMainThread(async () => done.SetResult(await Run()));
            return done.Task;
        }

        private async Task<INavigationResult> NavigateInternalAsync(string name, INavigationParameters parameters, bool? useModalNavigation, bool animated)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(name)) throw new ArgumentNullException(nameof(name));
                var path = name.Trim();
                var absolute = path.StartsWith("app://", StringComparison.OrdinalIgnoreCase) || path.StartsWith("/");
                if (path.StartsWith("app://", StringComparison.OrdinalIgnoreCase)) path = path.Substring("app://".Length);
                var segments = new Queue<string>(path.Split('/').Where(x => x.Length > 0));
                if (segments.Count == 0) throw new NavigationException($"Nothing to navigate to in '{name}'.");

                var fromPage = GetCurrentPage();
                var fromParameters = Merge(null, parameters);
                if (fromPage != null && !await PageUtilities.CanNavigateAsync(fromPage, fromParameters))
                {
                    throw new NavigationException("IConfirmNavigation returned false", fromPage);
                }
                var steps = new Steps();
                _moving++;
                try
                {
                    var current = fromPage;
                    if (absolute) current = await ReplaceMainPageAsync(segments.Dequeue(), parameters, steps);
                    await ProcessAsync(current, segments, parameters, useModalNavigation, animated, steps);
                }
                finally
                {
                    _moving--;
                }
                if (fromPage != null && steps.Reached.Count > 0) PageUtilities.OnNavigatedFrom(fromPage, fromParameters);
                var reached = steps.Reached.Select(x => x.Item1).ToList();
                foreach (var (page, pageParameters) in steps.Reached)
                {
                    reached.Remove(page);
                    PageUtilities.OnNavigatedTo(page, pageParameters, reached);
                }
                foreach (var page in steps.Removed) PageUtilities.DestroyPage(page);
                return new NavigationResult { Success = true };
            }
            catch (Exception e)
            {
                return new NavigationResult { Success = false, Exception = e };
            }
        }

        private sealed class Steps
        {
            public readonly List<(Page, INavigationParameters)> Reached = new List<(Page, INavigationParameters)>();
            public readonly List<Page> Removed = new List<Page>();
        }

        // "app:///A": A replaces the main page; popups, modals and the old main page are destroyed.
        private async Task<Page> ReplaceMainPageAsync(string segment, INavigationParameters parameters, Steps steps)
        {
            var (page, pageParameters) = await CreateAndInitializeAsync(segment, parameters);
            if (UsePopupNavigation)
            {
                foreach (var popup in PopupNavigation.Instance.PopupStack.Reverse())
                {
                    await PopupNavigation.Instance.RemovePageAsync(popup, false);
                    steps.Removed.Add(popup);
                }
            }
            var mainPage = App.MainPage;
            if (mainPage != null)
            {
                foreach (var _ in mainPage.Navigation.ModalStack.ToList()) steps.Removed.Add(await mainPage.Navigation.PopModalAsync(false));
                steps.Removed.Add(mainPage);
            }
            App.MainPage = page;
            Attach(page);
            steps.Reached.Add((page, pageParameters));
            return page;
        }

        private async Task ProcessAsync(Page current, Queue<string> segments, INavigationParameters parameters, bool? useModalNavigation,
            bool animated, Steps steps)
        {
            var pendingRemoval = new List<Page>();
            NavigationPage pendingOwner = null;
            while (segments.Count > 0)
            {
                var segment = segments.Dequeue();
                if (segment == "..")
                {
                    if (current is PopupPage popup && PopupNavigation.Instance.PopupStack.Contains(popup))
                    {
                        await PopupNavigation.Instance.RemovePageAsync(popup, animated);
                        steps.Removed.Add(popup);
                        current = GetTopPage();
                        continue;
                    }
                    if (current?.Parent is NavigationPage owner && (pendingOwner == null || pendingOwner == owner))
                    {
                        var stack = owner.Navigation.NavigationStack.ToList();
                        var index = stack.IndexOf(current);
                        if (index > 0)
                        {
                            pendingOwner = owner;
                            pendingRemoval.Add(current);
                            current = stack[index - 1];
                            continue;
                        }
                    }
                    var root = PageUtilities.GetRootPage(current);
                    if (root != null && App.MainPage.Navigation.ModalStack.Contains(root))
                    {
                        if (pendingOwner != null) await FlushRemovalAsync(pendingOwner, pendingRemoval, animated, true, steps);
                        pendingOwner = null;
                        await App.MainPage.Navigation.PopModalAsync(animated);
                        steps.Removed.Add(root);
                        current = PageUtilities.GetCurrentPage(App.MainPage);
                        continue;
                    }
                    throw new NavigationException("Cannot go back from the application's main page.", current);
                }

                var name = SegmentName(segment);
                if (current is MultiPage<Page> tabs)
                {
                    var tab = FindTab(tabs, name);
                    if (tab != null)
                    {
                        tabs.CurrentPage = tab;
                        steps.Reached.Add((tab, Merge(segment, parameters)));
                        current = tab;
                        continue;
                    }
                    current = PageUtilities.GetOnNavigatedToTarget(tabs.CurrentPage) ?? tabs;
                }
                var (page, pageParameters) = await CreateAndInitializeAsync(segment, parameters);
                await PlaceAsync(current, page, useModalNavigation, animated);
                Attach(page);
                await FlushRemovalAsync(pendingOwner, pendingRemoval, animated, false, steps);
                pendingOwner = null;
                steps.Reached.Add((page, pageParameters));
                current = page;
            }
            if (pendingRemoval.Count > 0)
            {
                await FlushRemovalAsync(pendingOwner, pendingRemoval, animated, true, steps);
                steps.Reached.Add((pendingOwner.CurrentPage, Merge(null, parameters)));
            }
        }

        // "../X": the pages named by ".." leave the NavigationPage once X is on it (or are popped when nothing follows).
        private static async Task FlushRemovalAsync(NavigationPage owner, List<Page> pages, bool animated, bool pop, Steps steps)
        {
            foreach (var page in pages)
            {
                if (pop) await owner.PopAsync(animated);
                else owner.Navigation.RemovePage(page);
                steps.Removed.Add(page);
            }
            pages.Clear();
        }

        private async Task PlaceAsync(Page current, Page page, bool? useModalNavigation, bool animated)
        {
            if (page is PopupPage popup && UsePopupNavigation)
            {
                await PopupNavigation.Instance.PushAsync(popup, animated);
                return;
            }
            if (current is PopupPage) current = PageUtilities.GetCurrentPage(App.MainPage);
            if (current == null || App.MainPage == null)
            {
                App.MainPage = page;
                return;
            }
            if (useModalNavigation != true && !(page is NavigationPage))
            {
                // As Prism's HasNavigationPageParent: a tab of a TabbedPage that is a NavigationPage's page pushes onto that NavigationPage.
                var navigationPage = current as NavigationPage ?? current.Parent as NavigationPage
                    ?? (current.Parent is MultiPage<Page> ? current.Parent.Parent as NavigationPage : null);
                if (navigationPage != null)
                {
                    await navigationPage.PushAsync(page, animated);
                    return;
                }
            }
            await App.MainPage.Navigation.PushModalAsync(page, animated);
        }

        private async Task<(Page, INavigationParameters)> CreateAndInitializeAsync(string segment, INavigationParameters parameters)
        {
            var name = SegmentName(segment);
            var segmentParameters = Merge(segment, parameters);
            if (PageNavigationRegistry.GetPageType(name) == null)
            {
                throw new NavigationException($"No page is registered for navigation with the name '{name}'.");
            }
            var page = (Page)Container.Resolve(typeof(object), name);
            if (page.BindingContext == null && !ViewModelLocator.GetAutowireViewModel(page)) ViewModelLocator.SetAutowireViewModel(page, true);
            if (page is MultiPage<Page> tabs) ConfigureTabs(tabs, segmentParameters);
            await PageUtilities.OnInitializedAsync(page, segmentParameters);
            return (page, segmentParameters);
        }

        // "?selectedTab=A" selects the tab showing page A (directly or as a NavigationPage's root). As in Prism, the tabs
        // (and a NavigationPage tab's root) that only inherit the TabbedPage's view model get their own autowired.
        private static void ConfigureTabs(MultiPage<Page> tabs, INavigationParameters parameters)
        {
            foreach (var tabPage in tabs.Children.SelectMany(x => new[] { x, (x as NavigationPage)?.RootPage }).Where(x => x != null))
            {
                if (!ViewModelLocator.GetAutowireViewModel(tabPage) && ReferenceEquals(tabPage.BindingContext, tabs.BindingContext))
                    ViewModelLocator.SetAutowireViewModel(tabPage, true);
            }
            if (parameters.TryGetValue<string>("selectedTab", out var selected) && FindTab(tabs, selected) is Page tab) tabs.CurrentPage = tab;
        }

        private static Page FindTab(MultiPage<Page> tabs, string name)
        {
            var type = PageNavigationRegistry.GetPageType(name);
            bool Matches(Page page) => page != null && (page.GetType() == type || page.GetType().Name == name);
            return tabs.Children.FirstOrDefault(x => Matches(x) || (x is NavigationPage np && (Matches(np.RootPage) || Matches(np.CurrentPage))));
        }

        private static string SegmentName(string segment)
        {
            var index = segment.IndexOf('?');
            return index < 0 ? segment : segment.Substring(0, index);
        }

        // The segment's query string, then the parameters passed to NavigateAsync / GoBackAsync.
        private static INavigationParameters Merge(string segment, INavigationParameters parameters)
        {
            // Parameters built here carry no navigation mode, and neither do the empty ones that
            // OnDeviceRemoved passes for the device's own pops. Prism marks each navigation's
            // parameters as New or Back, which GetNavigationMode reads.
            var index = segment?.IndexOf('?') ?? -1;
            var result = new NavigationParameters(index < 0 ? null : segment.Substring(index));
            if (parameters != null)
            {
                foreach (var pair in parameters) result.Add(pair.Key, pair.Value);
            }
            return result;
        }

        private async Task<INavigationResult> GoBackInternalAsync(INavigationParameters parameters, bool? useModalNavigation, bool animated)
        {
            try
            {
                parameters = Merge(null, parameters);
                var page = GetCurrentPage() ?? throw new NavigationException("There is no page to go back from.");
                if (!await PageUtilities.CanNavigateAsync(page, parameters)) throw new NavigationException("IConfirmNavigation returned false", page);
                // The page below the closed one gets the navigated-to call, not a popup its appearing opens.
                Page removed, below = null;
                _moving++;
                try
                {
                    if (page is PopupPage popup && PopupNavigation.Instance.PopupStack.Contains(popup))
                    {
                        below = PopupNavigation.Instance.PopupStack.TakeWhile(x => x != popup).LastOrDefault();
                        await PopupNavigation.Instance.RemovePageAsync(popup, animated);
                        removed = popup;
                    }
                    else if (useModalNavigation != true && page.Parent is NavigationPage owner && owner.Navigation.NavigationStack.Count > 1)
                    {
                        removed = await owner.PopAsync(animated);
                    }
                    else
                    {
                        var root = PageUtilities.GetRootPage(page);
                        var modals = App.MainPage?.Navigation.ModalStack;
                        if (root == null || modals == null || !modals.Contains(root))
                        {
                            throw new NavigationException("Cannot go back from the application's main page.", page);
                        }
                        removed = await App.MainPage.Navigation.PopModalAsync(animated);
                    }
                }
                finally
                {
                    _moving--;
                }
                PageUtilities.OnNavigatedFrom(page, parameters);
                PageUtilities.OnNavigatedTo(below ?? PageUtilities.GetCurrentPage(App?.MainPage), parameters);
                PageUtilities.DestroyPage(removed);
                return new NavigationResult { Success = true };
            }
            catch (Exception e)
            {
                return new NavigationResult { Success = false, Exception = e };
            }
        }

        private async Task<INavigationResult> GoBackToRootInternalAsync(INavigationParameters parameters)
        {
            try
            {
                parameters = Merge(null, parameters);
                var page = GetCurrentPage();
                var owner = page as NavigationPage ?? page?.Parent as NavigationPage
                    ?? throw new NavigationException("GoBackToRootAsync needs a page inside a NavigationPage.", page);
                var stack = owner.Navigation.NavigationStack.ToList();
                if (stack.Count > 1)
                {
                    if (!await PageUtilities.CanNavigateAsync(stack.Last(), parameters)) throw new NavigationException("IConfirmNavigation returned false", page);
                    _moving++;
                    try
                    {
                        await owner.PopToRootAsync();
                    }
                    finally
                    {
                        _moving--;
                    }
                    PageUtilities.OnNavigatedFrom(stack.Last(), parameters);
                    PageUtilities.OnNavigatedTo(stack[0], parameters);
                    foreach (var removed in stack.Skip(1).Reverse()) PageUtilities.DestroyPage(removed);
                }
                return new NavigationResult { Success = true };
            }
            catch (Exception e)
            {
                return new NavigationResult { Success = false, Exception = e };
            }
        }

        // Hooks a page (and the pages inside it) once: IPageLifecycleAware on Appearing/Disappearing, IActiveAware on tab
        // changes, and the device's own pops (back button) on NavigationPages, which get OnNavigatedFrom/To and Destroy.
        public static void Attach(Page page)
        {
            if (page == null) return;
            if (!_attached.TryGetValue(page, out _))
            {
                _attached.Add(page, null);
                page.Appearing += (s, e) => PageUtilities.InvokeViewAndViewModelAction<IPageLifecycleAware>(page, x => x.OnAppearing());
                page.Disappearing += (s, e) => PageUtilities.InvokeViewAndViewModelAction<IPageLifecycleAware>(page, x => x.OnDisappearing());
                if (page is NavigationPage navigationPage)
                {
                    navigationPage.Pushed += (s, e) => Attach(e.Page);
                    navigationPage.Popped += (s, e) => OnDeviceRemoved(e.Page);
                    // As in Prism, the page that leaves the top of a NavigationPage becomes inactive, the new top active.
                    navigationPage.PropertyChanging += (s, e) => { if (e.PropertyName == nameof(NavigationPage.CurrentPage)) SetActive(navigationPage.CurrentPage, false); };
                    navigationPage.PropertyChanged += (s, e) => { if (e.PropertyName == nameof(NavigationPage.CurrentPage)) SetActive(navigationPage.CurrentPage, true); };
                }
                if (page is MultiPage<Page> tabs)
                {
                    tabs.CurrentPageChanged += (s, e) => UpdateActiveTabs(tabs);
                    UpdateActiveTabs(tabs);
                }
            }
            foreach (var child in PageUtilities.GetChildPages(page)) Attach(child);
        }

        // A page the device removed itself (back button on a NavigationPage, a modal or a popup).
        internal static void OnDeviceRemoved(Page removed)
        {
            if (_moving > 0 || removed == null) return;
            var parameters = new NavigationParameters();
            PageUtilities.OnNavigatedFrom(PageUtilities.GetOnNavigatedToTarget(removed), parameters);
            var top = (Page)PopupNavigation.Instance.PopupStack.LastOrDefault() ?? PageUtilities.GetCurrentPage(App?.MainPage);
            PageUtilities.OnNavigatedTo(top, parameters);
            PageUtilities.DestroyPage(removed);
        }

        private static void UpdateActiveTabs(MultiPage<Page> tabs)
        {
            foreach (var child in tabs.Children.ToList())
            {
                var active = child == tabs.CurrentPage;
                SetActive(child, active);
                if (child is NavigationPage navigationPage && navigationPage.CurrentPage != null) SetActive(navigationPage.CurrentPage, active);
            }
        }

        private static void SetActive(Page page, bool active) =>
            PageUtilities.InvokeViewAndViewModelAction<IActiveAware>(page, x =>
            {
                if (x.IsActive != active) x.IsActive = active;
            });
    }
}

namespace Prism.Plugin.Popups
{
    // Prism.Plugin.Popups: NavigateAsync to a PopupPage shows it through Rg's PopupNavigation, GoBackAsync from it removes it.
    public class PopupPageNavigationService : PageNavigationService
    {
        public PopupPageNavigationService(IContainerProvider container) : base(container)
        {
        }

        protected override bool UsePopupNavigation => true;
    }

    public static class PopupRegistrationExtensions
    {
        private static bool _listening;

        public static IContainerRegistry RegisterPopupNavigationService(this IContainerRegistry registry)
        {
            registry.Register(typeof(INavigationService), typeof(PopupPageNavigationService));
            if (!_listening)
            {
                _listening = true;
                PopupNavigation.Instance.Popped += (s, e) => PageNavigationService.OnDeviceRemoved(e.Page);
            }
            return registry;
        }
    }
}

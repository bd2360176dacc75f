// Stand-in for Xamarin.Forms: pages, navigation (stack and modal stack), Application, alerts through MessagingCenter.
// Appearing/Disappearing follow what is on screen: MainPage, the top modal page, a NavigationPage's or TabbedPage's current page.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    public interface INavigation
    {
        IReadOnlyList<Page> ModalStack { get; }
        IReadOnlyList<Page> NavigationStack { get; }
        void InsertPageBefore(Page page, Page before);
        Task<Page> PopAsync();
        Task<Page> PopAsync(bool animated);
        Task<Page> PopModalAsync();
        Task<Page> PopModalAsync(bool animated);
        Task PopToRootAsync();
        Task PopToRootAsync(bool animated);
        Task PushAsync(Page page);
        Task PushAsync(Page page, bool animated);
        Task PushModalAsync(Page page);
        Task PushModalAsync(Page page, bool animated);
        void RemovePage(Page page);
    }

    public interface IPageController : IVisualElementController
    {
        void SendAppearing();
        void SendDisappearing();
    }

    public interface IPageContainer<out T> where T : Page
    {
        T CurrentPage { get; }
    }

    // Navigation of an element: the stack of the nearest NavigationPage, the modal stack of the application.
    internal sealed class NavigationProxy : INavigation
    {
        readonly NavigableElement _owner;

        public NavigationProxy(NavigableElement owner) => _owner = owner;

        NavigationPage Nav
        {
            get
            {
                for (Element e = _owner; e != null; e = e.Parent) if (e is NavigationPage n) return n;
                return null;
            }
        }

        NavigationPage Required => Nav ?? throw new InvalidOperationException("PushAsync is not supported globally on Android, please use a NavigationPage.");

        public IReadOnlyList<Page> ModalStack => Application.ModalPages.ToList();
        public IReadOnlyList<Page> NavigationStack => Nav?.Stack.ToList() ?? (IReadOnlyList<Page>)new Page[0];
        public void InsertPageBefore(Page page, Page before) => Required.InsertPageBefore(page, before);
        public Task<Page> PopAsync() => Required.PopAsync();
        public Task<Page> PopAsync(bool animated) => Required.PopAsync(animated);
        public Task<Page> PopModalAsync() => Application.PopModal();
        /// <summary>
        /// The animated flag is ignored here and the modal page is popped at once; Xamarin.Forms
        /// hands the flag on so the platform can animate the transition.
        /// </summary>
        public Task<Page> PopModalAsync(bool animated) => Application.PopModal();
        public Task PopToRootAsync() => Required.PopToRootAsync();
        public Task PopToRootAsync(bool animated) => Required.PopToRootAsync(animated);
        public Task PushAsync(Page page) => Required.PushAsync(page);
        public Task PushAsync(Page page, bool animated) => Required.PushAsync(page, animated);
        public Task PushModalAsync(Page page) => Application.PushModal(page);
        /// <summary>
        /// The animated flag is ignored here as well, so the modal push is immediate, whereas
        /// Xamarin.Forms passes it on for the platform's transition.
        /// </summary>
        public Task PushModalAsync(Page page, bool animated) => Application.PushModal(page);
        public void RemovePage(Page page) => Required.RemovePage(page);
    }

    public class Page : VisualElement, ILayout, IPageController, IPaddingElement
    {
        public const string BusySetSignalName = "Xamarin.BusySet";
        public const string AlertSignalName = "Xamarin.SendAlert";
        public const string PromptSignalName = "Xamarin.SendPrompt";
        public const string ActionSheetSignalName = "Xamarin.ShowActionSheet";

        public static readonly BindableProperty TitleProperty = BindableProperty.Create(nameof(Title), typeof(string), typeof(Page), null);
        public static readonly BindableProperty IconImageSourceProperty = BindableProperty.Create(nameof(IconImageSource), typeof(ImageSource), typeof(Page), null);
        public static readonly BindableProperty IsBusyProperty = BindableProperty.Create(nameof(IsBusy), typeof(bool), typeof(Page), false,
            propertyChanged: (b, o, n) => MessagingCenter.Send((Page)b, BusySetSignalName, (bool)n));
        public static readonly BindableProperty PaddingProperty = BindableProperty.Create(nameof(Padding), typeof(Thickness), typeof(Page), default(Thickness));

        readonly ObservableCollection<ToolbarItem> _toolbarItems = new ObservableCollection<ToolbarItem>();
        bool _appeared;

        public Page()
        {
            _toolbarItems.CollectionChanged += (s, e) =>
            {
                foreach (var t in (e.OldItems ?? new object[0]).OfType<Element>()) Disown(t);
                foreach (var t in (e.NewItems ?? new object[0]).OfType<Element>()) Own(t);
            };
        }

        public event EventHandler Appearing;
        public event EventHandler Disappearing;
        public event EventHandler LayoutChanged;

        public string Title { get => (string)GetValue(TitleProperty); set => SetValue(TitleProperty, value); }
        [TypeConverter(typeof(ImageSourceConverter))]
        public ImageSource IconImageSource { get => (ImageSource)GetValue(IconImageSourceProperty); set => SetValue(IconImageSourceProperty, value); }
        [TypeConverter(typeof(ImageSourceConverter))]
        public bool IsBusy { get => (bool)GetValue(IsBusyProperty); set => SetValue(IsBusyProperty, value); }
        public Thickness Padding { get => (Thickness)GetValue(PaddingProperty); set => SetValue(PaddingProperty, value); }
        public IList<ToolbarItem> ToolbarItems => _toolbarItems;

        // Whether the page is on screen (between SendAppearing and SendDisappearing).
        public bool HasAppeared => _appeared;

        public Task<bool> DisplayAlert(string title, string message, string cancel) => DisplayAlert(title, message, null, cancel);

        public Task<bool> DisplayAlert(string title, string message, string accept, string cancel)
        {
            if (string.IsNullOrEmpty(cancel)) throw new ArgumentNullException(nameof(cancel));
            var args = new AlertArguments(title, message, accept, cancel);
            MessagingCenter.Send(this, AlertSignalName, args);
            return args.Result.Task;
        }

        /// <summary>
        /// The flowDirection argument is dropped: the AlertArguments sent through MessagingCenter
        /// keep the default FlowDirection, whereas Xamarin.Forms copies the argument onto them
        /// before sending.
        /// </summary>
        public Task<bool> DisplayAlert(string title, string message, string accept, string cancel, FlowDirection flowDirection) => DisplayAlert(title, message, accept, cancel);

        public Task<string> DisplayActionSheet(string title, string cancel, string destruction, params string[] buttons)
        {
            var args = new ActionSheetArguments(title, cancel, destruction, buttons);
            MessagingCenter.Send(this, ActionSheetSignalName, args);
            return args.Result.Task;
        }

        /// <summary>
        /// As with the alert overload, flowDirection is dropped and the ActionSheetArguments keep
        /// the default FlowDirection, unlike Xamarin.Forms, which sets it on the arguments it
        /// sends.
        /// </summary>
        public Task<string> DisplayActionSheet(string title, string cancel, string destruction, FlowDirection flowDirection, params string[] buttons) =>
            DisplayActionSheet(title, cancel, destruction, buttons);

        public Task<string> DisplayPromptAsync(string title, string message, string accept = "OK", string cancel = "Cancel", string placeholder = null,
            int maxLength = -1, Keyboard keyboard = default, string initialValue = "")
        {
            var args = new PromptArguments(title, message, accept, cancel, placeholder, maxLength, keyboard, initialValue);
            MessagingCenter.Send(this, PromptSignalName, args);
            return args.Result.Task;
        }

        public void ForceLayout() => LayoutChanged?.Invoke(this, EventArgs.Empty);

        public bool SendBackButtonPressed() => OnBackButtonPressed();

        protected virtual bool OnBackButtonPressed()
        {
            var modal = Application.ModalPages;
            if (modal.Count > 0 && modal[modal.Count - 1] == this)
            {
                Application.PopModal();
                return true;
            }
            return false;
        }

        protected virtual void OnAppearing() { }

        protected virtual void OnDisappearing() { }

        public void SendAppearing()
        {
            if (_appeared) return;
            _appeared = true;
            if (IsBusy) MessagingCenter.Send(this, BusySetSignalName, true);
            OnAppearing();
            Appearing?.Invoke(this, EventArgs.Empty);
            Application.Current?.OnPageAppearing(this);
            (VisibleChild as Page)?.SendAppearing();
        }

        public void SendDisappearing()
        {
            if (!_appeared) return;
            (VisibleChild as Page)?.SendDisappearing();
            _appeared = false;
            if (IsBusy) MessagingCenter.Send(this, BusySetSignalName, false);
            OnDisappearing();
            Disappearing?.Invoke(this, EventArgs.Empty);
            Application.Current?.OnPageDisappearing(this);
        }

        // The child page shown inside this one (NavigationPage, TabbedPage, CarouselPage).
        internal virtual Page VisibleChild => null;
    }

    public class TemplatedPage : Page, IControlTemplated
    {
        public static readonly BindableProperty ControlTemplateProperty = BindableProperty.Create(nameof(ControlTemplate), typeof(ControlTemplate), typeof(TemplatedPage), null,
            propertyChanged: (b, o, n) => ((TemplatedPage)b).ApplyTemplate());

        View _templateRoot;

        public ControlTemplate ControlTemplate { get => (ControlTemplate)GetValue(ControlTemplateProperty); set => SetValue(ControlTemplateProperty, value); }

        internal virtual View UntemplatedContent => null;

        protected virtual void OnApplyTemplate() { }

        protected object GetTemplateChild(string name) => _templateRoot?.FindByName(name);

        internal void ApplyTemplate()
        {
            if (_templateRoot != null) RemoveLogicalChild(_templateRoot);
            _templateRoot = null;
            var content = UntemplatedContent;
            if (content != null && content.Parent == this) RemoveLogicalChild(content);
            if (ControlTemplate == null)
            {
                if (content != null) AddLogicalChild(content);
            }
            else
            {
                _templateRoot = ControlTemplate.CreateContent() as View;
                if (_templateRoot != null)
                {
                    Walk(_templateRoot, e => e.TemplatedParent = this);
                    AddLogicalChild(_templateRoot);
                    void Fill(Element e)
                    {
                        if (e is ContentPresenter p) p.Content = content;
                        foreach (var c in e.InternalLogical.ToList()) Fill(c);
                    }
                    Fill(_templateRoot);
                }
            }
            OnApplyTemplate();
        }
    }

    [ContentProperty(nameof(Content))]
    public class ContentPage : TemplatedPage
    {
        public static readonly BindableProperty ContentProperty = BindableProperty.Create(nameof(Content), typeof(View), typeof(ContentPage), null,
            propertyChanged: (b, o, n) =>
            {
                var p = (ContentPage)b;
                if (o is View old && old.Parent == p) p.RemoveLogicalChild(old);
                if (p.ControlTemplate == null) { if (n is View v) p.AddLogicalChild(v); }
                else p.ApplyTemplate();
            });

        public View Content { get => (View)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }

        internal override View UntemplatedContent => Content;
    }

    public class NavigationEventArgs : EventArgs
    {
        public NavigationEventArgs(Page page) => Page = page;

        public Page Page { get; }
    }

    public class NavigationPage : Page, IPageContainer<Page>
    {
        public static readonly BindableProperty HasNavigationBarProperty = BindableProperty.CreateAttached("HasNavigationBar", typeof(bool), typeof(Page), true);
        public static readonly BindableProperty HasBackButtonProperty = BindableProperty.CreateAttached("HasBackButton", typeof(bool), typeof(NavigationPage), true);
        public static readonly BindableProperty TitleViewProperty = BindableProperty.CreateAttached("TitleView", typeof(View), typeof(NavigationPage), null);
        public static readonly BindableProperty BarBackgroundColorProperty = BindableProperty.Create(nameof(BarBackgroundColor), typeof(Color), typeof(NavigationPage), Color.Default);
        public static readonly BindableProperty BarTextColorProperty = BindableProperty.Create(nameof(BarTextColor), typeof(Color), typeof(NavigationPage), Color.Default);
        static readonly BindablePropertyKey CurrentPagePropertyKey = BindableProperty.CreateReadOnly(nameof(CurrentPage), typeof(Page), typeof(NavigationPage), null);
        static readonly BindablePropertyKey RootPagePropertyKey = BindableProperty.CreateReadOnly(nameof(RootPage), typeof(Page), typeof(NavigationPage), null);
        public static readonly BindableProperty CurrentPageProperty = CurrentPagePropertyKey.BindableProperty;
        public static readonly BindableProperty RootPageProperty = RootPagePropertyKey.BindableProperty;

        internal readonly List<Page> Stack = new List<Page>();

        public NavigationPage() { }

        public NavigationPage(Page root) => PushPage(root);

        public event EventHandler<NavigationEventArgs> Pushed;
        public event EventHandler<NavigationEventArgs> Popped;
        public event EventHandler<NavigationEventArgs> PoppedToRoot;

        public Color BarBackgroundColor { get => (Color)GetValue(BarBackgroundColorProperty); set => SetValue(BarBackgroundColorProperty, value); }
        public Color BarTextColor { get => (Color)GetValue(BarTextColorProperty); set => SetValue(BarTextColorProperty, value); }
        public Page CurrentPage => (Page)GetValue(CurrentPageProperty);
        public Page RootPage => (Page)GetValue(RootPageProperty);
        public IEnumerable<Page> Pages => Stack.ToList();
        public int StackDepth => Stack.Count;

        internal override Page VisibleChild => CurrentPage;

        public static bool GetHasNavigationBar(BindableObject page) => (bool)page.GetValue(HasNavigationBarProperty);
        public static void SetHasNavigationBar(BindableObject page, bool value) => page.SetValue(HasNavigationBarProperty, value);
        public static bool GetHasBackButton(Page page) => (bool)page.GetValue(HasBackButtonProperty);
        public static void SetHasBackButton(Page page, bool value) => page.SetValue(HasBackButtonProperty, value);
        public static View GetTitleView(BindableObject bindable) => (View)bindable.GetValue(TitleViewProperty);
        public static void SetTitleView(BindableObject bindable, View value) => bindable.SetValue(TitleViewProperty, value);

        void PushPage(Page page)
        {
            if (page == null) throw new ArgumentNullException(nameof(page));
            if (Stack.Contains(page)) throw new InvalidOperationException("Page must not already be in the navigation stack.");
            Stack.Add(page);
            AddLogicalChild(page);
            SetValue(CurrentPagePropertyKey, page);
            if (Stack.Count == 1) SetValue(RootPagePropertyKey, page);
        }

        public Task PushAsync(Page page) => PushAsync(page, true);

        public Task PushAsync(Page page, bool animated)
        {
            var old = CurrentPage;
            if (HasAppeared) old?.SendDisappearing();
            PushPage(page);
            Pushed?.Invoke(this, new NavigationEventArgs(page));
            if (HasAppeared) page.SendAppearing();
            return Task.CompletedTask;
        }

        public Task<Page> PopAsync() => PopAsync(true);

        public Task<Page> PopAsync(bool animated)
        {
            if (Stack.Count <= 1) return Task.FromResult<Page>(null);
            var page = Stack[Stack.Count - 1];
            if (HasAppeared) page.SendDisappearing();
            Stack.RemoveAt(Stack.Count - 1);
            SetValue(CurrentPagePropertyKey, Stack[Stack.Count - 1]);
            RemoveLogicalChild(page);
            Popped?.Invoke(this, new NavigationEventArgs(page));
            if (HasAppeared) CurrentPage.SendAppearing();
            return Task.FromResult(page);
        }

        public Task PopToRootAsync() => PopToRootAsync(true);

        public Task PopToRootAsync(bool animated)
        {
            if (Stack.Count <= 1) return Task.CompletedTask;
            if (HasAppeared) CurrentPage.SendDisappearing();
            var removed = Stack.Skip(1).ToList();
            Stack.RemoveRange(1, Stack.Count - 1);
            SetValue(CurrentPagePropertyKey, Stack[0]);
            foreach (var p in removed) RemoveLogicalChild(p);
            foreach (var p in removed) Popped?.Invoke(this, new NavigationEventArgs(p));
            PoppedToRoot?.Invoke(this, new NavigationEventArgs(Stack[0]));
            if (HasAppeared) Stack[0].SendAppearing();
            return Task.CompletedTask;
        }

        public void InsertPageBefore(Page page, Page before)
        {
            // Only a missing or absent before page is rejected here; inserting a page that is
            // already in the stack is allowed and gives a duplicate entry, whereas Xamarin.Forms
            // throws an ArgumentException for that and for null arguments.
            var i = Stack.IndexOf(before);
            if (i < 0) throw new ArgumentException("before must be a child of the NavigationPage", nameof(before));
            Stack.Insert(i, page);
            AddLogicalChild(page, i);
            if (i == 0) SetValue(RootPagePropertyKey, page);
        }

        public void RemovePage(Page page)
        {
            // When the current page is also the root (stack depth 1), the PopAsync call returns a
            // null result and nothing is removed, with no error; Xamarin.Forms throws an
            // InvalidOperationException when asked to remove the root while it is displayed.
            if (page == CurrentPage)
            {
                PopAsync();
                return;
            }
            if (!Stack.Remove(page)) throw new ArgumentException("Page to remove must be contained on this Navigation Page");
            RemoveLogicalChild(page);
            SetValue(RootPagePropertyKey, Stack.FirstOrDefault());
        }

        protected override bool OnBackButtonPressed()
        {
            if (CurrentPage?.SendBackButtonPressed() == true) return true;
            if (Stack.Count > 1)
            {
                PopAsync();
                return true;
            }
            return base.OnBackButtonPressed();
        }
    }

    public abstract class MultiPage<T> : Page, IPageContainer<T> where T : Page
    {
        public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(MultiPage<>), null, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((MultiPage<T>)b).OnSelectedItem(n));

        readonly ChildList<T> _children;
        T _current;

        protected MultiPage()
        {
            _children = new ChildList<T>(this, p =>
            {
                if (_current == null) CurrentPage = p;
            }, p =>
            {
                if (_current == p) CurrentPage = _children.FirstOrDefault();
            });
        }

        public event EventHandler CurrentPageChanged;

        public IList<T> Children => _children;
        public object SelectedItem { get => GetValue(SelectedItemProperty); set => SetValue(SelectedItemProperty, value); }

        public T CurrentPage
        {
            get => _current;
            set
            {
                if (_current == value) return;
                var old = _current;
                OnPropertyChanging();
                if (HasAppeared) old?.SendDisappearing();
                _current = value;
                OnPropertyChanged();
                SelectedItem = value;
                OnCurrentPageChanged();
                if (HasAppeared) value?.SendAppearing();
            }
        }

        internal override Page VisibleChild => CurrentPage;

        protected virtual void OnCurrentPageChanged() => CurrentPageChanged?.Invoke(this, EventArgs.Empty);

        protected override bool OnBackButtonPressed() => CurrentPage?.SendBackButtonPressed() == true || base.OnBackButtonPressed();

        void OnSelectedItem(object item)
        {
            var page = item as T;
            if (page != null) CurrentPage = page;
        }
    }

    [ContentProperty(nameof(Children))]
    public class TabbedPage : MultiPage<Page>
    {
        public static readonly BindableProperty BarBackgroundColorProperty = BindableProperty.Create(nameof(BarBackgroundColor), typeof(Color), typeof(TabbedPage), Color.Default);
        public static readonly BindableProperty BarTextColorProperty = BindableProperty.Create(nameof(BarTextColor), typeof(Color), typeof(TabbedPage), Color.Default);
        public static readonly BindableProperty UnselectedTabColorProperty = BindableProperty.Create(nameof(UnselectedTabColor), typeof(Color), typeof(TabbedPage), Color.Default);
        public static readonly BindableProperty SelectedTabColorProperty = BindableProperty.Create(nameof(SelectedTabColor), typeof(Color), typeof(TabbedPage), Color.Default);

        public Color BarBackgroundColor { get => (Color)GetValue(BarBackgroundColorProperty); set => SetValue(BarBackgroundColorProperty, value); }
        public Color BarTextColor { get => (Color)GetValue(BarTextColorProperty); set => SetValue(BarTextColorProperty, value); }
        public Color UnselectedTabColor { get => (Color)GetValue(UnselectedTabColorProperty); set => SetValue(UnselectedTabColorProperty, value); }
        public Color SelectedTabColor { get => (Color)GetValue(SelectedTabColorProperty); set => SetValue(SelectedTabColorProperty, value); }

        public static Color GetBarTextColor(BindableObject bindable) => (Color)bindable.GetValue(BarTextColorProperty);
        public static void SetBarTextColor(BindableObject bindable, Color value) => bindable.SetValue(BarTextColorProperty, value);
    }

    public interface IApplicationController { }

    public class Application : Element, IResourcesProvider, IApplicationController
    {
        static Application _current;
        static readonly List<Page> Modals = new List<Page>();
        Page _mainPage;
        ResourceDictionary _resources;

        public Application()
        {
            Current = this;
            Modals.Clear();
            NameScope.SetNameScope(this, new NameScope());
        }

        public static Application Current
        {
            get => _current;
            set => _current = value;
        }

        public event EventHandler<Page> PageAppearing;
        public event EventHandler<Page> PageDisappearing;

        public IDictionary<string, object> Properties { get; } = new Dictionary<string, object>();

        public Page MainPage
        {
            get => _mainPage;
            set
            {
                if (value == null) throw new ArgumentNullException(nameof(value));
                if (_mainPage == value) return;
                OnPropertyChanging();
                var old = _mainPage;
                if (old != null)
                {
                    old.SendDisappearing();
                    RemoveLogicalChild(old);
                }
                _mainPage = value;
                AddLogicalChild(value, 0);
                OnPropertyChanged();
                if (Modals.Count == 0) value.SendAppearing();
            }
        }

        public bool IsResourcesCreated => _resources != null;

        public ResourceDictionary Resources
        {
            get
            {
                if (_resources == null) Resources = new ResourceDictionary();
                return _resources;
            }
            set
            {
                if (_resources == value) return;
                if (_resources != null) _resources.ValuesChanged -= ResourcesChanged;
                _resources = value;
                if (value != null) value.ValuesChanged += ResourcesChanged;
                ResourcesChanged(this, EventArgs.Empty);
            }
        }

        void ResourcesChanged(object sender, EventArgs e) => Walk(this, x => x.OnResourcesChanged());

        internal static IReadOnlyList<Page> ModalPages => Modals;

        internal static Task PushModal(Page page)
        {
            var top = Modals.LastOrDefault() ?? _current?.MainPage;
            top?.SendDisappearing();
            Modals.Add(page);
            if (_current != null) _current.AddLogicalChild(page);
            page.SendAppearing();
            return Task.CompletedTask;
        }

        internal static Task<Page> PopModal()
        {
            if (Modals.Count == 0) throw new InvalidOperationException("PopModalAsync failed because modal stack is currently empty.");
            var page = Modals[Modals.Count - 1];
            page.SendDisappearing();
            Modals.RemoveAt(Modals.Count - 1);
            _current?.RemoveLogicalChild(page);
            (Modals.LastOrDefault() ?? _current?.MainPage)?.SendAppearing();
            return Task.FromResult(page);
        }

        internal void OnPageAppearing(Page page) => PageAppearing?.Invoke(this, page);

        internal void OnPageDisappearing(Page page) => PageDisappearing?.Invoke(this, page);

        /// <summary>
        /// Nothing is written anywhere: Properties lives only in memory for this object's lifetime,
        /// whereas Xamarin.Forms serializes the dictionary to the device's storage so it survives a
        /// restart.
        /// </summary>
        public Task SavePropertiesAsync() => Task.CompletedTask;

        protected virtual void OnStart() { }

        protected virtual void OnSleep() { }

        protected virtual void OnResume() { }

        protected virtual void OnAppLinkRequestReceived(Uri uri) { }

        public void SendStart() => OnStart();

        public void SendSleep() => OnSleep();

        public void SendResume() => OnResume();

        public void SendOnAppLinkRequestReceived(Uri uri) => OnAppLinkRequestReceived(uri);

        // Leaves the modal stack empty (a new application replaces the old one in tests).
        public static void ClearModalStack() => Modals.Clear();
    }
}

namespace Xamarin.Forms.Internals
{
    public class AlertArguments
    {
        public AlertArguments(string title, string message, string accept, string cancel)
        {
            Title = title;
            Message = message;
            Accept = accept;
            Cancel = cancel;
        }

        public string Title { get; }
        public string Message { get; }
        public string Accept { get; }
        public string Cancel { get; }
        public FlowDirection FlowDirection { get; set; }
        public TaskCompletionSource<bool> Result { get; } = new TaskCompletionSource<bool>();

        public void SetResult(bool result) => Result.TrySetResult(result);
    }

    public class ActionSheetArguments
    {
        public ActionSheetArguments(string title, string cancel, string destruction, IEnumerable<string> buttons)
        {
            Title = title;
            Cancel = cancel;
            Destruction = destruction;
            Buttons = buttons?.Where(b => b != null).ToList() ?? new List<string>();
        }

        public string Title { get; }
        public string Cancel { get; }
        public string Destruction { get; }
        public IEnumerable<string> Buttons { get; }
        public FlowDirection FlowDirection { get; set; }
        public TaskCompletionSource<string> Result { get; } = new TaskCompletionSource<string>();

        public void SetResult(string result) => Result.TrySetResult(result);
    }

    public class PromptArguments
    {
        public PromptArguments(string title, string message, string accept = "OK", string cancel = "Cancel", string placeholder = null, int maxLength = -1,
            Keyboard keyboard = default, string initialValue = "")
        {
            Title = title;
            Message = message;
            Accept = accept;
            Cancel = cancel;
            Placeholder = placeholder;
            MaxLength = maxLength;
            Keyboard = keyboard ?? Keyboard.Default;
            InitialValue = initialValue;
        }

        public string Title { get; }
        public string Message { get; }
        public string Accept { get; }
        public string Cancel { get; }
        public string Placeholder { get; }
        public int MaxLength { get; }
        public Keyboard Keyboard { get; }
        public string InitialValue { get; }
        public TaskCompletionSource<string> Result { get; } = new TaskCompletionSource<string>();

        public void SetResult(string text) => Result.TrySetResult(text);
    }
}

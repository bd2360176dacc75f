// Stand-in for Xamarin.Forms.Platform.Android: the activity that hosts the Forms app, Forms.Init, and the renderer and
// effect bases the head derives from. Nothing is rendered: the console device reads the Forms pages themselves.
using System;
using System.ComponentModel;
using System.Threading;
using Android.Content;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    public static class Forms
    {
        public static bool IsInitialized { get; private set; }

        // Device.BeginInvokeOnMainThread and Device.StartTimer run on the device's main thread from now on.
        public static void Init(Context activity, Android.OS.Bundle bundle)
        {
            // Only Device.PlatformServices is set here; the real Forms.Init also registers the
            // platform's renderers and effects and sets up device information and resources, which
            // this stub never does.
            Device.PlatformServices = new AndroidPlatformServices(Android.App.Application.SynchronizationContext);
            IsInitialized = true;
        }

        private class AndroidPlatformServices : IPlatformServices
        {
            private readonly SynchronizationContext _mainThread;

            public AndroidPlatformServices(SynchronizationContext mainThread) => _mainThread = mainThread;

            public bool IsInvokeRequired => _mainThread != null && SynchronizationContext.Current != _mainThread;

            public void BeginInvokeOnMainThread(Action action)
            {
                // With no main-thread context the action runs at once on the caller's thread, so
                // StartTimer's callbacks then run on thread-pool threads; the real Android
                // services post them to the main looper.
                if (_mainThread is null) action();
                else _mainThread.Post(_ => action(), null);
            }

            public void StartTimer(TimeSpan interval, Func<bool> callback)
            {
                Timer timer = null;
                timer = new Timer(_ => BeginInvokeOnMainThread(() =>
                {
                    if (!callback()) timer.Dispose();
                }), null, interval, interval);
            }
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : global::Android.App.Activity
    {
        public Application Application { get; private set; }

        // Keeps the app and sends it OnStart once the activity's start has run, on the main thread; a link the activity
        // was started for goes to the app.
        protected void LoadApplication(Application application)
        {
            Application = application ?? throw new ArgumentNullException(nameof(application));
            new global::Android.OS.Handler(global::Android.OS.Looper.MainLooper).Post(application.SendStart);
            SendAppLink(Intent);
        }

        protected override void OnNewIntent(Intent intent)
        {
            base.OnNewIntent(intent);
            SendAppLink(intent);
        }

        // A view intent's address is a link the app is opened by.
        private void SendAppLink(Intent intent)
        {
            if (intent?.Action == Intent.ActionView && intent.Data != null)
                Application?.SendOnAppLinkRequestReceived(new Uri(intent.DataString));
        }

        // The top page (a modal one first) gets the back button; unhandled, the app would go to the background.
        public override void OnBackPressed()
        {
            var modals = Application?.MainPage?.Navigation.ModalStack;
            var top = modals?.Count > 0 ? modals[modals.Count - 1] : Application?.MainPage;
            top?.SendBackButtonPressed();
        }

        protected virtual void OnResume() => Application?.SendResume();

        protected virtual void OnPause() => Application?.SendSleep();

        // How the device brings the app back to the front or sends it away.
        public void PerformResume() => OnResume();

        public void PerformPause() => OnPause();
    }

    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement)
        {
            OldElement = oldElement;
            NewElement = newElement;
        }

        public TElement OldElement { get; }

        public TElement NewElement { get; }
    }

    public abstract class ViewRenderer<TView, TNativeView> : global::Android.Views.ViewGroup, IEffectControlProvider
        where TView : View where TNativeView : global::Android.Views.View
    {
        protected ViewRenderer(Context context) : base(context)
        {
        }

        public TView Element { get; private set; }

        public TNativeView Control { get; private set; }

        public void SetElement(TView element)
        {
            var old = Element;
            if (old != null) old.PropertyChanged -= OnElementPropertyChanged;
            Element = element;
            if (element != null) element.PropertyChanged += OnElementPropertyChanged;
            OnElementChanged(new ElementChangedEventArgs<TView>(old, element));
            if (element != null) element.EffectControlProvider = this;
        }

        // The element's platform effects act on this renderer and its native control.
        void IEffectControlProvider.RegisterEffect(Effect effect)
        {
            if (effect is PlatformEffect platformEffect)
            {
                platformEffect.Container = this;
                platformEffect.Control = Control;
            }
        }

        protected void SetNativeControl(TNativeView control)
        {
            Control = control;
            AddView(control);
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<TView> e)
        {
        }

        protected virtual void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }
    }

    public class WebViewRenderer : ViewRenderer<WebView, global::Android.Webkit.WebView>
    {
        public WebViewRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<WebView> e)
        {
            if (Control is null && e.NewElement != null) SetNativeControl(new global::Android.Webkit.WebView(Context));
        }
    }

    public class EditorRenderer : ViewRenderer<Editor, global::Android.Widget.EditText>
    {
        public EditorRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Editor> e)
        {
            if (Control is null && e.NewElement != null) SetNativeControl(new global::Android.Widget.EditText(Context));
        }
    }

    public abstract class PlatformEffect : PlatformEffect<global::Android.Views.ViewGroup, global::Android.Views.View>
    {
    }

    public static class ColorExtensions
    {
        public static global::Android.Graphics.Color ToAndroid(this Color color) =>
            new global::Android.Graphics.Color(((int)(color.A * 255) << 24) | ((int)(color.R * 255) << 16) | ((int)(color.G * 255) << 8) | (int)(color.B * 255));
    }
}

namespace Xamarin.Forms.Platform.Android.AppCompat
{
    /// <summary>
    /// Only the element and its PropertyChanged subscription are tracked; the real renderer also
    /// builds the tab bar and the native views of the tabs.
    /// </summary>
    public class TabbedPageRenderer : global::Android.Views.ViewGroup
    {
        public TabbedPageRenderer(Context context) : base(context)
        {
        }

        public TabbedPage Element { get; private set; }

        protected global::Android.Views.ViewGroup ViewGroup => this;

        public void SetElement(TabbedPage element)
        {
            var old = Element;
            if (old != null) old.PropertyChanged -= OnElementPropertyChanged;
            Element = element;
            if (element != null) element.PropertyChanged += OnElementPropertyChanged;
            OnElementChanged(new ElementChangedEventArgs<TabbedPage>(old, element));
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<TabbedPage> e)
        {
        }

        protected virtual void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }
    }
}

// Stand-in for Xamarin.Forms: Command, MessagingCenter, Device (main thread through Device.PlatformServices), OnPlatform/OnIdiom,
// animations (they finish at once with their end values) and ContentPropertyAttribute.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public sealed class ContentPropertyAttribute : Attribute
    {
        public ContentPropertyAttribute(string name) => Name = name;

        public string Name { get; }
    }

    public class Command : ICommand
    {
        readonly Func<object, bool> _canExecute;
        readonly Action<object> _execute;

        public Command(Action<object> execute)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
        }

        public Command(Action execute) : this(o => execute()) { if (execute == null) throw new ArgumentNullException(nameof(execute)); }

        public Command(Action<object> execute, Func<object, bool> canExecute) : this(execute) =>
            _canExecute = canExecute ?? throw new ArgumentNullException(nameof(canExecute));

        public Command(Action execute, Func<bool> canExecute) : this(o => execute(), o => canExecute())
        {
            if (execute == null) throw new ArgumentNullException(nameof(execute));
            if (canExecute == null) throw new ArgumentNullException(nameof(canExecute));
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter) => _canExecute == null || _canExecute(parameter);

        public void Execute(object parameter) => _execute(parameter);

        public void ChangeCanExecute() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);
    }

    public sealed class Command<T> : Command
    {
        public Command(Action<T> execute) : base(o => { if (IsValid(o)) execute((T)o); }) { if (execute == null) throw new ArgumentNullException(nameof(execute)); }

        public Command(Action<T> execute, Func<T, bool> canExecute) : base(o => { if (IsValid(o)) execute((T)o); }, o => IsValid(o) && canExecute((T)o))
        {
            if (execute == null) throw new ArgumentNullException(nameof(execute));
            if (canExecute == null) throw new ArgumentNullException(nameof(canExecute));
        }

        static bool IsValid(object o) =>
            o == null ? !typeof(T).IsValueType || Nullable.GetUnderlyingType(typeof(T)) != null : o is T;
    }

    public class MessagingCenter
    {
        sealed class Subscription
        {
            public WeakReference Subscriber;
            public object Source;
            public Action<object, object> Callback;
        }

        static readonly Dictionary<(string, Type, Type), List<Subscription>> Subs = new Dictionary<(string, Type, Type), List<Subscription>>();

        public static void Send<TSender, TArgs>(TSender sender, string message, TArgs args) where TSender : class => InnerSend(message, typeof(TSender), typeof(TArgs), sender, args);
        public static void Send<TSender>(TSender sender, string message) where TSender : class => InnerSend(message, typeof(TSender), null, sender, null);
        public static void Subscribe<TSender, TArgs>(object subscriber, string message, Action<TSender, TArgs> callback, TSender source = null) where TSender : class =>
            InnerSubscribe(subscriber, message, typeof(TSender), typeof(TArgs), source, (s, a) => callback((TSender)s, (TArgs)a));
        public static void Subscribe<TSender>(object subscriber, string message, Action<TSender> callback, TSender source = null) where TSender : class =>
            InnerSubscribe(subscriber, message, typeof(TSender), null, source, (s, a) => callback((TSender)s));
        public static void Unsubscribe<TSender, TArgs>(object subscriber, string message) where TSender : class => InnerUnsubscribe(message, typeof(TSender), typeof(TArgs), subscriber);
        public static void Unsubscribe<TSender>(object subscriber, string message) where TSender : class => InnerUnsubscribe(message, typeof(TSender), null, subscriber);

        static void InnerSend(string message, Type senderType, Type argType, object sender, object args)
        {
            List<Subscription> list;
            lock (Subs)
            {
                if (!Subs.TryGetValue((message, senderType, argType), out var subs)) return;
                subs.RemoveAll(s => !s.Subscriber.IsAlive);
                list = subs.ToList();
            }
            foreach (var s in list)
                if (s.Subscriber.IsAlive && (s.Source == null || ReferenceEquals(s.Source, sender))) s.Callback(sender, args);
        }

        static void InnerSubscribe(object subscriber, string message, Type senderType, Type argType, object source, Action<object, object> callback)
        {
            if (subscriber == null) throw new ArgumentNullException(nameof(subscriber));
            lock (Subs)
            {
                if (!Subs.TryGetValue((message, senderType, argType), out var list)) Subs[(message, senderType, argType)] = list = new List<Subscription>();
                list.Add(new Subscription { Subscriber = new WeakReference(subscriber), Source = source, Callback = callback });
            }
        }

        static void InnerUnsubscribe(string message, Type senderType, Type argType, object subscriber)
        {
            lock (Subs)
                if (Subs.TryGetValue((message, senderType, argType), out var list))
                    list.RemoveAll(s => !s.Subscriber.IsAlive || ReferenceEquals(s.Subscriber.Target, subscriber));
        }

        // Forgets every subscription (tests start a new application).
        public static void ClearSubscribers()
        {
            lock (Subs) Subs.Clear();
        }
    }

    public static class Device
    {
        public const string iOS = "iOS";
        public const string Android = "Android";
        public const string UWP = "UWP";
        public const string macOS = "macOS";
        public const string GTK = "GTK";
        public const string Tizen = "Tizen";
        public const string WPF = "WPF";

        // Set by Forms.Init to post onto the device's main thread; null: run inline / on a timer thread.
        public static IPlatformServices PlatformServices { get; set; }

        /// <summary>
        /// Settable here, with Android as the default; in Xamarin.Forms the value comes from the
        /// platform services.
        /// </summary>
        public static string RuntimePlatform { get; set; } = Android;
        public static TargetIdiom Idiom { get; set; } = TargetIdiom.Phone;
        public static FlowDirection FlowDirection { get; set; } = FlowDirection.LeftToRight;
        public static bool IsInvokeRequired => PlatformServices?.IsInvokeRequired ?? false;

        public static void BeginInvokeOnMainThread(Action action)
        {
            if (PlatformServices != null) PlatformServices.BeginInvokeOnMainThread(action);
            else action();
        }

        public static Task InvokeOnMainThreadAsync(Action action) => InvokeOnMainThreadAsync(() => { action(); return true; });

        public static Task<T> InvokeOnMainThreadAsync<T>(Func<T> func)
        {
            var tcs = new TaskCompletionSource<T>();
            BeginInvokeOnMainThread(() =>
            {
                try { tcs.SetResult(func()); }
                catch (Exception e) { tcs.SetException(e); }
            });
            return tcs.Task;
        }

        public static Task InvokeOnMainThreadAsync(Func<Task> funcTask) => InvokeOnMainThreadAsync<object>(async () => { await funcTask(); return null; });

        public static Task<T> InvokeOnMainThreadAsync<T>(Func<Task<T>> funcTask)
        {
            var tcs = new TaskCompletionSource<T>();
            BeginInvokeOnMainThread(async () =>
            {
                try { tcs.SetResult(await funcTask()); }
                catch (Exception e) { tcs.SetException(e); }
            });
            return tcs.Task;
        }

        public static void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            if (PlatformServices != null)
            {
                PlatformServices.StartTimer(interval, callback);
                return;
            }
            Timer timer = null;
            timer = new Timer(_ =>
            {
                if (!callback()) timer.Dispose();
            }, null, interval, interval);
        }

        public static double GetNamedSize(NamedSize size, Element targetElement) => GetNamedSize(size, targetElement?.GetType());

        /// <summary>
        /// Returns fixed sizes from this table and ignores the element type and useOldSizes, unlike
        /// Xamarin.Forms, which asks the platform services for the size.
        /// </summary>
        public static double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes = false)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 14;
                case NamedSize.Medium: return 17;
                case NamedSize.Large: return 22;
                case NamedSize.Body: return 16;
                case NamedSize.Header: return 96;
                case NamedSize.Title: return 24;
                case NamedSize.Subtitle: return 16;
                case NamedSize.Caption: return 12;
                default: return 14;
            }
        }

        public static double GetNamedSize(NamedSize size, Type targetElementType) => GetNamedSize(size, targetElementType, false);
    }

    [ContentProperty(nameof(Platforms))]
    public class OnPlatform<T>
    {
        public OnPlatform() => Platforms = new List<On>();

        public T Default { get; set; }
        public IList<On> Platforms { get; }

        public static implicit operator T(OnPlatform<T> onPlatform)
        {
            foreach (var on in onPlatform.Platforms)
                if (on.Platform != null && on.Platform.Contains(Device.RuntimePlatform)) return ConvertOn<T>(on.Value);
            return onPlatform.Default;
        }

        internal static TValue ConvertOn<TValue>(object value)
        {
            if (value is string s && typeof(TValue) != typeof(string) && typeof(TValue) != typeof(object)) return (TValue)TypeConversion.FromString(s, typeof(TValue));
            var v = value;
            return TypeConversion.TryConvert(ref v, typeof(TValue)) ? (TValue)v : default;
        }
    }

    [ContentProperty(nameof(Value))]
    public class On
    {
        [TypeConverter(typeof(ListStringTypeConverter))]
        public IList<string> Platform { get; set; }
        public object Value { get; set; }
    }

    public class OnIdiom<T>
    {
        public T Phone { get; set; }
        public T Tablet { get; set; }
        public T Desktop { get; set; }
        public T TV { get; set; }
        public T Watch { get; set; }
        public T Default { get; set; }

        public static implicit operator T(OnIdiom<T> onIdiom)
        {
            switch (Device.Idiom)
            {
                case TargetIdiom.Phone: return onIdiom.Phone;
                case TargetIdiom.Tablet: return onIdiom.Tablet;
                case TargetIdiom.Desktop: return onIdiom.Desktop;
                case TargetIdiom.TV: return onIdiom.TV;
                case TargetIdiom.Watch: return onIdiom.Watch;
                default: return onIdiom.Default;
            }
        }
    }

    // Animations: nothing is drawn, so each one applies its end value at once and reports completion.
    public class Animation : System.Collections.IEnumerable
    {
        readonly List<Animation> _children = new List<Animation>();
        readonly Action<double> _step;
        readonly double _start, _end;
        readonly Action _finished;
        readonly Easing _easing;

        public System.Collections.IEnumerator GetEnumerator() => _children.GetEnumerator();

        public Animation() { }

        public Animation(Action<double> callback, double start = 0.0f, double end = 1.0f, Easing easing = null, Action finished = null)
        {
            _step = callback;
            _start = start;
            _end = end;
            _easing = easing ?? Easing.Linear;
            _finished = finished;
        }

        /// <summary>
        /// beginAt and finishAt are ignored, so every child runs fully, in the order added, after
        /// this animation's own step; Xamarin.Forms instead runs each child over its share of the
        /// parent's time.
        /// </summary>
        public void Add(double beginAt, double finishAt, Animation animation) => _children.Add(animation);

        public Animation Insert(double beginAt, double finishAt, Animation animation)
        {
            Add(beginAt, finishAt, animation);
            return this;
        }

        /// <summary>
        /// Runs the whole tree synchronously before returning and ignores owner, name, rate,
        /// length, easing and repeat, so finished always gets 1.0 and false (not cancelled);
        /// Xamarin.Forms ticks the animation over length milliseconds.
        /// </summary>
        public void Commit(IAnimatable owner, string name, uint rate = 16, uint length = 250, Easing easing = null, Action<double, bool> finished = null, Func<bool> repeat = null)
        {
            Run();
            finished?.Invoke(1.0, false);
        }

        internal void Run()
        {
            // Only the end value reaches the callback, since start and easing are stored but never
            // applied, so a callback gets one call with end rather than eased steps from start.
            _step?.Invoke(_end);
            foreach (var c in _children) c.Run();
            _finished?.Invoke();
        }
    }

    public static class AnimationExtensions
    {
        /// <summary>
        /// Always false, since no animation is ever left running; Xamarin.Forms returns true when
        /// it aborts a running animation with that handle.
        /// </summary>
        public static bool AbortAnimation(this IAnimatable self, string handle) => false;

        public static bool AnimationIsRunning(this IAnimatable self, string handle) => false;
    }

    public static class ViewExtensions
    {
        static Task<bool> Done() => Task.FromResult(false);

        public static void CancelAnimations(this VisualElement view) { }

        /// <summary>
        /// Length and easing are ignored and the property is set at once; the task is already
        /// complete with false, the result Xamarin.Forms gives for an animation that was not
        /// cancelled.
        /// </summary>
        public static Task<bool> FadeTo(this VisualElement view, double opacity, uint length = 250, Easing easing = null) { view.Opacity = opacity; return Done(); }

        public static Task<bool> LayoutTo(this VisualElement view, Rectangle bounds, uint length = 250, Easing easing = null) { view.Layout(bounds); return Done(); }

        public static Task<bool> RotateTo(this VisualElement view, double rotation, uint length = 250, Easing easing = null) { view.Rotation = rotation; return Done(); }

        public static Task<bool> ScaleTo(this VisualElement view, double scale, uint length = 250, Easing easing = null) { view.Scale = scale; return Done(); }

        public static Task<bool> TranslateTo(this VisualElement view, double x, double y, uint length = 250, Easing easing = null)
        {
            view.TranslationX = x;
            view.TranslationY = y;
            return Done();
        }
    }
}

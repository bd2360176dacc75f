// Stand-in for Mono.Android: the few Android types the head calls. There is no phone here: the console device
// (stubs/Device) is the screen, so contexts, intents and views only carry what the head sets and report it.
using System;
using System.Collections.Generic;
using System.Threading;

namespace Android.Runtime
{
    public static class ResourceIdManager
    {
        public static void UpdateIdValues()
        {
        }
    }
}

namespace Java.Lang
{
    public class Object : IDisposable
    {
        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }
}

namespace Java.IO
{
    public class File : Java.Lang.Object
    {
        public File(string path) => Path = path;

        public string Path { get; }
    }
}

namespace Java.Util
{
    public class Locale : Java.Lang.Object
    {
        private readonly string _name;

        private Locale(string name) => _name = name;

        // The device's language, as Android names it (uk_UA, en_US); a console's C or POSIX (no language) counts as none set.
        public static Locale Default =>
            new Locale(Environment.GetEnvironmentVariable("LANG")?.Split('.')[0] is string lang && lang.Length > 0 && lang != "C" && lang != "POSIX" ? lang : "uk_UA");

        public override string ToString() => _name;
    }
}

namespace Android.OS
{
    public enum BuildVersionCodes
    {
        Lollipop = 21,
        O = 26,
        R = 30
    }

    public static class Build
    {
        public static class VERSION
        {
            public static BuildVersionCodes SdkInt => BuildVersionCodes.R;
        }
    }

    public class Bundle : Java.Lang.Object
    {
    }

    public class Looper : Java.Lang.Object
    {
        public static Looper MainLooper { get; } = new Looper();
    }

    public class Handler : Java.Lang.Object
    {
        public Handler(Looper looper)
        {
        }

        // Runs the action on the main thread (the device's), or at once when there is none.
        public bool Post(Action action)
        {
            var context = Android.App.Application.SynchronizationContext;
            if (context is null) action();
            else context.Post(_ => action(), null);
            return true;
        }
    }
}

namespace Android.Net
{
    public class Uri : Java.Lang.Object
    {
        private readonly string _text;

        private Uri(string text) => _text = text;

        public string Scheme => System.Uri.TryCreate(_text, UriKind.Absolute, out var uri) ? uri.Scheme : null;

        public string Host => System.Uri.TryCreate(_text, UriKind.Absolute, out var uri) ? uri.Host : null;

        public static Uri Parse(string uriString) => new Uri(uriString);

        public static Uri FromParts(string scheme, string ssp, string fragment) =>
            new Uri($"{scheme}:{ssp}{(fragment is null ? "" : "#" + fragment)}");

        public override string ToString() => _text;
    }
}

namespace Android.Content.PM
{
    public class ApplicationInfo : Java.Lang.Object
    {
        public int Uid { get; set; } = 10001;
    }

    public enum LaunchMode
    {
        Multiple = 0,
        SingleTop = 1
    }
}

namespace Android.Content.Res
{
    public class DisplayMetrics : Java.Lang.Object
    {
        public float Density { get; set; } = 2.75f;
        public int WidthPixels { get; set; } = 1080;
        public int HeightPixels { get; set; } = 2340;
    }

    public class Resources : Java.Lang.Object
    {
        public static Resources System { get; } = new Resources();

        public DisplayMetrics DisplayMetrics { get; } = new DisplayMetrics();
    }
}

namespace Android.Content
{
    [Flags]
    public enum ActivityFlags
    {
        NewTask = 0x10000000
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionMain = "android.intent.action.MAIN";
        public const string ActionView = "android.intent.action.VIEW";
        public const string CategoryDefault = "android.intent.category.DEFAULT";
        public const string CategoryBrowsable = "android.intent.category.BROWSABLE";
        public const string CategoryLauncher = "android.intent.category.LAUNCHER";

        public Intent(string action) => Action = action;

        // An intent for one activity of the app (as a notification's is).
        public Intent(Context packageContext, Type type) => Component = type.FullName;

        public string Action { get; private set; }

        public string Component { get; }

        public Android.Net.Uri Data { get; private set; }

        public string DataString => Data?.ToString();

        public ActivityFlags Flags { get; private set; }

        public IList<string> Categories { get; } = new List<string>();

        public IDictionary<string, object> Extras { get; } = new Dictionary<string, object>();

        public Intent SetAction(string action)
        {
            Action = action;
            return this;
        }

        public Intent PutExtra(string name, string value)
        {
            Extras[name] = value;
            return this;
        }

        public Intent PutExtra(string name, int value)
        {
            Extras[name] = value;
            return this;
        }

        public Intent AddCategory(string category)
        {
            Categories.Add(category);
            return this;
        }

        public Intent SetData(Android.Net.Uri data)
        {
            Data = data;
            return this;
        }

        public Intent AddFlags(ActivityFlags flags)
        {
            Flags |= flags;
            return this;
        }

        public override string ToString() =>
            $"{Action}{(Data is null ? "" : " " + Data)}{(Extras.Count == 0 ? "" : " " + string.Join(", ", Extras))}";
    }

    public class Context : Java.Lang.Object
    {
        public virtual Android.Content.Res.Resources Resources => Android.Content.Res.Resources.System;

        public virtual string PackageName => "com.telnoza.app";

        public virtual Android.Content.PM.ApplicationInfo ApplicationInfo { get; } = new Android.Content.PM.ApplicationInfo();

        // There is no other activity to start: the device is told which one was asked for.
        public virtual void StartActivity(Intent intent) => Android.App.Application.RaiseActivityStarted(intent);

        public Android.Graphics.Drawables.Drawable GetDrawable(int id) => new Android.Graphics.Drawables.Drawable { ResourceId = id };
    }
}

namespace Android.App
{
    public class Application : Android.Content.Context
    {
        public static Android.Content.Context Context { get; } = new Application();

        // The device's main thread; set by the device before the activity is created.
        public static SynchronizationContext SynchronizationContext { get; set; }

        // Raised for each activity the app asks to start (the device shows it).
        public static event Action<Android.Content.Intent> ActivityStarted;

        internal static void RaiseActivityStarted(Android.Content.Intent intent) => ActivityStarted?.Invoke(intent);
    }

    public class Activity : Android.Content.Context
    {
        // The intent that started the activity.
        public Android.Content.Intent Intent { get; set; }

        protected virtual void OnCreate(Android.OS.Bundle savedInstanceState)
        {
        }

        // A new intent for the running activity (a single-top one is not started again).
        protected virtual void OnNewIntent(Android.Content.Intent intent)
        {
        }

        public virtual void OnBackPressed()
        {
        }

        // How the device runs the activity's start, and hands it a new intent.
        public void PerformCreate(Android.OS.Bundle savedInstanceState) => OnCreate(savedInstanceState);

        public void PerformNewIntent(Android.Content.Intent intent) => OnNewIntent(intent);
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public Android.Content.PM.LaunchMode LaunchMode { get; set; }
    }

    // The intents an activity takes: it is started for one whose action, categories and data the filter names.
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions) => Actions = actions;

        public string[] Actions { get; }
        public string[] Categories { get; set; }
        public string DataScheme { get; set; }
        public string DataHost { get; set; }
    }
}

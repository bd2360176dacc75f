// Part of the device stand-in (stubs/Device): the phone that runs TelnoZa's Android head. It launches the MainLauncher
// activity on its main thread, shows the screen as text and acts on the screen as a user would. Tests use it directly.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace TelnoZa.Device
{
    public sealed partial class Phone : IDisposable
    {
        public const string Help =
            "show | tap <text or name> | type <name or placeholder> <text> | select [<name>] <n> | scroll [<name>] | refresh [<name>] | tab <title> | back | " +
            "answer <button> | url <address> | push <json data> | link <url> | network off|on | pause | resume | quit";

        private readonly List<string> _events = new List<string>();
        private readonly List<object> _dialogs = new List<object>();
        private Android.App.Activity _activity;

        public MainThread Main { get; }

        public NetworkActivity Network { get; }

        private Phone()
        {
            Main = new MainThread(e => Report("crash: " + e.GetBaseException().Message));
            Network = new NetworkActivity(() => !_networkOn);
            Android.App.Application.SynchronizationContext = Main;
            Xamarin.Essentials.Platform.MainThreadContext = Main;
            Android.App.Application.ActivityStarted += OnActivityStarted;
            Xamarin.Essentials.DeviceHooks.Opened += Report;
            Xamarin.Essentials.DeviceHooks.PickPhoto = PickPhoto;
            Prism.Navigation.PageNavigationService.NavigationCompleted += OnNavigationCompleted;
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (_, args) => Open(args));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName, (_, args) => Open(args));
        }

        /// <summary>Creates the main activity of TelnoZa.Android and runs its start, then waits for the app to settle.</summary>
        public static Phone Start(string pushToken = "device-push-token")
        {
            // A phone starts with no app on it: nothing left open by an app that ran before in this process.
            Plugin.FirebasePushNotification.CrossFirebasePushNotification.Device.Reset();
            if (Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack.Count > 0) Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAllAsync();
            Application.ClearModalStack();
            Xamarin.Essentials.Connectivity.SetNetworkAccess(Xamarin.Essentials.NetworkAccess.Internet);
            var phone = new Phone();
            var head = Assembly.Load("TelnoZa.Android");
            var launcher = head.GetTypes().Single(t => t.GetCustomAttribute<Android.App.ActivityAttribute>()?.MainLauncher == true);
            phone.Main.Invoke(() =>
            {
                phone._activity = (Android.App.Activity)Activator.CreateInstance(launcher);
                phone._activity.Intent = new Android.Content.Intent(Android.Content.Intent.ActionMain).AddCategory(Android.Content.Intent.CategoryLauncher);
                phone._activity.PerformCreate(null);
            });
            phone.WaitIdle();
            if (pushToken != null)
            {
                phone.Main.Invoke(() => Plugin.FirebasePushNotification.CrossFirebasePushNotification.Device.SendTokenRefresh(pushToken));
                phone.WaitIdle();
            }
            return phone;
        }

        public Android.App.Activity Activity => _activity;

        /// <summary>Waits until the main thread has nothing to do and no call to the back end is under way.</summary>
        public void WaitIdle(int quietMilliseconds = 300, int timeoutMilliseconds = 30000)
        {
            var watch = Stopwatch.StartNew();
            var quietSince = watch.ElapsedMilliseconds;
            while (watch.ElapsedMilliseconds < timeoutMilliseconds)
            {
                Thread.Sleep(20);
                if (!Main.IsIdle || Network.InFlight > 0) quietSince = watch.ElapsedMilliseconds;
                else if (watch.ElapsedMilliseconds - quietSince >= quietMilliseconds) return;
            }
        }

        /// <summary>Runs one device command and returns what the screen shows afterwards.</summary>
        public string Do(string command)
        {
            var space = command.IndexOf(' ');
            var verb = space < 0 ? command : command.Substring(0, space);
            var rest = space < 0 ? string.Empty : command.Substring(space + 1).Trim();
            try
            {
                // An open alert (or action sheet, or photo picker) takes every touch: it can only be answered or closed.
                if (TouchVerbs.Contains(verb) && OpenDialog != null) throw new InvalidOperationException("an alert is open: answer it or go back");
                switch (verb)
                {
                    case "show":
                        break;
                    case "tap":
                        Main.Invoke(() => Tap(rest));
                        break;
                    case "type":
                        Main.Invoke(() => Type(rest));
                        break;
                    case "select":
                        Main.Invoke(() => Select(rest));
                        break;
                    case "tab":
                        Main.Invoke(() => SelectTab(rest));
                        break;
                    case "scroll":
                        Main.Invoke(() => Scroll(rest));
                        break;
                    case "refresh":
                        Main.Invoke(() => Refresh(rest));
                        break;
                    case "back":
                        Main.Invoke(Back);
                        break;
                    case "answer":
                        Main.Invoke(() => Answer(rest));
                        break;
                    case "url":
                        Main.Invoke(() => Url(rest));
                        break;
                    case "push":
                        Push(rest);
                        break;
                    case "link":
                        Link(rest);
                        break;
                    case "network":
                        SetNetwork(rest);
                        break;
                    case "pause":
                        Main.Invoke(((Xamarin.Forms.Platform.Android.FormsAppCompatActivity)_activity).PerformPause);
                        break;
                    case "resume":
                        Main.Invoke(((Xamarin.Forms.Platform.Android.FormsAppCompatActivity)_activity).PerformResume);
                        break;
                    default:
                        return "unknown command; " + Help;
                }
            }
            catch (Exception e)
            {
                Report(e.GetBaseException().Message);
            }
            WaitIdle();
            return Show();
        }

        private static readonly string[] TouchVerbs = { "tap", "type", "select", "tab", "scroll", "refresh", "url" };

        public void Dispose()
        {
            MessagingCenter.Unsubscribe<Page, AlertArguments>(this, Page.AlertSignalName);
            MessagingCenter.Unsubscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName);
            Xamarin.Essentials.DeviceHooks.Opened -= Report;
            Xamarin.Essentials.DeviceHooks.PickPhoto = null;
            Android.App.Application.ActivityStarted -= OnActivityStarted;
            Prism.Navigation.PageNavigationService.NavigationCompleted -= OnNavigationCompleted;
        }

        private void OnActivityStarted(Android.Content.Intent intent) => Report("activity started: " + intent);

        private void OnNavigationCompleted(string path, Prism.Navigation.INavigationResult result)
        {
            if (!result.Success) Report($"navigation to {path} failed: {result.Exception?.GetBaseException().Message}");
        }

        private void Report(string text)
        {
            lock (_events) _events.Add(text);
        }

        private void Open(object dialog)
        {
            lock (_dialogs) _dialogs.Add(dialog);
        }

        /// <summary>The photo picker (gallery or camera) the app opened: the user names a file with "answer", "back" cancels.</summary>
        private sealed class PhotoPick
        {
            public string Title;
            public readonly TaskCompletionSource<string> Result = new TaskCompletionSource<string>(TaskCreationOptions.RunContinuationsAsynchronously);
        }

        private Task<string> PickPhoto(string title)
        {
            var pick = new PhotoPick { Title = title };
            Open(pick);
            return pick.Result.Task;
        }

        // The message arrives while the app runs; then it is tapped, and its notification brings the activity back with an
        // intent that carries the message's data.
        private void Push(string json)
        {
            var data = JsonConvert.DeserializeObject<Dictionary<string, object>>(json);
            Main.Invoke(() => Plugin.FirebasePushNotification.CrossFirebasePushNotification.Device.SendNotificationReceived(data));
            WaitIdle();
            var intent = new Android.Content.Intent(Android.App.Application.Context, _activity.GetType());
            foreach (var pair in data) intent.Extras[pair.Key] = pair.Value;
            Main.Invoke(() => _activity.PerformNewIntent(intent));
        }

        // A link opened in another app (a browser, a message): it is a view intent, which the app's activity gets only when
        // one of its intent filters takes the address; otherwise the browser keeps it.
        private void Link(string url)
        {
            var intent = new Android.Content.Intent(Android.Content.Intent.ActionView).SetData(Android.Net.Uri.Parse(url))
                .AddCategory(Android.Content.Intent.CategoryDefault).AddCategory(Android.Content.Intent.CategoryBrowsable);
            if (IntentFilters().Any(f => f.Takes(intent))) Main.Invoke(() => _activity.PerformNewIntent(intent));
            else Report("no app opens " + url);
        }

        // The app's AndroidManifest.xml, which the Android head carries.
        private static XDocument Manifest(Assembly head)
        {
            using var stream = head.GetManifestResourceStream("AndroidManifest.xml");
            return stream == null ? null : XDocument.Load(stream);
        }

        private sealed class IntentFilter
        {
            public IEnumerable<string> Actions, Categories, Schemes, Hosts;

            /// <summary>
            /// Only action, categories, scheme and host are matched here, and an empty scheme or
            /// host list lets any address through. A real Android device also checks a filter's
            /// path, port and MIME type, and there a filter that names no data takes only an intent
            /// that carries no address.
            /// </summary>
            public bool Takes(Android.Content.Intent intent) =>
                Actions.Contains(intent.Action) && intent.Categories.All(Categories.Contains) &&
                (!Schemes.Any() || Schemes.Contains(intent.Data?.Scheme)) && (!Hosts.Any() || Hosts.Contains(intent.Data?.Host, StringComparer.OrdinalIgnoreCase));
        }

        // The main activity's intent filters: those of its attributes and those the app's AndroidManifest.xml gives it.
        private IEnumerable<IntentFilter> IntentFilters()
        {
            var type = _activity.GetType();
            foreach (var filter in type.GetCustomAttributes<Android.App.IntentFilterAttribute>())
            {
                yield return new IntentFilter
                {
                    Actions = filter.Actions, Categories = filter.Categories ?? new string[0],
                    Schemes = new[] { filter.DataScheme }.Where(x => x != null), Hosts = new[] { filter.DataHost }.Where(x => x != null)
                };
            }
            XNamespace android = "http://schemas.android.com/apk/res/android";
            var activities = Manifest(type.Assembly)?.Descendants("activity").Where(a => ((string)a.Attribute(android + "name"))?.Split('.').Last() == type.Name);
            foreach (var filter in activities?.Elements("intent-filter") ?? Enumerable.Empty<XElement>())
            {
                IEnumerable<string> Names(string element, string attribute) =>
                    filter.Elements(element).Select(e => (string)e.Attribute(android + attribute)).Where(x => x != null).ToList();
                yield return new IntentFilter
                {
                    Actions = Names("action", "name"), Categories = Names("category", "name"), Schemes = Names("data", "scheme"), Hosts = Names("data", "host")
                };
            }
        }

        private bool _networkOn = true;

        private void SetNetwork(string state)
        {
            _networkOn = state != "off";
            Xamarin.Essentials.Connectivity.SetNetworkAccess(_networkOn ? Xamarin.Essentials.NetworkAccess.Internet : Xamarin.Essentials.NetworkAccess.None);
        }
    }
}

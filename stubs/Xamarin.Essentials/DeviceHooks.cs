// Stand-in for Xamarin.Essentials: what the phone would do (open, dial, share, pick a photo, locate) is told to the device through DeviceHooks.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    // Set by the device; with no device every request is simply done with defaults.
    public static class DeviceHooks
    {
        // Raised with "Launcher: <uri>", "Browser: <uri>", "Dialer: <number>", "Share: <text>", "Clipboard: <text>",
        // "Map: <lat>,<lon> <name> (<mode>)", "Permission: <name> -> <status>", "MediaPicker: <title> -> <file|cancelled>".
        public static event Action<string> Opened;

        // Which addresses an installed app can open (Launcher.CanOpenAsync / TryOpenAsync); default: web, tel, mailto, sms, geo.
        public static Func<Uri, bool> CanOpen { get; set; }

        // The file the user picks / photographs, asked with the picker's title and answered when the user names it;
        // null or a null answer: the pick is cancelled.
        public static Func<string, Task<string>> PickPhoto { get; set; }
        public static Func<string, Task<string>> CapturePhoto { get; set; }
        public static bool CaptureSupported { get; set; } = true;

        // Where the phone is (null: no fix) and how the user answers a permission request.
        public static Location Location { get; set; } = new Location(50.4501, 30.5234);
        public static PermissionStatus PermissionAnswer { get; set; } = PermissionStatus.Granted;

        internal static void Report(string what) => Opened?.Invoke(what);

        internal static bool CanOpenUri(Uri uri) => CanOpen?.Invoke(uri)
            ?? uri.Scheme is "http" or "https" or "tel" or "mailto" or "sms" or "geo";
    }

    public static class Launcher
    {
        public static Task<bool> CanOpenAsync(string uri) => CanOpenAsync(new Uri(uri));
        public static Task<bool> CanOpenAsync(Uri uri) => Task.FromResult(DeviceHooks.CanOpenUri(uri));

        public static Task OpenAsync(string uri) => OpenAsync(new Uri(uri));
        /// <summary>
        /// Nothing is launched; the URI is only reported through DeviceHooks.
        /// </summary>
        public static Task OpenAsync(Uri uri)
        {
            DeviceHooks.Report("Launcher: " + uri);
            return Task.CompletedTask;
        }

        public static Task<bool> TryOpenAsync(string uri) => TryOpenAsync(new Uri(uri));
        public static async Task<bool> TryOpenAsync(Uri uri)
        {
            if (!DeviceHooks.CanOpenUri(uri)) return false;
            await OpenAsync(uri);
            return true;
        }
    }

    public static class Browser
    {
        public static Task OpenAsync(string uri) => OpenAsync(new Uri(uri));
        public static Task OpenAsync(Uri uri)
        {
            DeviceHooks.Report("Browser: " + uri);
            return Task.CompletedTask;
        }
    }

    public static class PhoneDialer
    {
        /// <summary>
        /// No FeatureNotSupportedException is thrown for a device without a dialer, unlike
        /// Essentials; the number is only reported.
        /// </summary>
        public static void Open(string number)
        {
            if (string.IsNullOrWhiteSpace(number)) throw new ArgumentNullException(nameof(number));
            DeviceHooks.Report("Dialer: " + number);
        }
    }

    /// <summary>
    /// Text lives in a static field of this process, not the system clipboard, and setting it
    /// raises no ClipboardContentChanged event as Essentials does.
    /// </summary>
    public static class Clipboard
    {
        static string _text;

        public static bool HasText => !string.IsNullOrEmpty(_text);

        public static Task SetTextAsync(string text)
        {
            _text = text;
            DeviceHooks.Report("Clipboard: " + text);
            return Task.CompletedTask;
        }

        public static Task<string> GetTextAsync() => Task.FromResult(_text);
    }

    public class ShareTextRequest
    {
        public ShareTextRequest() { }
        public ShareTextRequest(string text) => Text = text;
        public ShareTextRequest(string text, string title) { Text = text; Title = title; }

        public string Title { get; set; }
        public string Subject { get; set; }
        public string Text { get; set; }
        public string Uri { get; set; }
    }

    public class ShareFile
    {
        public ShareFile(string fullPath) => FullPath = fullPath;

        public string FullPath { get; }
    }

    public class ShareFileRequest
    {
        public ShareFileRequest() { }
        public ShareFileRequest(string title, ShareFile file) { Title = title; File = file; }

        public string Title { get; set; }
        public ShareFile File { get; set; }
    }

    public static class Share
    {
        public static Task RequestAsync(string text) => RequestAsync(new ShareTextRequest(text));
        public static Task RequestAsync(string text, string title) => RequestAsync(new ShareTextRequest(text, title));

        public static Task RequestAsync(ShareTextRequest request)
        {
            if (request == null) throw new ArgumentNullException(nameof(request));
            if (string.IsNullOrEmpty(request.Text) && string.IsNullOrEmpty(request.Uri))
                throw new ArgumentNullException(nameof(request.Text), "Both the Text and Uri are invalid. Make sure to include at least one of them in the request.");
            DeviceHooks.Report("Share: " + string.Join(" ", new[] { request.Title, request.Subject, request.Text, request.Uri }.Where(s => !string.IsNullOrEmpty(s))));
            return Task.CompletedTask;
        }

        public static Task RequestAsync(ShareFileRequest request)
        {
            if (request?.File == null) throw new ArgumentNullException(nameof(request));
            DeviceHooks.Report("Share: " + string.Join(" ", new[] { request.Title, request.File.FullPath }.Where(s => !string.IsNullOrEmpty(s))));
            return Task.CompletedTask;
        }
    }

    public enum NavigationMode { None, Default, Bicycling, Driving, Transit, Walking }

    public class MapLaunchOptions
    {
        public string Name { get; set; }
        public NavigationMode NavigationMode { get; set; } = NavigationMode.None;
    }

    public static class Map
    {
        /// <summary>
        /// A null location throws NullReferenceException here, where Essentials throws
        /// ArgumentNullException.
        /// </summary>
        public static Task OpenAsync(Location location) => OpenAsync(location.Latitude, location.Longitude, new MapLaunchOptions());
        public static Task OpenAsync(Location location, MapLaunchOptions options) => OpenAsync(location.Latitude, location.Longitude, options);
        public static Task OpenAsync(double latitude, double longitude) => OpenAsync(latitude, longitude, new MapLaunchOptions());

        public static Task OpenAsync(double latitude, double longitude, MapLaunchOptions options)
        {
            if (options == null) throw new ArgumentNullException(nameof(options));
            // No map app opens. With no Name the report reads, for example, "Map: 50.4501,30.5234
            // (None)".
            DeviceHooks.Report(string.Format(CultureInfo.InvariantCulture, "Map: {0},{1} {2} ({3})", latitude, longitude, options.Name, options.NavigationMode));
            return Task.CompletedTask;
        }
    }
}

// Stand-in for Xamarin.Essentials: display, media picker, permissions and location, answered through DeviceHooks.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public enum DisplayOrientation { Unknown, Portrait, Landscape }

    public enum DisplayRotation { Unknown, Rotation0, Rotation90, Rotation180, Rotation270 }

    public readonly struct DisplayInfo
    {
        public DisplayInfo(double width, double height, double density, DisplayOrientation orientation, DisplayRotation rotation)
        {
            Width = width; Height = height; Density = density; Orientation = orientation; Rotation = rotation;
        }

        public double Width { get; }
        public double Height { get; }
        public double Density { get; }
        public DisplayOrientation Orientation { get; }
        public DisplayRotation Rotation { get; }

    }

    /// <summary>
    /// Fixed: the display never changes, and there is no MainDisplayInfoChanged event.
    /// </summary>
    public static class DeviceDisplay
    {
        // A 1080 x 2340 pixel phone at density 2.75 (about 393 x 851 device-independent units).
        public static DisplayInfo MainDisplayInfo { get; } = new DisplayInfo(1080, 2340, 2.75, DisplayOrientation.Portrait, DisplayRotation.Rotation0);

    }

    public class MediaPickerOptions
    {
        public string Title { get; set; }
    }

    public class FileResult
    {
        public FileResult(string fullPath) : this(fullPath, null) { }

        public FileResult(string fullPath, string contentType)
        {
            FullPath = fullPath ?? throw new ArgumentNullException(nameof(fullPath));
            FileName = Path.GetFileName(fullPath);
            // Only a .png extension gives image/png; any other, say photo.gif, is called
            // image/jpeg, where Essentials looks the type up from the extension.
            ContentType = contentType ?? (Path.GetExtension(fullPath).ToLowerInvariant() == ".png" ? "image/png" : "image/jpeg");
        }

        public string FullPath { get; }
        public string FileName { get; set; }
        public string ContentType { get; set; }

        public Task<Stream> OpenReadAsync() => Task.FromResult<Stream>(File.OpenRead(FullPath));
    }

    public static class MediaPicker
    {
        public static bool IsCaptureSupported => DeviceHooks.CaptureSupported;

        public static Task<FileResult> PickPhotoAsync(MediaPickerOptions options = null) => Pick(options, DeviceHooks.PickPhoto);

        public static Task<FileResult> CapturePhotoAsync(MediaPickerOptions options = null)
        {
            if (!IsCaptureSupported) throw new FeatureNotSupportedException();
            // With no CapturePhoto hook the pick hook answers, so a capture may return a file that
            // was chosen rather than photographed.
            return Pick(options, DeviceHooks.CapturePhoto ?? DeviceHooks.PickPhoto);
        }

        static async Task<FileResult> Pick(MediaPickerOptions options, Func<string, Task<string>> answer)
        {
            var path = answer == null ? null : await answer(options?.Title);
            DeviceHooks.Report($"MediaPicker: {options?.Title} -> {path ?? "cancelled"}");
            return path == null ? null : new FileResult(Path.GetFullPath(path));
        }
    }

    public class FeatureNotSupportedException : NotSupportedException
    {
        public FeatureNotSupportedException() { }
        public FeatureNotSupportedException(string message) : base(message) { }
    }

    public enum PermissionStatus { Unknown, Denied, Disabled, Granted, Restricted }

    public static class Permissions
    {
        static readonly Dictionary<Type, PermissionStatus> Answers = new Dictionary<Type, PermissionStatus>();

        public static Task<PermissionStatus> CheckStatusAsync<TPermission>() where TPermission : BasePermission, new() =>
            new TPermission().CheckStatusAsync();

        public static Task<PermissionStatus> RequestAsync<TPermission>() where TPermission : BasePermission, new() =>
            new TPermission().RequestAsync();

        public abstract class BasePermission
        {
            public virtual Task<PermissionStatus> CheckStatusAsync()
            {
                // The status is whatever the last RequestAsync of that permission type answered,
                // or Unknown before one, not the system's grant.
                lock (Answers) return Task.FromResult(Answers.TryGetValue(GetType(), out var status) ? status : PermissionStatus.Unknown);
            }

            public virtual Task<PermissionStatus> RequestAsync()
            {
                var status = DeviceHooks.PermissionAnswer;
                lock (Answers) Answers[GetType()] = status;
                DeviceHooks.Report($"Permission: {GetType().Name} -> {status}");
                return Task.FromResult(status);
            }
        }

        public class Camera : BasePermission { }
        public class LocationWhenInUse : BasePermission { }
        public class LocationAlways : BasePermission { }
        public class Photos : BasePermission { }
    }

    public enum GeolocationAccuracy { Default, Lowest, Low, Medium, High, Best }

    public class GeolocationRequest
    {
        public GeolocationRequest() { }
        public GeolocationRequest(GeolocationAccuracy accuracy) => DesiredAccuracy = accuracy;
        public GeolocationRequest(GeolocationAccuracy accuracy, TimeSpan timeout) { DesiredAccuracy = accuracy; Timeout = timeout; }

        public GeolocationAccuracy DesiredAccuracy { get; set; }
        public TimeSpan Timeout { get; set; }
    }

    public class Location
    {
        public Location() { }
        public Location(double latitude, double longitude) { Latitude = latitude; Longitude = longitude; }

        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public double? Accuracy { get; set; }
        public DateTimeOffset Timestamp { get; set; } = DateTimeOffset.UtcNow;
    }

    public static class Geolocation
    {
        public static Task<Location> GetLastKnownLocationAsync() => GetLocationAsync();
        public static Task<Location> GetLocationAsync() => GetLocationAsync(new GeolocationRequest());
        public static Task<Location> GetLocationAsync(GeolocationRequest request) => GetLocationAsync(request, CancellationToken.None);

        public static Task<Location> GetLocationAsync(GeolocationRequest request, CancellationToken cancelToken)
        {
            var here = DeviceHooks.Location;
            // Accuracy, timeout and cancellation are ignored and no permission is checked, where
            // Essentials throws PermissionException without location permission.
            return Task.FromResult(here == null ? null : new Location(here.Latitude, here.Longitude) { Accuracy = 20 });
        }
    }
}

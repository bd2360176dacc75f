// Stand-in for Xamarin.Essentials: what the app asks of the device, which here is the console device posing as an Android phone.
using System;
using System.Linq;
using System.Xml.Linq;

namespace Xamarin.Essentials
{
    public readonly struct DevicePlatform : IEquatable<DevicePlatform>
    {
        private readonly string _name;

        DevicePlatform(string name) => _name = name;

        public static DevicePlatform Android { get; } = new DevicePlatform("Android");
        public static DevicePlatform iOS { get; } = new DevicePlatform("iOS");
        public static DevicePlatform Unknown { get; } = new DevicePlatform("Unknown");

        public bool Equals(DevicePlatform other) => _name == other._name;
        public override bool Equals(object obj) => obj is DevicePlatform other && Equals(other);
        public override int GetHashCode() => _name?.GetHashCode() ?? 0;
        public override string ToString() => _name ?? string.Empty;
        public static bool operator ==(DevicePlatform left, DevicePlatform right) => left.Equals(right);
        public static bool operator !=(DevicePlatform left, DevicePlatform right) => !left.Equals(right);
    }

    public readonly struct DeviceIdiom : IEquatable<DeviceIdiom>
    {
        private readonly string _name;

        DeviceIdiom(string name) => _name = name;

        public static DeviceIdiom Phone { get; } = new DeviceIdiom("Phone");
        public static DeviceIdiom Tablet { get; } = new DeviceIdiom("Tablet");

        public bool Equals(DeviceIdiom other) => _name == other._name;
        public override bool Equals(object obj) => obj is DeviceIdiom other && Equals(other);
        public override int GetHashCode() => _name?.GetHashCode() ?? 0;
        public override string ToString() => _name ?? string.Empty;
        public static bool operator ==(DeviceIdiom left, DeviceIdiom right) => left.Equals(right);
        public static bool operator !=(DeviceIdiom left, DeviceIdiom right) => !left.Equals(right);
    }

    public static class DeviceInfo
    {
        /// <summary>
        /// Fixed values: every run is an Android 11 phone, whatever machine runs it.
        /// </summary>
        public static DevicePlatform Platform => DevicePlatform.Android;
        public static DeviceIdiom Idiom => DeviceIdiom.Phone;
        public static Version Version => new Version(11, 0);
    }

    public static class VersionTracking
    {
        // The version and build the app declares in its AndroidManifest.xml (versionName, versionCode), which its Android head carries.
        public static string CurrentVersion => Declared("versionName") ?? "1.0.0";
        public static string CurrentBuild => Declared("versionCode") ?? "0";

        static string Declared(string attribute)
        {
            // The manifest is read from the first loaded assembly that embeds a resource named
            // AndroidManifest.xml, not from an installed package as on a phone.
            using var manifest = AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic)
                .Select(a => a.GetManifestResourceStream("AndroidManifest.xml")).FirstOrDefault(s => s != null);
            return manifest == null ? null : (string)XDocument.Load(manifest).Root.Attribute(XName.Get(attribute, "http://schemas.android.com/apk/res/android"));
        }
    }

    public enum NetworkAccess
    {
        Unknown,
        None,
        Local,
        ConstrainedInternet,
        Internet
    }

    public static class Connectivity
    {
        /// <summary>
        /// Starts at Internet and changes only through SetNetworkAccess, which Essentials does not
        /// have.
        /// </summary>
        private static NetworkAccess _networkAccess = NetworkAccess.Internet;

        public static NetworkAccess NetworkAccess => _networkAccess;

        public static event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged;

        // Called by the device when its network is switched off or on.
        public static void SetNetworkAccess(NetworkAccess access)
        {
            if (_networkAccess == access) return;
            _networkAccess = access;
            ConnectivityChanged?.Invoke(null, new ConnectivityChangedEventArgs(access));
        }
    }

    public class ConnectivityChangedEventArgs : EventArgs
    {
        public ConnectivityChangedEventArgs(NetworkAccess access) => NetworkAccess = access;

        public NetworkAccess NetworkAccess { get; }
    }
}

// Stand-in for Xamarin.Essentials: Preferences and SecureStorage, each kept in a JSON file of the device's data folder.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    /// <summary>
    /// Essentials uses the platform's preference store. Here each Get or Contains reads and parses
    /// the whole JSON file, and each Set or Remove rewrites it, under one lock per instance.
    /// </summary>
    internal class KeyValueFile
    {
        private readonly string _name;
        private readonly object _lock = new object();

        public KeyValueFile(string name) => _name = name;

        string FilePath => Path.Combine(FileSystem.AppDataDirectory, _name);

        Dictionary<string, string> Load()
        {
            var path = FilePath;
            return File.Exists(path)
                ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path)) ?? new Dictionary<string, string>()
                : new Dictionary<string, string>();
        }

        public string Get(string key)
        {
            lock (_lock) return Load().TryGetValue(key, out var value) ? value : null;
        }

        public bool Contains(string key)
        {
            lock (_lock) return Load().ContainsKey(key);
        }

        public void Set(string key, string value)
        {
            lock (_lock)
            {
                var values = Load();
                if (value is null) values.Remove(key);
                else values[key] = value;
                File.WriteAllText(FilePath, JsonSerializer.Serialize(values));
            }
        }

        public bool Remove(string key)
        {
            lock (_lock)
            {
                var values = Load();
                var removed = values.Remove(key);
                File.WriteAllText(FilePath, JsonSerializer.Serialize(values));
                return removed;
            }
        }
    }

    public static class Preferences
    {
        static readonly KeyValueFile Store = new KeyValueFile("preferences.json");

        public static bool ContainsKey(string key) => Store.Contains(key);

        public static void Remove(string key) => Store.Remove(key);

        public static string Get(string key, string defaultValue) => Store.Get(key) ?? defaultValue;

        public static bool Get(string key, bool defaultValue) => Read(key, defaultValue, bool.Parse);

        public static int Get(string key, int defaultValue) => Read(key, defaultValue, s => int.Parse(s, CultureInfo.InvariantCulture));

        public static long Get(string key, long defaultValue) => Read(key, defaultValue, s => long.Parse(s, CultureInfo.InvariantCulture));

        public static double Get(string key, double defaultValue) => Read(key, defaultValue, s => double.Parse(s, CultureInfo.InvariantCulture));

        public static DateTime Get(string key, DateTime defaultValue) => Read(key, defaultValue, s => DateTime.FromBinary(long.Parse(s, CultureInfo.InvariantCulture)));

        public static void Set(string key, string value) => Store.Set(key, value);

        public static void Set(string key, bool value) => Store.Set(key, value.ToString());

        public static void Set(string key, int value) => Store.Set(key, value.ToString(CultureInfo.InvariantCulture));

        public static void Set(string key, long value) => Store.Set(key, value.ToString(CultureInfo.InvariantCulture));

        public static void Set(string key, double value) => Store.Set(key, value.ToString("R", CultureInfo.InvariantCulture));

        public static void Set(string key, DateTime value) => Store.Set(key, value.ToBinary().ToString(CultureInfo.InvariantCulture));

        static T Read<T>(string key, T defaultValue, Func<string, T> parse)
        {
            var text = Store.Get(key);
            if (text is null) return defaultValue;
            try
            {
                return parse(text);
            }
            catch (FormatException)
            {
                return defaultValue;
            }
        }
    }

    /// <summary>
    /// Values are written as plain JSON text without encryption, where Essentials encrypts them
    /// with the Android Keystore.
    /// </summary>
    public static class SecureStorage
    {
        static readonly KeyValueFile Store = new KeyValueFile("secure_storage.json");

        public static Task<string> GetAsync(string key) => Task.FromResult(Store.Get(key));

        public static Task SetAsync(string key, string value)
        {
            if (value is null) throw new ArgumentNullException(nameof(value));
            Store.Set(key, value);
            return Task.CompletedTask;
        }

        public static bool Remove(string key) => Store.Remove(key);
    }
}

// Stand-in for Prism.Forms (Prism.Navigation): the parameters handed from page to page when navigating.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Prism.Navigation
{
    public interface INavigationParameters : IEnumerable<KeyValuePair<string, object>>
    {
        int Count { get; }
        IEnumerable<string> Keys { get; }
        object this[string key] { get; }
        void Add(string key, object value);
        bool ContainsKey(string key);
        T GetValue<T>(string key);
        IEnumerable<T> GetValues<T>(string key);
        bool TryGetValue<T>(string key, out T value);
    }

    public class NavigationParameters : INavigationParameters
    {
        private readonly List<KeyValuePair<string, object>> _entries = new List<KeyValuePair<string, object>>();

        public NavigationParameters()
        {
        }

        public NavigationParameters(string query)
        {
            if (string.IsNullOrWhiteSpace(query)) return;
            foreach (var pair in query.TrimStart('?').Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                var parts = pair.Split('=', 2);
                Add(Uri.UnescapeDataString(parts[0]), parts.Length > 1 ? Uri.UnescapeDataString(parts[1]) : null);
            }
        }

        public int Count => _entries.Count;

        public IEnumerable<string> Keys => _entries.Select(x => x.Key);

        public object this[string key] => _entries.FirstOrDefault(x => x.Key == key).Value;

        public void Add(string key, object value) => _entries.Add(new KeyValuePair<string, object>(key, value));

        public bool ContainsKey(string key) => _entries.Any(x => x.Key == key);

        /// <summary>
        /// When the key is present but its value cannot be converted to T, this returns default(T)
        /// instead of throwing. Prism's GetValue throws an InvalidCastException in that case.
        /// </summary>
        public T GetValue<T>(string key) => TryGetValue<T>(key, out var value) ? value : default;

        public IEnumerable<T> GetValues<T>(string key) =>
            _entries.Where(x => x.Key == key).Select(x => Convert<T>(x.Value, out var v) ? v : default).ToList();

        public bool TryGetValue<T>(string key, out T value)
        {
            foreach (var entry in _entries)
            {
                if (entry.Key == key && Convert(entry.Value, out value)) return true;
            }
            value = default;
            return false;
        }

        static bool Convert<T>(object source, out T value)
        {
            value = default;
            if (source is T typed)
            {
                value = typed;
                return true;
            }
            if (source is null) return !typeof(T).IsValueType || Nullable.GetUnderlyingType(typeof(T)) != null;
            try
            {
                var target = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
                if (target.IsEnum)
                {
                    value = (T)Enum.Parse(target, source.ToString());
                    return true;
                }
                if (source is IConvertible && typeof(IConvertible).IsAssignableFrom(target))
                {
                    value = (T)System.Convert.ChangeType(source, target, System.Globalization.CultureInfo.InvariantCulture);
                    return true;
                }
            }
            catch (Exception)
            {
            }
            return false;
        }

        public IEnumerator<KeyValuePair<string, object>> GetEnumerator() => _entries.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public override string ToString() =>
            _entries.Count == 0 ? string.Empty : "?" + string.Join("&", _entries.Select(x => $"{Uri.EscapeDataString(x.Key)}={Uri.EscapeDataString(x.Value?.ToString() ?? string.Empty)}"));
    }
}

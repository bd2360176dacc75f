using System.Collections.Generic;
using System.Globalization;
using Xamarin.Forms;

namespace TelnoZa.CoreResources
{
    /// <summary>
    /// Typed access to the application resources (Resources/Colors.xaml and the styles merged into App.Resources).
    /// </summary>
    public static class Res
    {
        public const int MinimumPasswordLength = 8;

        /// <summary>
        /// Formatted with the invariant culture, so the number's text does not depend on the
        /// current culture.
        /// </summary>
        public static string MinimumPasswordLengthStr => MinimumPasswordLength.ToString(CultureInfo.InvariantCulture);

        /// <summary>White when the application resources are not loaded yet.</summary>
        public static Color PrimaryColor => TryGetRes(nameof(PrimaryColor), out Color color) ? color : Color.White;

        /// <summary>Black when the application resources are not loaded yet.</summary>
        public static Color PrimaryDarkColor => TryGetRes(nameof(PrimaryDarkColor), out Color color) ? color : Color.Black;

        /// <summary>
        /// The application resource of the key (looked up in App.Resources and its merged dictionaries), or default(T).
        /// </summary>
        public static T GetRes<T>(string key) => TryGetRes(key, out T value) ? value : default;

        private static bool TryGetRes<T>(string key, out T value)
        {
            value = default;
            var resources = Application.Current?.Resources;
            // A null key, no running Application, a missing key, or a value of another type all
            // count as not found. A value of the wrong type is not converted.
            if (key == null || resources == null || !TryFind(resources, key, out var found) || !(found is T typed))
                return false;

            value = typed;
            return true;
        }

        private static bool TryFind(ResourceDictionary dictionary, string key, out object value)
        {
            if (dictionary.TryGetValue(key, out value))
                return true;

            // Copied into a list so that it can be walked by index from the end.
            var merged = new List<ResourceDictionary>(dictionary.MergedDictionaries);
            // The dictionary's own entries win. Among the merged dictionaries the last one wins,
            // each searched depth-first through its own merged dictionaries.
            for (var i = merged.Count - 1; i >= 0; i--)
            {
                if (merged[i] != null && TryFind(merged[i], key, out value))
                    return true;
            }
            return false;
        }
    }
}

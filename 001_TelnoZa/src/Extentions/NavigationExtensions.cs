/*
 * GetParam reads a typed Prism navigation parameter and falls back to a default when the
 * parameters are null or TryGetValue fails. ToNavigationParameters wraps one value under a key.
 */
using Prism.Navigation;

namespace TelnoZa.Extentions
{
    public static class NavigationExtensions
    {
        public static T GetParam<T>(this INavigationParameters parameters, string key, T defaultValue = default) =>
            parameters != null && parameters.TryGetValue<T>(key, out var value) ? value : defaultValue;

        public static INavigationParameters ToNavigationParameters<T>(this T value, string key) =>
            new NavigationParameters { { key, value } };
    }
}

/*
 * Sets the app's culture and splits platform culture strings. TrySetCulture picks a culture from
 * the given name, or else from the platform ILocalize service, applies it to LocalizationResource
 * and to the platform, and reports whether the given name was recognized. PlatformCulture turns a
 * string such as "uk_UA" into a language code and a locale code.
 */
using System;
using System.Globalization;
using TelnoZa.Contracts;
using TelnoZa.Localization;
using Xamarin.Forms;

namespace TelnoZa.Extentions
{
    public static class Extending
    {
        private const string DefaultLanguage = "uk";

        /// <summary>
        /// Sets the language of the texts and of the back end's answers: the given culture,
        /// or the device's when none is given; an unknown name gives the default language.
        /// </summary>
        public static bool TrySetCulture(string cultureName)
        {
            // localize can be null; the ?. calls below then skip the platform, and a null device
            // culture falls back to DefaultLanguage.
            var localize = DependencyService.Get<ILocalize>();
            CultureInfo culture;
            bool succeed = true;
            try
            {
                culture = string.IsNullOrWhiteSpace(cultureName)
                    ? localize?.GetCurrentCultureInfo() ?? new CultureInfo(DefaultLanguage)
                    : new CultureInfo(cultureName);
            }
            catch (CultureNotFoundException)
            {
                culture = new CultureInfo(DefaultLanguage);
                // The default culture is still applied below, so false only tells the caller that
                // the given name was not recognized.
                succeed = false;
            }
            LocalizationResource.Culture = culture;
            localize?.SetLocale(culture);
            return succeed;
        }
    }

    public class PlatformCulture
    {
        public PlatformCulture(string platformCultureString)
        {
            if (string.IsNullOrEmpty(platformCultureString))
            {
                throw new ArgumentException("Expected culture identifier", nameof(platformCultureString));
            }
            // Example: "uk_UA" becomes "uk-UA", with LanguageCode "uk" and LocaleCode "UA". A
            // string with more dashes keeps only the second part, so "zh-Hans-CN" gives LocaleCode
            // "Hans". A leading dash (index 0) takes the else branch, which keeps the whole string
            // as the language code.
            PlatformString = platformCultureString.Replace("_", "-");
            var dashIndex = PlatformString.IndexOf("-", StringComparison.Ordinal);
            if (dashIndex > 0)
            {
                var parts = PlatformString.Split('-');
                LanguageCode = parts[0];
                LocaleCode = parts[1];
            }
            else
            {
                LanguageCode = PlatformString;
                LocaleCode = "";
            }
        }

        public string PlatformString { get; }

        public string LanguageCode { get; }

        public string LocaleCode { get; }

        public override string ToString() => PlatformString;
    }
}

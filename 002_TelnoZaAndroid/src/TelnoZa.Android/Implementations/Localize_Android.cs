/*
 * Implements ILocalize for Android and registers it with the Xamarin.Forms dependency service.
 * GetCurrentCultureInfo turns the Java default locale into a .NET culture name and maps a few
 * Android-only codes. If .NET does not know the result, it falls back first to the language code
 * and then to a fixed default. SetLocale applies a culture to the calling thread only.
 */
using System;
using System.Globalization;
using System.Threading;
using TelnoZa.Extentions;
using TelnoZa.Droid;
using TelnoZa.Contracts;

[assembly: Xamarin.Forms.Dependency(typeof(TelnoZa.Droid.Implementations.Localize_Android))]
namespace TelnoZa.Droid.Implementations
{
    public class Localize_Android : ILocalize
    {
        const string _defaultLanguage = "uk";
        public void SetLocale(CultureInfo ci)
        {
            // Both the formatting culture and the resource-lookup culture are set, so numbers,
            // dates and localized strings agree on this thread; other threads keep their own
            // culture.
            Thread.CurrentThread.CurrentCulture = ci;
            Thread.CurrentThread.CurrentUICulture = ci;
        }

        public CultureInfo GetCurrentCultureInfo()
        {
            // Java writes locales with underscores, such as "de_CH", while .NET expects hyphens,
            // so "de_CH" becomes "de-CH" before mapping.
            string androidLanguage = AndroidToDotnetLanguage(Java.Util.Locale.Default.ToString().Replace("_", "-"));

            CultureInfo ci = null;
            try
            {
                ci = new CultureInfo(androidLanguage);
            }
            catch (CultureNotFoundException)
            {
                try
                {
                    // The second try builds a culture from the LanguageCode that PlatformCulture
                    // gives for the name, with "gsw" mapped to "de-CH"; if that also fails, the
                    // fixed default is used.
                    ci = new CultureInfo(ToDotnetFallbackLanguage(new PlatformCulture(androidLanguage)));
                }
                catch (CultureNotFoundException)
                {
                    ci = new CultureInfo(_defaultLanguage);
                }
            }
            return ci;
        }

        private string AndroidToDotnetLanguage(string androidLanguage)
        {

            var netLanguage = androidLanguage;

            // Maps locale names that Android reports but .NET may not accept; any other name
            // passes through unchanged.
            switch (androidLanguage)
            {
                case "ms-BN":
                case "ms-MY":
                case "ms-SG":
                    netLanguage = "ms";
                    break;
                case "in-ID":
                    netLanguage = "id-ID";
                    break;
                case "gsw-CH":
                    netLanguage = "de-CH";
                    break;
            }

            return netLanguage;
        }

        private string ToDotnetFallbackLanguage(PlatformCulture platCulture)
        {

            var netLanguage = platCulture.LanguageCode;

            if (platCulture.LanguageCode == "gsw")
                netLanguage = "de-CH";

            return netLanguage;
        }
    }
}

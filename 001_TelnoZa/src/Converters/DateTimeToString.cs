/*
 * Formats DateTime and DateTimeOffset values as text for bindings and parses typed text back. Both
 * directions use the pattern given as ConverterParameter, or dd.MM.yyyy when there is none,
 * together with the binding's culture.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace TelnoZa.Converters
{
    /// <summary>
    /// DateTime → text in the format given as ConverterParameter (dd.MM.yyyy by default), and back.
    /// </summary>
    public class DateTimeToString : IValueConverter
    {
        private const string DefaultFormat = "dd.MM.yyyy";

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A parameter that is not a string, including null, falls back to the default pattern.
            var format = parameter as string ?? DefaultFormat;
            switch (value)
            {
                case DateTime date:
                    return date.ToString(format, culture);
                case DateTimeOffset date:
                    return date.ToString(format, culture);
                // Null and any other type, including a string, show as empty text.
                default:
                    return string.Empty;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var format = parameter as string ?? DefaultFormat;
            var text = value as string;
            // The exact pattern is tried first. If it fails, a general parse in the same culture
            // accepts other date forms the culture knows.
            if (DateTime.TryParseExact(text, format, culture, DateTimeStyles.None, out var date)
                || DateTime.TryParse(text, culture, DateTimeStyles.None, out date))
            {
                return date;
            }
            // Null or unparsable text gives DateTime.MinValue rather than an error, and the bound
            // property receives that value.
            return DateTime.MinValue;
        }
    }
}

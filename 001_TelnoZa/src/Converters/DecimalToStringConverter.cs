/*
 * Shows numbers as invariant-culture text with a pattern, 0.## by default. Reads typed text back
 * to a decimal, accepting either a comma or a dot as the separator.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace TelnoZa.Converters
{
    /// <summary>
    /// decimal → text ("0.##", or the format given as ConverterParameter), and text → decimal (',' or '.' as separator).
    /// </summary>
    public class DecimalToStringConverter : IValueConverter
    {
        private const string DefaultFormat = "0.##";

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
                return string.Empty;

            var format = parameter as string ?? DefaultFormat;
            try
            {
                // Any IConvertible number or numeric string is converted with the invariant
                // culture, and the binding's culture is not used. For example, with "0.##" the
                // value 12.5 gives "12.5" and 3 gives "3".
                return System.Convert.ToDecimal(value, CultureInfo.InvariantCulture).ToString(format, CultureInfo.InvariantCulture);
            }
            catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException)
            {
                // A value that cannot become a decimal is shown with its own ToString instead of
                // failing the binding.
                return value.ToString();
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Commas become dots, so "1,5" reads as 1.5.
            var text = (value as string)?.Trim().Replace(',', '.');
            decimal.TryParse(text, NumberStyles.Number, CultureInfo.InvariantCulture, out var number);
            // A failed parse, including null or empty text, leaves number at 0, so 0 is returned.
            return number;
        }
    }
}

/*
 * Tells whether a bound number exceeds the limit given as ConverterParameter. Both are turned into
 * decimal by one helper, which accepts strings with either separator and any IConvertible value.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace TelnoZa.Converters
{
    /// <summary>
    /// true when the (decimal, double, int...) value is greater than the number given as ConverterParameter ('0' in XAML).
    /// </summary>
    public class GreaterThanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A value that is null or not numeric gives false.
            if (!TryGetNumber(value, out var number))
                return false;

            // A missing or unusable parameter leaves the limit at 0, so the test becomes value >
            // 0. For example, 0.5 with no parameter gives true.
            TryGetNumber(parameter, out var limit);
            return number > limit;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        private static bool TryGetNumber(object value, out decimal number)
        {
            number = 0m;
            switch (value)
            {
                case null:
                    return false;
                case string text:
                    // The text is trimmed and a comma becomes a dot, so " 1,5" parses as 1.5 under
                    // the invariant culture.
                    return decimal.TryParse(text.Trim().Replace(',', '.'), NumberStyles.Number, CultureInfo.InvariantCulture, out number);
                // Numbers, bools and other IConvertible values go through ToDecimal, so true
                // becomes 1. A DateTime throws InvalidCastException and a double beyond the
                // decimal range throws OverflowException; both give false.
                case IConvertible convertible:
                    try
                    {
                        number = convertible.ToDecimal(CultureInfo.InvariantCulture);
                        return true;
                    }
                    catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException)
                    {
                        return false;
                    }
                default:
                    return false;
            }
        }
    }
}

/*
 * Checks, for a multi-binding, whether every bound value equals the first one using object.Equals.
 * It converts in one direction only.
 */
using System;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;

namespace TelnoZa.Converters
{
    /// <summary>
    /// MultiBinding: true when all the values are equal to each other.
    /// </summary>
    public class EqualToMultiConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values == null || values.Length == 0)
                return false;

            // Each value is compared with the first, so a single value gives true and two nulls
            // count as equal. Boxed numbers of different types, such as 1 and 1L, count as
            // unequal.
            return values.All(value => Equals(value, values[0]));
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}

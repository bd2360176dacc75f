using System;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;

namespace TelnoZa.Converters
{
    /// <summary>
    /// MultiBinding: true when at least one of the values is true.
    /// </summary>
    public class AnyTrueConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture) =>
            values != null && values.Any(value => value is bool flag && flag);

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}

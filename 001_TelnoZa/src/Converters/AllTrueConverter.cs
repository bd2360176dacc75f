using System;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;

namespace TelnoZa.Converters
{
    /// <summary>
    /// MultiBinding: true when every value is true (false for no values).
    /// </summary>
    public class AllTrueConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture) =>
            values != null && values.Length > 0 && values.All(value => value is bool flag && flag);

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}

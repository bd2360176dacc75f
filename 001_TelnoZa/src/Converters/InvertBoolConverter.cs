using System;
using System.Globalization;
using Xamarin.Forms;

namespace TelnoZa.Converters
{
    /// <summary>
    /// bool → !bool (a missing value counts as false).
    /// </summary>
    public class InvertBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
            !(value is bool flag && flag);

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) =>
            !(value is bool flag && flag);
    }
}

using System;
using System.Globalization;
using Xamarin.Forms;

namespace TelnoZa.Converters
{
    /// <summary>
    /// true when the value equals the ConverterParameter ({x:Static vm:ProductsLoadStatus.Loading} in XAML, or its name).
    /// </summary>
    public class EqualToConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (Equals(value, parameter))
                return true;

            return value != null && parameter is string text && value.ToString() == text;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}

// Stand-in for Xamarin.CommunityToolkit: the value converters the app uses, each also a XAML markup extension ({xct:IsNotNullOrEmptyConverter}).
using System;
using System.Collections;
using System.Globalization;
using Xamarin.CommunityToolkit.Extensions.Internals;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Xamarin.CommunityToolkit.Extensions.Internals
{
    public abstract class ValueConverterExtension : BindableObject, IMarkupExtension<IValueConverter>
    {
        public IValueConverter ProvideValue(IServiceProvider serviceProvider) => (IValueConverter)this;

        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider) => this;
    }
}

namespace Xamarin.CommunityToolkit.Converters
{
    public abstract class OneWayConverter : ValueConverterExtension, IValueConverter
    {
        public abstract object Convert(object value, Type targetType, object parameter, CultureInfo culture);

        public virtual object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) =>
            throw new NotImplementedException("Only one way bindings are supported with this converter");
    }

    public class IsNullOrEmptyConverter : OneWayConverter
    {
        internal static bool Test(object value) => value is string text ? string.IsNullOrWhiteSpace(text) : value == null;

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture) => Test(value);
    }

    public class IsNotNullOrEmptyConverter : OneWayConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture) => !IsNullOrEmptyConverter.Test(value);
    }

    public class ListIsNotNullOrEmptyConverter : OneWayConverter
    {
        static bool IsEmpty(object value)
        {
            if (value == null) return true;
            if (!(value is IEnumerable list)) throw new ArgumentException("Value is not a valid IEnumerable or null", nameof(value));
            var enumerator = list.GetEnumerator();
            try { return !enumerator.MoveNext(); }
            finally { (enumerator as IDisposable)?.Dispose(); }
        }

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture) => !IsEmpty(value);
    }

    public class EqualConverter : OneWayConverter
    {
        internal static bool Test(object value, object parameter) => value != null ? value.Equals(parameter) : parameter == null;

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture) => Test(value, parameter);
    }

    public class NotEqualConverter : OneWayConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture) => !EqualConverter.Test(value, parameter);
    }

    public class InvertedBoolConverter : ValueConverterExtension, IValueConverter
    {
        /// <summary>
        /// Null gives true here; the toolkit's InvertedBoolConverter throws ArgumentException for
        /// any value that is not a boolean, null included.
        /// </summary>
        static object Invert(object value) => value is bool flag ? !flag : value == null ? true
            : throw new ArgumentException("Value is not a valid boolean", nameof(value));

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => Invert(value);

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => Invert(value);
    }

    public class BoolToObjectConverter : ValueConverterExtension, IValueConverter
    {
        public object TrueObject { get; set; }
        public object FalseObject { get; set; }

        /// <summary>
        /// A null value gives FalseObject here, where the toolkit throws ArgumentException for
        /// anything that is not a boolean.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
            value is bool flag ? (flag ? TrueObject : FalseObject) : value == null ? FalseObject : throw new ArgumentException("Value is not a valid boolean", nameof(value));

        /// <summary>
        /// Anything other than TrueObject or FalseObject throws here; the toolkit's generic
        /// BoolToObjectConverter returns false for a value of its object type that does not equal
        /// TrueObject.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (Equals(value, TrueObject)) return true;
            if (Equals(value, FalseObject)) return false;
            throw new ArgumentException("Value is not a valid object", nameof(value));
        }
    }
}

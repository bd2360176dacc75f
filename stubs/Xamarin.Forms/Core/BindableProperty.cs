// Stand-in for Xamarin.Forms: BindableProperty, its delegates and the value conversion shared by SetValue, bindings and XAML.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    public delegate bool ValidateValueDelegate(BindableObject bindable, object value);
    public delegate void BindingPropertyChangedDelegate(BindableObject bindable, object oldValue, object newValue);
    public delegate void BindingPropertyChangingDelegate(BindableObject bindable, object oldValue, object newValue);
    public delegate object CoerceValueDelegate(BindableObject bindable, object value);
    public delegate object CreateDefaultValueDelegate(BindableObject bindable);

    public enum BindingMode { Default, TwoWay, OneWay, OneWayToSource, OneTime }

    [TypeConverter(typeof(BindablePropertyConverter))]
    public sealed class BindableProperty
    {
        public static readonly object UnsetValue = new object();

        BindableProperty(string propertyName, Type returnType, Type declaringType, object defaultValue, BindingMode defaultBindingMode,
            ValidateValueDelegate validateValue, BindingPropertyChangedDelegate propertyChanged, BindingPropertyChangingDelegate propertyChanging,
            CoerceValueDelegate coerceValue, CreateDefaultValueDelegate defaultValueCreator, bool isReadOnly, bool isAttached)
        {
            if (propertyName is null) throw new ArgumentNullException(nameof(propertyName));
            if (returnType is null) throw new ArgumentNullException(nameof(returnType));
            // This stub does not check declaringType for null or the mode for a defined
            // BindingMode. Xamarin.Forms throws ArgumentNullException for a null declaringType and
            // ArgumentException for an undefined mode.
            if (defaultBindingMode == BindingMode.Default) defaultBindingMode = BindingMode.OneWay;
            // This stub converts a default value of another type when it can, so an int 1 given
            // for a double property becomes 1.0. Xamarin.Forms requires the default to be an
            // instance of returnType already and throws ArgumentException otherwise.
            if (defaultValue is null && returnType.IsValueType && Nullable.GetUnderlyingType(returnType) is null)
                defaultValue = Activator.CreateInstance(returnType);
            else if (defaultValue != null && !TypeConversion.TryConvert(ref defaultValue, returnType))
                throw new ArgumentException($"Default value did not match return type of property {propertyName}");
            PropertyName = propertyName;
            ReturnType = returnType;
            DeclaringType = declaringType;
            DefaultValue = defaultValue;
            DefaultBindingMode = defaultBindingMode;
            ValidateValue = validateValue;
            PropertyChanged = propertyChanged;
            PropertyChanging = propertyChanging;
            CoerceValue = coerceValue;
            DefaultValueCreator = defaultValueCreator;
            IsReadOnly = isReadOnly;
            IsAttached = isAttached;
        }

        public string PropertyName { get; }
        public Type ReturnType { get; }
        public Type DeclaringType { get; }
        public object DefaultValue { get; }
        public BindingMode DefaultBindingMode { get; }
        public bool IsReadOnly { get; }
        internal bool IsAttached { get; }
        internal ValidateValueDelegate ValidateValue { get; }
        internal BindingPropertyChangedDelegate PropertyChanged { get; }
        internal BindingPropertyChangingDelegate PropertyChanging { get; }
        internal CoerceValueDelegate CoerceValue { get; }
        internal CreateDefaultValueDelegate DefaultValueCreator { get; }

        public static BindableProperty Create(string propertyName, Type returnType, Type declaringType, object defaultValue = null,
            BindingMode defaultBindingMode = BindingMode.OneWay, ValidateValueDelegate validateValue = null, BindingPropertyChangedDelegate propertyChanged = null,
            BindingPropertyChangingDelegate propertyChanging = null, CoerceValueDelegate coerceValue = null, CreateDefaultValueDelegate defaultValueCreator = null)
            => new BindableProperty(propertyName, returnType, declaringType, defaultValue, defaultBindingMode, validateValue, propertyChanged, propertyChanging, coerceValue, defaultValueCreator, false, false);

        public static BindableProperty CreateAttached(string propertyName, Type returnType, Type declaringType, object defaultValue,
            BindingMode defaultBindingMode = BindingMode.OneWay, ValidateValueDelegate validateValue = null, BindingPropertyChangedDelegate propertyChanged = null,
            BindingPropertyChangingDelegate propertyChanging = null, CoerceValueDelegate coerceValue = null, CreateDefaultValueDelegate defaultValueCreator = null)
            => new BindableProperty(propertyName, returnType, declaringType, defaultValue, defaultBindingMode, validateValue, propertyChanged, propertyChanging, coerceValue, defaultValueCreator, false, true);

        public static BindablePropertyKey CreateReadOnly(string propertyName, Type returnType, Type declaringType, object defaultValue,
            BindingMode defaultBindingMode = BindingMode.OneWayToSource, ValidateValueDelegate validateValue = null, BindingPropertyChangedDelegate propertyChanged = null,
            BindingPropertyChangingDelegate propertyChanging = null, CoerceValueDelegate coerceValue = null, CreateDefaultValueDelegate defaultValueCreator = null)
            => new BindablePropertyKey(new BindableProperty(propertyName, returnType, declaringType, defaultValue, defaultBindingMode, validateValue, propertyChanged, propertyChanging, coerceValue, defaultValueCreator, true, false));

        public static BindablePropertyKey CreateAttachedReadOnly(string propertyName, Type returnType, Type declaringType, object defaultValue,
            BindingMode defaultBindingMode = BindingMode.OneWayToSource, ValidateValueDelegate validateValue = null, BindingPropertyChangedDelegate propertyChanged = null,
            BindingPropertyChangingDelegate propertyChanging = null, CoerceValueDelegate coerceValue = null, CreateDefaultValueDelegate defaultValueCreator = null)
            => new BindablePropertyKey(new BindableProperty(propertyName, returnType, declaringType, defaultValue, defaultBindingMode, validateValue, propertyChanged, propertyChanging, coerceValue, defaultValueCreator, true, true));

        // Converts a value (a XAML string included) to this property's type, as SetValue does; throws if it cannot.
        public object ConvertValue(object value)
        {
            if (!TypeConversion.TryConvert(ref value, ReturnType))
                throw new ArgumentException($"Value {value} ({value?.GetType()}) is an invalid value for {PropertyName} ({ReturnType})");
            return value;
        }

        public override string ToString() => PropertyName;
    }

    public sealed class BindablePropertyKey
    {
        internal BindablePropertyKey(BindableProperty property) => BindableProperty = property;

        public BindableProperty BindableProperty { get; }
    }

    // "Label.Text" / "Text" to the BindableProperty field, for Setter.Property written in XAML.
    public sealed class BindablePropertyConverter : TypeConverter
    {
        public override object ConvertFromInvariantString(string value) => Resolve(value, null);

        public static BindableProperty Resolve(string name, Type targetType)
        {
            if (string.IsNullOrEmpty(name)) return null;
            var dot = name.LastIndexOf('.');
            if (dot > 0 && targetType != null && targetType.Name != name.Substring(0, dot))
            {
                var typeName = name.Substring(0, dot);
                targetType = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => { try { return a.GetTypes(); } catch { return Type.EmptyTypes; } })
                    .FirstOrDefault(t => t.Name == typeName || t.FullName == typeName) ?? targetType;
            }
            var field = TypeConversion.FindPropertyField(targetType, dot > 0 ? name.Substring(dot + 1) : name);
            return field ?? throw new ArgumentException($"No BindableProperty {name} on {targetType}");
        }
    }
}

namespace Xamarin.Forms.Internals
{
    // Conversions used by SetValue, bindings, setters, triggers and the XAML loader.
    public static class TypeConversion
    {
        static readonly Dictionary<Type, Type> ConverterCache = new Dictionary<Type, Type>();

        // The `XProperty` static field (BindableProperty) of a type or its bases.
        public static BindableProperty FindPropertyField(Type type, string name)
        {
            for (var t = type; t != null; t = t.BaseType)
            {
                var f = t.GetField(name + "Property", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.DeclaredOnly);
                if (f != null && f.FieldType == typeof(BindableProperty)) return (BindableProperty)f.GetValue(null);
            }
            return null;
        }

        // The TypeConverter named by [TypeConverter] on a member or type (null when none).
        public static TypeConverter GetConverter(MemberInfo member, Type type)
        {
            var attr = member?.GetCustomAttribute<TypeConverterAttribute>() ?? (type == null ? null : Nullable.GetUnderlyingType(type) ?? type).GetCustomAttribute<TypeConverterAttribute>();
            if (attr == null) return null;
            var ctype = Type.GetType(attr.ConverterTypeName);
            return ctype == null ? null : (TypeConverter)Activator.CreateInstance(ctype);
        }

        public static object FromString(string s, Type type, MemberInfo member = null)
        {
            object v = s;
            var conv = GetConverter(member, type);
            if (conv != null) return conv.ConvertFromInvariantString(s);
            if (TryConvert(ref v, type)) return v;
            throw new FormatException($"Cannot convert \"{s}\" into {type}");
        }

        public static bool TryConvert(ref object value, Type type)
        {
            if (type == null || type == typeof(object)) return true;
            var under = Nullable.GetUnderlyingType(type);
            if (value == null) return !type.IsValueType || under != null;
            var vt = value.GetType();
            if (type.IsAssignableFrom(vt)) return true;
            var target = under ?? type;
            if (target.IsAssignableFrom(vt)) return true;
            try
            {
                var op = FindImplicit(vt, target);
                if (op != null) { value = op.Invoke(null, new[] { value }); return true; }
                if (value is string s)
                {
                    if (target.IsEnum)
                    {
                        value = Enum.Parse(target, s.Trim(), true);
                        return true;
                    }
                    var conv = GetConverter(null, target);
                    if (conv != null) { value = conv.ConvertFromInvariantString(s); return target.IsInstanceOfType(value) || value == null; }
                    if (target == typeof(bool)) { value = bool.Parse(s.Trim()); return true; }
                    if (target == typeof(TimeSpan)) { value = TimeSpan.Parse(s, CultureInfo.InvariantCulture); return true; }
                    if (target == typeof(Uri)) { value = new Uri(s, UriKind.RelativeOrAbsolute); return true; }
                    if (target == typeof(Type)) { value = Type.GetType(s); return value != null; }
                    if (IsNumber(target))
                    {
                        if (s.EndsWith(".", StringComparison.Ordinal) || s == "-0" || s.Length == 0) return false;
                        value = Convert.ChangeType(s, target, CultureInfo.InvariantCulture);
                        return true;
                    }
                }
                if (target.IsEnum && IsNumber(vt)) { value = Enum.ToObject(target, value); return true; }
                if (target == typeof(string)) { value = Convert.ToString(value, CultureInfo.InvariantCulture); return true; }
                if (value is IConvertible && (IsNumber(target) || target == typeof(bool) || target == typeof(char)))
                {
                    value = Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
                    return true;
                }
            }
            catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException || e is ArgumentException)
            {
            }
            return false;
        }

        static bool IsNumber(Type t) => t.IsPrimitive && t != typeof(bool) && t != typeof(char) || t == typeof(decimal);

        static MethodInfo FindImplicit(Type from, Type to)
        {
            foreach (var t in new[] { to, from })
                foreach (var m in t.GetMethods(BindingFlags.Public | BindingFlags.Static))
                    if ((m.Name == "op_Implicit" || m.Name == "op_Explicit") && to.IsAssignableFrom(m.ReturnType) && m.GetParameters().Length == 1 && m.GetParameters()[0].ParameterType.IsAssignableFrom(from))
                        return m;
            return null;
        }

        // Equality as triggers and conditions compare: the written value converted to the observed value's type.
        public static bool ValueEquals(object observed, object expected)
        {
            if (Equals(observed, expected)) return true;
            if (observed == null || expected == null) return false;
            var e = expected;
            if (TryConvert(ref e, observed.GetType()) && Equals(observed, e)) return true;
            return string.Equals(Convert.ToString(observed, CultureInfo.InvariantCulture), Convert.ToString(expected, CultureInfo.InvariantCulture), StringComparison.OrdinalIgnoreCase)
                && (observed is string || expected is string || observed is Enum || observed is bool);
        }
    }
}

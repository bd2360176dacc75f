// Stand-in for Xamarin.Forms: Binding, MultiBinding, TemplateBinding, RelativeBindingSource and the expression that keeps a
// target property in step with its source path (INotifyPropertyChanged on every step, converters, StringFormat, modes).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;

using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    public interface IValueConverter
    {
        object Convert(object value, Type targetType, object parameter, CultureInfo culture);
        object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
    }

    public interface IMultiValueConverter
    {
        object Convert(object[] values, Type targetType, object parameter, CultureInfo culture);
        object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture);
    }

    public abstract class BindingBase
    {
        public static readonly object DoNothing = new object();

        public BindingMode Mode { get; set; }
        public string StringFormat { get; set; }
        public object FallbackValue { get; set; }
        public object TargetNullValue { get; set; }

        /// <summary>
        /// Does nothing in this stub. In Xamarin.Forms this call registers the collection with its
        /// context and callback, and the framework then wraps its own access to the collection in
        /// that callback. Here nothing is recorded, so the callback is never invoked.
        /// </summary>
        public static void EnableCollectionSynchronization(IEnumerable collection, object context, CollectionSynchronizationCallback callback) { }

        /// <summary>
        /// Empty in this stub. In Xamarin.Forms it removes the registration that
        /// EnableCollectionSynchronization made for the collection.
        /// </summary>
        public static void DisableCollectionSynchronization(IEnumerable collection) { }

        internal object FormatValue(object value)
        {
            if (value == null && TargetNullValue != null) return TargetNullValue;
            return StringFormat != null ? string.Format(StringFormat, value) : value;
        }
    }

    public delegate void CollectionSynchronizationCallback(IEnumerable collection, object context, Action accessMethod, bool writeAccess);

    public sealed class Binding : BindingBase
    {
        public const string SelfPath = ".";
        string _path;

        public Binding() { }

        /// <summary>
        /// Xamarin.Forms throws ArgumentNullException for a null path and ArgumentException for a
        /// blank one. This stub accepts both: PathParts.Parse turns them into no parts, so the
        /// binding yields the source object itself.
        /// </summary>
        public Binding(string path, BindingMode mode = BindingMode.Default, IValueConverter converter = null, object converterParameter = null,
            string stringFormat = null, object source = null)
        {
            Path = path;
            Mode = mode;
            Converter = converter;
            ConverterParameter = converterParameter;
            StringFormat = stringFormat;
            Source = source;
        }

        public string Path
        {
            get => _path;
            // Xamarin.Forms throws InvalidOperationException when Path is changed while the
            // binding is applied. This stub allows the change, and an applied BindingExpression
            // picks up the new Parts the next time Apply runs, because Describe reads them afresh
            // on each call.
            set
            {
                _path = value;
                Parts = PathParts.Parse(value);
            }
        }

        internal string[] Parts { get; private set; } = Array.Empty<string>();
        public IValueConverter Converter { get; set; }
        public object ConverterParameter { get; set; }
        public object Source { get; set; }
        public string UpdateSourceEventName { get; set; }
    }

    public sealed class TemplateBinding : BindingBase
    {
        string _path;

        public TemplateBinding() { }

        public TemplateBinding(string path, BindingMode mode = BindingMode.Default, IValueConverter converter = null, object converterParameter = null, string stringFormat = null)
        {
            Path = path;
            Mode = mode;
            Converter = converter;
            ConverterParameter = converterParameter;
            StringFormat = stringFormat;
        }

        public string Path
        {
            get => _path;
            set
            {
                _path = value;
                Parts = PathParts.Parse(value);
            }
        }

        internal string[] Parts { get; private set; } = Array.Empty<string>();
        public IValueConverter Converter { get; set; }
        public object ConverterParameter { get; set; }
    }

    [ContentProperty(nameof(Bindings))]
    public sealed class MultiBinding : BindingBase
    {
        public IList<BindingBase> Bindings { get; set; } = new List<BindingBase>();
        public IMultiValueConverter Converter { get; set; }
        public object ConverterParameter { get; set; }
    }

    public enum RelativeBindingSourceMode { TemplatedParent, Self, FindAncestor, FindAncestorBindingContext }

    public sealed class RelativeBindingSource
    {
        public RelativeBindingSource(RelativeBindingSourceMode mode, Type ancestorType = null, int ancestorLevel = 1)
        {
            if ((mode == RelativeBindingSourceMode.FindAncestor || mode == RelativeBindingSourceMode.FindAncestorBindingContext) && ancestorType == null)
                throw new InvalidOperationException("AncestorType is required for FindAncestor and FindAncestorBindingContext");
            Mode = mode;
            AncestorType = ancestorType;
            AncestorLevel = ancestorLevel < 1 ? 1 : ancestorLevel;
        }

        public RelativeBindingSourceMode Mode { get; }
        public Type AncestorType { get; }
        public int AncestorLevel { get; }
        public static RelativeBindingSource Self { get; } = new RelativeBindingSource(RelativeBindingSourceMode.Self);
        public static RelativeBindingSource TemplatedParent { get; } = new RelativeBindingSource(RelativeBindingSourceMode.TemplatedParent);
    }

    static class PathParts
    {
        // "A.B[0].C" -> "A", "B", "[0]", "C"; "." or "" -> nothing (the source itself).
        public static string[] Parse(string path)
        {
            var parts = new List<string>();
            if (string.IsNullOrWhiteSpace(path) || path.Trim() == ".") return parts.ToArray();
            foreach (var raw in path.Trim().Split('.'))
            {
                var p = raw.Trim();
                var i = p.IndexOf('[');
                if (i < 0) { if (p.Length > 0) parts.Add(p); continue; }
                if (i > 0) parts.Add(p.Substring(0, i));
                while (i >= 0)
                {
                    var j = p.IndexOf(']', i);
                    parts.Add(p.Substring(i, j - i + 1));
                    i = p.IndexOf('[', j);
                }
            }
            return parts.ToArray();
        }
    }

    // One binding applied to one target property at one value layer.
    internal sealed class BindingExpression
    {
        static readonly Dictionary<(Type, string), PropertyInfo> Props = new Dictionary<(Type, string), PropertyInfo>();
        readonly List<(INotifyPropertyChanged obj, PropertyChangedEventHandler handler)> _subs = new List<(INotifyPropertyChanged, PropertyChangedEventHandler)>();
        readonly BindableObject _target, _anchor;
        readonly BindableProperty _property;
        readonly int _layer;
        readonly object _token;
        bool _applying, _pushing, _detached;

        public BindingExpression(BindingBase binding, BindableObject target, BindableProperty property, int layer, object token, BindableObject anchor)
        {
            Binding = binding;
            _target = target;
            _property = property;
            _layer = layer;
            _token = token;
            _anchor = anchor ?? target;
            if (anchor != null && anchor != target) (anchor.AnchoredBindings ??= new List<BindingExpression>()).Add(this);
        }

        public BindingBase Binding { get; }

        public BindingMode Mode => Binding.Mode == BindingMode.Default ? _property.DefaultBindingMode : Binding.Mode;

        public bool UsesContext => Binding is Binding b ? b.Source == null : Binding is MultiBinding;

        public void Unapply()
        {
            Unsubscribe();
            _detached = true;
            _anchor.AnchoredBindings?.Remove(this);
        }

        void Unsubscribe()
        {
            foreach (var (obj, handler) in _subs) obj.PropertyChanged -= handler;
            _subs.Clear();
        }

        public void Apply(bool first = false)
        {
            if (_applying || _pushing) return;
            if (first) _detached = false;
            if (_detached) return;
            _applying = true;
            try
            {
                Unsubscribe();
                var mode = Mode;
                object value;
                if (Binding is MultiBinding mb)
                    value = EvaluateMulti(mb, mode != BindingMode.OneTime);
                else
                {
                    var (source, parts, converter, parameter) = Describe();
                    if (mode == BindingMode.OneWayToSource)
                    {
                        Walk(source, parts, parts.Length - 1, true, out _);
                        _applying = false;
                        PushToSource(_target.GetValue(_property));
                        return;
                    }
                    if (!(source is NoSource) && Walk(source, parts, parts.Length, mode != BindingMode.OneTime, out value))
                    {
                        if (converter != null) value = converter.Convert(value, _property.ReturnType, parameter, CultureInfo.CurrentUICulture);
                        if (value == BindableProperty.UnsetValue) value = Binding.FallbackValue ?? BindableProperty.UnsetValue;
                        else if (value != BindingBase.DoNothing) value = Binding.FormatValue(value);
                    }
                    else
                        value = Binding.FallbackValue ?? BindableProperty.UnsetValue;
                }
                if (value == BindingBase.DoNothing) return;
                if (value != BindableProperty.UnsetValue && !TypeConversion.TryConvert(ref value, _property.ReturnType)) return;
                var e = _target.FindEntry(_property, _layer, _token);
                _target.SetLayerValue(_property, _layer, _token, value, this, e?.DynamicKey, fromBinding: true);
            }
            finally
            {
                _applying = false;
            }
        }

        sealed class NoSource { public static readonly NoSource Instance = new NoSource(); }

        (object source, string[] parts, IValueConverter converter, object parameter) Describe()
        {
            switch (Binding)
            {
                case TemplateBinding tb:
                    return (Templated() ?? (object)NoSource.Instance, tb.Parts, tb.Converter, tb.ConverterParameter);
                case Binding b:
                    return (ResolveSource(b), b.Parts, b.Converter, b.ConverterParameter);
            }
            return (NoSource.Instance, Array.Empty<string>(), null, null);
        }

        object Templated()
        {
            for (BindableObject p = _anchor; p != null; p = p.ParentObject)
                if (p.TemplatedParentObject != null) return p.TemplatedParentObject;
            return null;
        }

        object ResolveSource(Binding b)
        {
            if (b.Source is RelativeBindingSource rs)
            {
                switch (rs.Mode)
                {
                    case RelativeBindingSourceMode.Self: return _anchor;
                    case RelativeBindingSourceMode.TemplatedParent: return Templated() ?? (object)NoSource.Instance;
                }
                var level = 0;
                object lastContext = null;
                for (var p = _anchor.ParentObject; p != null; p = p.ParentObject)
                {
                    if (rs.Mode == RelativeBindingSourceMode.FindAncestor)
                    {
                        if (rs.AncestorType.IsInstanceOfType(p) && ++level == rs.AncestorLevel) return p;
                        continue;
                    }
                    Subscribe(p, "BindingContext");
                    var ctx = p.BindingContext;
                    if (ctx != null && rs.AncestorType.IsInstanceOfType(ctx) && !ReferenceEquals(ctx, lastContext))
                    {
                        lastContext = ctx;
                        if (++level == rs.AncestorLevel) return ctx;
                    }
                }
                return NoSource.Instance;
            }
            if (b.Source != null) return b.Source;
            return _property == BindableObject.BindingContextProperty && _anchor == _target ? _target.InheritedContext : _anchor.BindingContext;
        }

        object EvaluateMulti(MultiBinding mb, bool subscribe)
        {
            var values = new object[mb.Bindings.Count];
            for (var i = 0; i < values.Length; i++)
            {
                var child = mb.Bindings[i];
                object v = null;
                if (child is Binding b)
                {
                    var src = ResolveSource(b);
                    if (!(src is NoSource) && Walk(src, b.Parts, b.Parts.Length, subscribe, out v))
                    {
                        if (b.Converter != null) v = b.Converter.Convert(v, typeof(object), b.ConverterParameter, CultureInfo.CurrentUICulture);
                        v = b.FormatValue(v);
                    }
                    else
                        v = b.FallbackValue ?? BindableProperty.UnsetValue;
                }
                values[i] = v;
            }
            object value;
            if (mb.Converter != null)
                value = mb.Converter.Convert(values, _property.ReturnType, mb.ConverterParameter, CultureInfo.CurrentUICulture);
            else if (mb.StringFormat != null)
                return string.Format(mb.StringFormat, values);
            else
                value = values.Length > 0 ? values[0] : null;
            if (value == BindableProperty.UnsetValue) return mb.FallbackValue ?? BindableProperty.UnsetValue;
            return value == BindingBase.DoNothing ? value : mb.FormatValue(value);
        }

        // Follows `count` parts of the path from source, subscribing to each object on the way.
        bool Walk(object current, string[] parts, int count, bool subscribe, out object value)
        {
            value = current;
            for (var i = 0; i < count; i++)
            {
                if (current == null) return false;
                if (subscribe) Subscribe(current, parts[i]);
                if (!TryGetPart(current, parts[i], out current)) return false;
            }
            value = current;
            return true;
        }

        void Subscribe(object obj, string part)
        {
            if (!(obj is INotifyPropertyChanged npc)) return;
            var name = part[0] == '[' ? "Item" : part;
            PropertyChangedEventHandler h = (s, e) =>
            {
                var n = e.PropertyName;
                if (string.IsNullOrEmpty(n) || n == name || name == "Item" && (n.StartsWith("Item[", StringComparison.Ordinal) || n == "Count"))
                    Apply();
            };
            npc.PropertyChanged += h;
            _subs.Add((npc, h));
        }

        internal static PropertyInfo FindProperty(Type type, string name)
        {
            lock (Props)
            {
                if (Props.TryGetValue((type, name), out var p)) return p;
                for (var t = type; t != null && p == null; t = t.BaseType)
                    p = t.GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                if (p == null)
                    foreach (var i in type.GetInterfaces())
                        if ((p = i.GetProperty(name)) != null) break;
                return Props[(type, name)] = p;
            }
        }

        static bool TryGetPart(object obj, string part, out object value)
        {
            value = null;
            try
            {
                if (part[0] != '[')
                {
                    var p = FindProperty(obj.GetType(), part);
                    if (p == null) Log.Warning("Binding", $"'{part}' property not found on '{obj}'");
                    if (p == null || !p.CanRead || p.GetIndexParameters().Length > 0) return false;
                    value = p.GetValue(obj);
                    return true;
                }
                var key = part.Substring(1, part.Length - 2).Trim();
                if (obj is IList list && int.TryParse(key, out var idx))
                {
                    if (idx < 0 || idx >= list.Count) return false;
                    value = list[idx];
                    return true;
                }
                var ip = Indexer(obj.GetType(), key, out var arg);
                if (ip == null) return false;
                if (obj is IDictionary d && !d.Contains(arg)) return false;
                value = ip.GetValue(obj, new[] { arg });
                return true;
            }
            catch (TargetInvocationException e) when (e.InnerException is ArgumentOutOfRangeException || e.InnerException is KeyNotFoundException)
            {
                return false;
            }
        }

        static PropertyInfo Indexer(Type type, string key, out object arg)
        {
            arg = null;
            foreach (var p in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                var ps = p.GetIndexParameters();
                if (ps.Length != 1) continue;
                object a = key;
                if (TypeConversion.TryConvert(ref a, ps[0].ParameterType)) { arg = a; return p; }
            }
            return null;
        }

        public void PushToSource(object value)
        {
            var mode = Mode;
            if (_applying || _detached || mode != BindingMode.TwoWay && mode != BindingMode.OneWayToSource || !(Binding is Binding b)) return;
            var source = ResolveSource(b);
            if (source is NoSource || b.Parts.Length == 0 || !Walk(source, b.Parts, b.Parts.Length - 1, false, out var parent) || parent == null) return;
            var last = b.Parts[b.Parts.Length - 1];
            PropertyInfo prop;
            object arg = null;
            if (last[0] == '[')
            {
                var key = last.Substring(1, last.Length - 2).Trim();
                if (parent is IList list && int.TryParse(key, out var idx) && !list.IsReadOnly && !list.IsFixedSize)
                {
                    _pushing = true;
                    try { list[idx] = value; } finally { _pushing = false; }
                    return;
                }
                prop = Indexer(parent.GetType(), key, out arg);
            }
            else
                prop = FindProperty(parent.GetType(), last);
            if (prop == null || !prop.CanWrite) return;
            if (b.Converter != null) value = b.Converter.ConvertBack(value, prop.PropertyType, b.ConverterParameter, CultureInfo.CurrentUICulture);
            if (value == BindingBase.DoNothing || value == BindableProperty.UnsetValue || !TypeConversion.TryConvert(ref value, prop.PropertyType)) return;
            _pushing = true;
            try
            {
                if (arg != null) prop.SetValue(parent, value, new[] { arg });
                else prop.SetValue(parent, value);
            }
            finally
            {
                _pushing = false;
            }
        }
    }
}

namespace Xamarin.Forms.Internals
{
    public abstract class LogListener
    {
        public abstract void Warning(string category, string message);
    }

    // Warnings of the framework, such as a binding path that names no property, handed to the listeners.
    public static class Log
    {
        public static IList<LogListener> Listeners { get; } = new System.Collections.Generic.List<LogListener>();

        public static void Warning(string category, string message)
        {
            LogListener[] listeners;
            lock (Listeners) listeners = Listeners.ToArray();
            foreach (var listener in listeners) listener.Warning(category, message);
        }
    }
}

// Stand-in for Xamarin.Forms.Xaml: XAML namespaces to CLR types, conversion of attribute strings, markup extension syntax.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace Xamarin.Forms.Xaml
{
    sealed partial class XamlBuilder
    {
        // XAML namespaces mapped to CLR namespaces, as the libraries' XmlnsDefinition attributes do.
        static readonly Dictionary<string, string[]> UriNamespaces = new Dictionary<string, string[]>
        {
            [FormsUri] = new[] { "Xamarin.Forms", "Xamarin.Forms.Xaml", "Xamarin.Forms.Shapes" },
            [X2009] = new[] { "Xamarin.Forms.Xaml" },
            [X2006] = new[] { "Xamarin.Forms.Xaml" },
            ["http://prismlibrary.com"] = new[] { "Prism.Mvvm", "Prism.Behaviors", "Prism.Navigation.Xaml", "Prism.Xaml" },
            ["http://rotorgames.com"] = new[] { "Rg.Plugins.Popup.Pages", "Rg.Plugins.Popup.Animations" },
            ["http://xamarin.com/schemas/2020/toolkit"] = new[] { "Xamarin.CommunityToolkit.Effects", "Xamarin.CommunityToolkit.Converters",
                "Xamarin.CommunityToolkit.UI.Views", "Xamarin.CommunityToolkit.Behaviors", "Xamarin.CommunityToolkit.Extensions" },
        };

        static readonly Dictionary<string, Type> Primitives = new[] { typeof(string), typeof(object), typeof(bool), typeof(char), typeof(byte), typeof(sbyte),
            typeof(short), typeof(int), typeof(long), typeof(ushort), typeof(uint), typeof(ulong), typeof(float), typeof(double), typeof(decimal),
            typeof(TimeSpan), typeof(DateTime), typeof(Uri) }.ToDictionary(t => t.Name);

        static readonly Dictionary<string, Type> TypeCache = new Dictionary<string, Type>();
        static readonly Dictionary<string, Assembly> AssemblyCache = new Dictionary<string, Assembly>();

        internal Type ResolveType(XNamespace ns, string local, XElement context, IXmlLineInfo info, bool extension, string typeArguments = null)
        {
            var args = typeArguments?.Split(',').Select(a => ResolveTypeName(a.Trim(), context, info)).ToArray() ?? new Type[0];
            var uri = ns.NamespaceName;
            if ((uri == X2009 || uri == X2006) && Primitives.TryGetValue(local, out var primitive))
                return primitive;
            var names = extension ? new[] { local + "Extension", local } : new[] { local, local + "Extension" };
            if (args.Length > 0)
                names = names.Select(n => n + "`" + args.Length).ToArray();
            foreach (var name in names)
                foreach (var (clrNamespace, assembly) in ClrNamespaces(uri))
                    if (FindType(clrNamespace + "." + name, assembly) is Type type)
                        return args.Length > 0 ? type.MakeGenericType(args) : type;
            throw Error(info, $"Type {local} not found in xmlns {uri}");
        }

        internal Type ResolveTypeName(string qualified, XElement context, IXmlLineInfo info, bool extension = false)
        {
            var colon = qualified.IndexOf(':');
            var ns = colon < 0 ? context.GetDefaultNamespace() : context.GetNamespaceOfPrefix(qualified.Substring(0, colon))
                ?? throw Error(info, $"Undeclared xmlns prefix in {qualified}");
            return ResolveType(ns, qualified.Substring(colon + 1), context, info, extension);
        }

        IEnumerable<(string Namespace, string Assembly)> ClrNamespaces(string uri)
        {
            if (uri.StartsWith("clr-namespace:", StringComparison.Ordinal) || uri.StartsWith("using:", StringComparison.Ordinal))
            {
                var parts = uri.Substring(uri.IndexOf(':') + 1).Split(';');
                var assembly = parts.Skip(1).Select(p => p.Trim()).FirstOrDefault(p => p.StartsWith("assembly=", StringComparison.Ordinal))?.Substring(9);
                yield return (parts[0].Trim(), assembly);
                yield break;
            }
            if (UriNamespaces.TryGetValue(uri, out var known))
                foreach (var n in known)
                    yield return (n, null);
            foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
                foreach (var data in a.GetCustomAttributesData().Where(d => d.AttributeType.Name == "XmlnsDefinitionAttribute" && d.ConstructorArguments.Count >= 2))
                    if (data.ConstructorArguments[0].Value as string == uri && data.ConstructorArguments[1].Value is string clr)
                        yield return (clr, a.GetName().Name);
        }

        static Assembly TryLoad(string name)
        {
            lock (AssemblyCache)
            {
                if (!AssemblyCache.TryGetValue(name, out var assembly))
                {
                    try { assembly = Assembly.Load(new AssemblyName(name)); } catch (Exception) { }
                    AssemblyCache[name] = assembly;
                }
                return assembly;
            }
        }

        Type FindType(string fullName, string assemblyName)
        {
            lock (TypeCache)
                if (TypeCache.TryGetValue(fullName, out var cached))
                    return cached;
            var type = (assemblyName == null ? null : TryLoad(assemblyName)?.GetType(fullName)) ?? Assembly.GetType(fullName)
                ?? AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(fullName)).FirstOrDefault(t => t != null);
            var parts = fullName.Split('.');
            for (var n = parts.Length - 1; type == null && n > 0; n--)
                type = TryLoad(string.Join(".", parts.Take(n)))?.GetType(fullName);
            if (type != null && type.IsPublic)
                lock (TypeCache)
                    TypeCache[fullName] = type;
            return type != null && (type.IsPublic || type.IsNestedPublic) ? type : null;
        }

        internal static BindableProperty FindBindableProperty(Type owner, string name) =>
            owner.GetField(name + "Property", BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy)?.GetValue(null) as BindableProperty;

        // Setter Property="Text" / "Grid.Row": a bindable property of the nearest TargetType (Style, trigger) or of the element itself.
        BindableProperty ResolveProperty(string name, XElement context, IXmlLineInfo info)
        {
            Type owner = null;
            var dot = name.LastIndexOf('.');
            if (dot > 0)
            {
                owner = ResolveTypeName(name.Substring(0, dot), context, info);
                name = name.Substring(dot + 1);
            }
            for (var i = Stack.Count - 1; owner == null && i >= 0; i--)
            {
                var targetType = Stack[i].GetType().GetProperty("TargetType");
                if (targetType?.GetValue(Stack[i]) is Type t)
                    owner = t;
                else if (targetType == null && Stack[i] is BindableObject)
                    owner = Stack[i].GetType();
            }
            return (owner == null ? null : FindBindableProperty(owner, name)) ?? throw Error(info, $"Cannot resolve property \"{name}\" on {owner?.Name ?? "an unknown TargetType"}");
        }

        // OnPlatform<T> / OnIdiom<T> written as elements give their value for this device.
        static object Reduce(object value)
        {
            var type = value?.GetType();
            if (type == null || !type.IsGenericType)
                return value;
            var name = type.GetGenericTypeDefinition().Name;
            if (name == "OnPlatform`1")
            {
                object fallback = null;
                foreach (var on in (IEnumerable)type.GetProperty("Platforms").GetValue(value))
                {
                    var platforms = on.GetType().GetProperty("Platform").GetValue(on) as IEnumerable<string> ?? new string[0];
                    var v = on.GetType().GetProperty("Value").GetValue(on);
                    if (platforms.Contains(Device.RuntimePlatform))
                        return v;
                    if (platforms.Contains("Default"))
                        fallback = v;
                }
                return fallback ?? type.GetProperty("Default")?.GetValue(value);
            }
            if (name == "OnIdiom`1")
            {
                var v = type.GetProperty(Device.Idiom.ToString())?.GetValue(value);
                var empty = type.GenericTypeArguments[0].IsValueType ? Activator.CreateInstance(type.GenericTypeArguments[0]) : null;
                return v == null || v.Equals(empty) ? type.GetProperty("Default")?.GetValue(value) : v;
            }
            return value;
        }

        internal object Convert(object value, Type type, MemberInfo member, XElement context, IXmlLineInfo info)
        {
            value = Reduce(value);
            if (type == null || type == typeof(object) || type.IsInstanceOfType(value))
                return value;
            var target = Nullable.GetUnderlyingType(type) ?? type;
            if (value == null)
                return type.IsValueType && target == type ? Activator.CreateInstance(type) : null;
            try
            {
                if (value is string s)
                {
                    if (target == typeof(Type))
                        return ResolveTypeName(s.Trim(), context, info);
                    if (target == typeof(BindableProperty))
                        return ResolveProperty(s.Trim(), context, info);
                    var converter = Converter(member, context, info) ?? Converter(target, context, info);
                    if (converter != null)
                        return converter(s);
                    if (target.IsEnum)
                        return Enum.Parse(target, s.Replace('|', ','), true);
                    if (target == typeof(TimeSpan))
                        return TimeSpan.Parse(s, CultureInfo.InvariantCulture);
                    if (target == typeof(Uri))
                        return new Uri(s, UriKind.RelativeOrAbsolute);
                    if (target.IsAssignableFrom(typeof(List<string>)))
                        return s.Split(',').Select(p => p.Trim()).ToList();
                    // Any double-typed value whose text starts with a letter goes through
                    // FontSizeConverter here, whatever the property is. In Xamarin.Forms, that
                    // converter is used only where a TypeConverter attribute names it, such as on
                    // FontSize properties.
                    if (target == typeof(double) && s.Length > 0 && char.IsLetter(s[0]) && FindType("Xamarin.Forms.FontSizeConverter", "Xamarin.Forms") is Type fontSize)
                        return Invoke(Activator.CreateInstance(fontSize), s, context, info);
                    if (target.IsPrimitive || target == typeof(decimal) || target == typeof(string))
                        return System.Convert.ChangeType(s, target, CultureInfo.InvariantCulture);
                    if (target == typeof(DateTime))
                        return DateTime.Parse(s, CultureInfo.InvariantCulture);
                    // static members (LayoutOptions.Center, Color.Red, Keyboard.Email, Easing.SinIn) and implicit operators
                    var field = target.GetField(s.Trim(), BindingFlags.Public | BindingFlags.Static);
                    if (field != null && target.IsAssignableFrom(field.FieldType))
                        return field.GetValue(null);
                    var property = target.GetProperty(s.Trim(), BindingFlags.Public | BindingFlags.Static);
                    if (property != null && target.IsAssignableFrom(property.PropertyType))
                        return property.GetValue(null);
                }
                else if (value is IConvertible && (target.IsPrimitive || target == typeof(decimal) || target == typeof(string)))
                    return System.Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
                var op = target.GetMethods(BindingFlags.Public | BindingFlags.Static).Concat(value.GetType().GetMethods(BindingFlags.Public | BindingFlags.Static))
                    .FirstOrDefault(mi => (mi.Name == "op_Implicit" || mi.Name == "op_Explicit") && mi.ReturnType == target
                        && mi.GetParameters()[0].ParameterType.IsInstanceOfType(value));
                if (op != null)
                    return op.Invoke(null, new[] { value });
            }
            catch (Exception e) when (!(e is XamlParseException))
            {
                throw Error(info, $"Cannot convert \"{value}\" into {type}: {(e as TargetInvocationException)?.InnerException?.Message ?? e.Message}", e);
            }
            if (target == typeof(string))
                return value.ToString();
            throw Error(info, $"Cannot convert \"{value}\" into {type}");
        }

        Func<string, object> Converter(MemberInfo member, XElement context, IXmlLineInfo info)
        {
            var attribute = member?.GetCustomAttributes(true).FirstOrDefault(a => a.GetType().Name == "TypeConverterAttribute");
            if (attribute == null)
                return null;
            var name = attribute.GetType().GetProperty("ConverterTypeName")?.GetValue(attribute) as string;
            var type = name == null ? null : Type.GetType(name) ?? FindType(name.Split(',')[0].Trim(), null);
            if (type == null)
                return null;
            var converter = Activator.CreateInstance(type);
            return s => Invoke(converter, s, context, info);
        }

        object Invoke(object converter, string s, XElement context, IXmlLineInfo info)
        {
            var type = converter.GetType();
            var extended = type.GetMethod("ConvertFromInvariantString", new[] { typeof(string), typeof(IServiceProvider) });
            if (extended != null)
                return extended.Invoke(converter, new object[] { s, new XamlServiceProvider(this, context, null, null) });
            var method = type.GetMethod("ConvertFromInvariantString", new[] { typeof(string) });
            if (method != null)
                return method.Invoke(converter, new object[] { s });
            return type.GetMethod("ConvertFrom", new[] { typeof(object) })?.Invoke(converter, new object[] { s })
                ?? throw Error(info, $"{type.Name} cannot convert \"{s}\"");
        }

        internal static bool IsMarkup(string value) => value.StartsWith("{", StringComparison.Ordinal) && !value.StartsWith("{}", StringComparison.Ordinal);

        // {Name positional, Prop=value, Prop={Nested ...}, Prop='quoted, text'}
        internal object EvaluateMarkup(string text, XElement context, object target, object targetProperty, IXmlLineInfo info)
        {
            var i = 0;
            var value = ParseExtension(text, ref i, context, target, targetProperty, info);
            SkipSpaces(text, ref i);
            if (i < text.Length)
                throw Error(info, $"Unexpected text after markup extension: {text}");
            return value;
        }

        object ParseExtension(string s, ref int i, XElement context, object target, object targetProperty, IXmlLineInfo info)
        {
            i++;
            SkipSpaces(s, ref i);
            var start = i;
            while (i < s.Length && !char.IsWhiteSpace(s[i]) && s[i] != '}' && s[i] != ',')
                i++;
            var type = ResolveTypeName(s.Substring(start, i - start), context, info, true);
            if (!typeof(IMarkupExtension).IsAssignableFrom(type))
                throw Error(info, $"{type.Name} is not a markup extension");
            var extension = (IMarkupExtension)Activator.CreateInstance(type);
            var first = true;
            while (true)
            {
                SkipSpaces(s, ref i);
                if (i >= s.Length)
                    throw Error(info, $"Markup extension not closed: {s}");
                if (s[i] == '}')
                {
                    i++;
                    break;
                }
                if (!first)
                {
                    if (s[i] != ',')
                        throw Error(info, $"Expected ',' at {i} in {s}");
                    i++;
                    SkipSpaces(s, ref i);
                }
                first = false;
                string name = null;
                if (s[i] != '{' && s[i] != '\'' && s[i] != '"')
                {
                    var j = i;
                    while (j < s.Length && (char.IsLetterOrDigit(s[j]) || s[j] == '_' || s[j] == '.' || s[j] == ':'))
                        j++;
                    var k = j;
                    SkipSpaces(s, ref k);
                    if (k < s.Length && s[k] == '=' && j > i)
                    {
                        name = s.Substring(i, j - i);
                        i = k + 1;
                        SkipSpaces(s, ref i);
                    }
                }
                name = name ?? ContentPropertyName(type) ?? throw Error(info, $"{type.Name} takes no positional argument");
                var member = Member.Find(extension, type, name) ?? throw Error(info, $"{type.Name} has no property {name}");
                object value;
                if (i < s.Length && s[i] == '{')
                    value = ParseExtension(s, ref i, context, extension, member.Target, info);
                else
                    value = ReadText(s, ref i, info);
                Assign(extension, member, value, context, info);
            }
            return extension.ProvideValue(new XamlServiceProvider(this, context, target, targetProperty, info));
        }

        string ReadText(string s, ref int i, IXmlLineInfo info)
        {
            var sb = new StringBuilder();
            if (s[i] == '\'' || s[i] == '"')
            {
                var quote = s[i++];
                for (; i < s.Length && s[i] != quote; i++)
                    sb.Append(s[i] == '\\' && i + 1 < s.Length ? s[++i] : s[i]);
                if (i >= s.Length)
                    throw Error(info, $"Quote not closed in {s}");
                i++;
                return sb.ToString();
            }
            var depth = 0;
            for (; i < s.Length && (depth > 0 || (s[i] != ',' && s[i] != '}')); i++)
            {
                if (s[i] == '{') depth++;
                else if (s[i] == '}') depth--;
                sb.Append(s[i] == '\\' && i + 1 < s.Length ? s[++i] : s[i]);
            }
            return sb.ToString().Trim();
        }

        static void SkipSpaces(string s, ref int i)
        {
            while (i < s.Length && char.IsWhiteSpace(s[i]))
                i++;
        }
    }

    sealed class XamlServiceProvider : IServiceProvider, IProvideParentValues, IXamlTypeResolver, IRootObjectProvider, IReferenceProvider, IXmlLineInfoProvider
    {
        internal readonly XamlBuilder Builder;
        internal readonly XElement Element;
        internal readonly IXmlLineInfo Info;

        internal XamlServiceProvider(XamlBuilder builder, XElement element, object target, object targetProperty, IXmlLineInfo info = null)
        {
            Builder = builder;
            Element = element;
            TargetObject = target;
            TargetProperty = targetProperty;
            Info = info ?? element;
        }

        public object TargetObject { get; }
        public object TargetProperty { get; }
        public object RootObject => Builder.Root;
        public IEnumerable<object> ParentObjects => Enumerable.Reverse(Builder.Stack);
        public IXmlLineInfo XmlLineInfo => Info;
        /// <summary>
        /// This provider answers every service interface it implements by returning itself, and
        /// gives null for any other type. The Xamarin.Forms provider instead looks the type up
        /// among the services registered with it.
        /// </summary>
        public object GetService(Type serviceType) => serviceType.IsInstanceOfType(this) ? this : null;
        public Type Resolve(string qualifiedTypeName, IServiceProvider serviceProvider = null) => Builder.ResolveTypeName(qualifiedTypeName, Element, Info);
        public object FindByName(string name) => Builder.FindByName(name);

        public bool TryResolve(string qualifiedTypeName, out Type type)
        {
            try { type = Resolve(qualifiedTypeName); } catch (XamlParseException) { type = null; }
            return type != null;
        }
    }
}

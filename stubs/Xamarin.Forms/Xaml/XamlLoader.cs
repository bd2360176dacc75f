// Stand-in for Xamarin.Forms.Xaml: the runtime XAML loader, building a page's tree onto its root object by reflection.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Linq;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Xaml
{
    public static class Extensions
    {
        public static TXaml LoadFromXaml<TXaml>(this TXaml view, Type callingType)
        {
            var assembly = callingType.Assembly;
            var attribute = assembly.GetCustomAttributes<XamlResourceIdAttribute>().FirstOrDefault(a => a.Type == callingType);
            var file = callingType.Name + ".xaml";
            var id = attribute?.ResourceId ?? assembly.GetManifestResourceNames()
                .FirstOrDefault(n => n == file || n.EndsWith("/" + file, StringComparison.Ordinal) || n.EndsWith("." + file, StringComparison.Ordinal));
            var stream = id == null ? null : assembly.GetManifestResourceStream(id) ?? assembly.GetManifestResourceStream(id.Replace('/', '\\'));
            if (stream == null)
                throw new XamlParseException($"No embedded XAML resource found for {callingType.FullName}", null);
            using (var reader = new StreamReader(stream))
                XamlBuilder.Load(view, reader.ReadToEnd(), attribute?.Path ?? id, assembly);
            return view;
        }

        public static TXaml LoadFromXaml<TXaml>(this TXaml view, string xaml)
        {
            XamlBuilder.Load(view, xaml, null, view.GetType().Assembly);
            return view;
        }
    }

    // How ResourceDictionary.SetAndLoadSource loads a dictionary: the embedded XAML at that path, built onto a new T.
    public sealed class ResourcesLoader : IResourcesLoader
    {
        public T CreateFromResource<T>(string resourcePath, Assembly assembly, IXmlLineInfo lineInfo) where T : new()
        {
            var result = new T();
            XamlBuilder.Load(result, GetResource(resourcePath, assembly, lineInfo), resourcePath, assembly);
            return result;
        }

        public string GetResource(string resourcePath, Assembly assembly, IXmlLineInfo lineInfo)
        {
            var stream = assembly.GetManifestResourceStream(resourcePath) ?? assembly.GetManifestResourceStream(resourcePath.Replace('/', '\\'))
                ?? throw new XamlParseException($"No embedded XAML resource {resourcePath}", lineInfo);
            using (var reader = new StreamReader(stream))
                return reader.ReadToEnd();
        }
    }

    sealed class ForwardReference : Exception
    {
        public ForwardReference(string name) : base($"Can not find the object referenced by `{name}`") { }
    }

    sealed class Member
    {
        public string Name;
        public BindableProperty Bp;
        public PropertyInfo Prop;
        public MethodInfo Getter, Setter;
        public Type Type;
        public object Target => (object)Bp ?? Prop;
        public MemberInfo Source => (MemberInfo)Prop ?? Getter;

        public static Member Find(object obj, Type owner, string name)
        {
            var m = new Member { Name = name };
            m.Bp = XamlBuilder.FindBindableProperty(owner, name);
            if (owner.IsInstanceOfType(obj))
                for (var t = obj.GetType(); t != null && m.Prop == null; t = t.BaseType)
                    m.Prop = t.GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
            else
            {
                m.Getter = owner.GetMethod("Get" + name, BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy);
                m.Setter = owner.GetMethod("Set" + name, BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy);
            }
            m.Type = m.Bp?.ReturnType ?? m.Prop?.PropertyType ?? m.Getter?.ReturnType ?? m.Setter?.GetParameters().ElementAtOrDefault(1)?.ParameterType;
            return m.Type == null ? null : m;
        }
    }

    sealed partial class XamlBuilder
    {
        internal const string X2009 = "http://schemas.microsoft.com/winfx/2009/xaml", X2006 = "http://schemas.microsoft.com/winfx/2006/xaml";
        const string FormsUri = "http://xamarin.com/schemas/2014/forms", Mc = "http://schemas.openxmlformats.org/markup-compatibility/2006";
        const BindingFlags AnyInstance = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static | BindingFlags.DeclaredOnly;

        internal readonly object Root;
        internal readonly string File;
        internal readonly Assembly Assembly;
        internal readonly INameScope Scope;
        readonly XamlBuilder outer;
        internal List<object> Stack;
        readonly List<Action> pending = new List<Action>();
        bool final;

        XamlBuilder(object root, string file, Assembly assembly, INameScope scope, XamlBuilder outer, List<object> stack)
        {
            Root = root;
            File = file;
            Assembly = assembly;
            Scope = scope;
            this.outer = outer;
            Stack = stack;
        }

        internal static void Load(object root, string xaml, string file, Assembly assembly)
        {
            XDocument doc;
            try
            {
                doc = XDocument.Parse(xaml, LoadOptions.SetLineInfo);
            }
            catch (XmlException e)
            {
                throw new XamlParseException($"{file}: {e.Message}", new LineInfo(e.LineNumber, e.LinePosition), e);
            }
            var scope = (root is BindableObject bo ? NameScope.GetNameScope(bo) : null) ?? new NameScope();
            if (root is BindableObject b)
                NameScope.SetNameScope(b, scope);
            var builder = new XamlBuilder(root, file, assembly, scope, null, new List<object>());
            builder.Guard(doc.Root, () =>
            {
                builder.RegisterName(doc.Root, root);
                builder.Fill(root, doc.Root, new HashSet<string>(), false);
            });
            builder.Flush();
        }

        void Flush()
        {
            final = true;
            foreach (var action in pending)
                action();
        }

        internal XamlParseException Error(IXmlLineInfo info, string message, Exception inner = null) =>
            new XamlParseException(File == null ? message : $"{File}: {message}", info, inner);

        void Guard(XObject node, Action action)
        {
            try
            {
                action();
            }
            catch (ForwardReference) when (!final)
            {
                var stack = new List<object>(Stack);
                pending.Add(() =>
                {
                    var saved = Stack;
                    Stack = stack;
                    try { Guard(node, action); } finally { Stack = saved; }
                });
            }
            catch (XamlParseException)
            {
                throw;
            }
            catch (Exception e)
            {
                while (e is TargetInvocationException t && t.InnerException != null)
                    e = t.InnerException;
                if (e is XamlParseException)
                    System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e).Throw();
                throw Error(node, e.Message, e);
            }
        }

        static bool Skipped(XElement root, XName name)
        {
            var ns = name.NamespaceName;
            if (ns == Mc || ns == "http://xamarin.com/schemas/2014/forms/design" || name.Namespace == XNamespace.Xml || name.Namespace == XNamespace.Xmlns)
                return true;
            if (ns.Length == 0)
                return false;
            for (var e = root; e != null; e = e.Parent)
            {
                var ignorable = (string)e.Attribute(XName.Get("Ignorable", Mc));
                if (ignorable != null && ignorable.Split(' ').Any(p => p.Length > 0 && e.GetNamespaceOfPrefix(p)?.NamespaceName == ns))
                    return true;
            }
            return false;
        }

        static bool IsX(XName name) => name.NamespaceName == X2009 || name.NamespaceName == X2006;

        static string XAttr(XElement e, string name) => (string)e.Attribute(XName.Get(name, X2009)) ?? (string)e.Attribute(XName.Get(name, X2006));

        static bool IsPropertyElement(XElement e) => e.Name.LocalName.Contains('.');

        static string Text(XElement e) => string.Concat(e.Nodes().OfType<XText>().Select(t => t.Value)).Trim();

        IEnumerable<XElement> ContentElements(XElement e) =>
            e.Elements().Where(c => !IsPropertyElement(c) && !Skipped(c, c.Name) && !(IsX(c.Name) && c.Name.LocalName == "Arguments"));

        void Fill(object obj, XElement el, ICollection<string> consumed, bool deferContent)
        {
            Stack.Add(obj);
            try
            {
                foreach (var a in el.Attributes())
                {
                    if (a.IsNamespaceDeclaration || IsX(a.Name) || Skipped(el, a.Name) || consumed.Contains(a.Name.LocalName))
                        continue;
                    if (obj is ResourceDictionary rd && a.Name.LocalName == "Source")
                        Guard(a, () => LoadSource(rd, a.Value, a));
                    else
                        Guard(a, () => ApplyAttribute(obj, el, a));
                }
                foreach (var child in el.Elements().Where(c => IsPropertyElement(c) && !Skipped(c, c.Name)))
                    Guard(child, () => ApplyPropertyElement(obj, child));
                if (!deferContent)
                {
                    var content = ContentElements(el).ToList();
                    var text = Text(el);
                    if (content.Count > 0 || text.Length > 0)
                        Guard(el, () => ApplyContent(obj, el, content, text));
                }
                FixSetterValue(obj, el);
            }
            finally
            {
                Stack.RemoveAt(Stack.Count - 1);
            }
        }

        void ApplyAttribute(object obj, XElement el, XAttribute a)
        {
            var name = a.Name.LocalName;
            var value = a.Value;
            Member m;
            var dot = name.LastIndexOf('.');
            if (dot > 0)
            {
                var ns = a.Name.Namespace == XNamespace.None ? el.GetDefaultNamespace() : a.Name.Namespace;
                var owner = ResolveType(ns, name.Substring(0, dot), el, a, false);
                m = Member.Find(obj, owner, name.Substring(dot + 1));
            }
            else
            {
                var ev = IsMarkup(value) ? null : obj.GetType().GetEvent(name);
                if (ev != null)
                {
                    AddHandler(obj, ev, value, a);
                    return;
                }
                m = Member.Find(obj, obj.GetType(), name);
            }
            if (m == null)
                throw Error(a, $"No property, bindable property, or event found for '{name}' on {obj.GetType().Name}");
            var v = IsMarkup(value) ? EvaluateMarkup(value, el, obj, m.Target, a) : value.StartsWith("{}", StringComparison.Ordinal) ? value.Substring(2) : value;
            Assign(obj, m, v, el, a);
        }

        void AddHandler(object obj, EventInfo ev, string method, IXmlLineInfo info)
        {
            for (var t = Root.GetType(); t != null; t = t.BaseType)
                foreach (var mi in t.GetMethods(AnyInstance).Where(x => x.Name == method))
                {
                    var d = mi.IsStatic ? Delegate.CreateDelegate(ev.EventHandlerType, mi, false) : Delegate.CreateDelegate(ev.EventHandlerType, Root, mi, false);
                    if (d != null)
                    {
                        ev.AddEventHandler(obj, d);
                        return;
                    }
                }
            throw Error(info, $"No method {method} with correct signature found on type {Root.GetType()} for event {ev.Name}");
        }

        void ApplyPropertyElement(object obj, XElement child)
        {
            var local = child.Name.LocalName;
            var dot = local.LastIndexOf('.');
            var owner = ResolveType(child.Name.Namespace, local.Substring(0, dot), child, child, false);
            var m = Member.Find(obj, owner, local.Substring(dot + 1)) ?? throw Error(child, $"No property or bindable property found for '{local}'");
            var items = ContentElements(child).Select(e => (Value(() => Build(e, obj, m.Target)), XAttr(e, "Key"), (IXmlLineInfo)e)).ToList();
            var text = Text(child);
            if (items.Count == 0 && text.Length > 0)
                items.Add((Value(() => text), null, child));
            SetValues(obj, m, items, child);
        }

        void ApplyContent(object obj, XElement el, List<XElement> content, string text)
        {
            var name = ContentPropertyName(obj.GetType());
            var m = name == null ? null : Member.Find(obj, obj.GetType(), name);
            var items = content.Select(e => (Value(() => Build(e, obj, m?.Target)), XAttr(e, "Key"), (IXmlLineInfo)e)).ToList();
            if (items.Count == 0)
                items.Add((Value(() => text), null, el));
            if (m != null)
                SetValues(obj, m, items, el);
            else if (content.Count > 0 && (obj is IEnumerable))
                foreach (var (v, key, info) in items)
                    Add(obj, v.Value, key, info);
            else
                throw Error(el, $"{obj.GetType().Name} has no content property");
        }

        internal static string ContentPropertyName(Type type)
        {
            for (var t = type; t != null; t = t.BaseType)
            {
                var cp = t.GetCustomAttributes(typeof(ContentPropertyAttribute), false).OfType<ContentPropertyAttribute>().FirstOrDefault();
                if (cp != null)
                    return cp.Name;
            }
            return null;
        }

        static Lazy<object> Value(Func<object> build) => new Lazy<object>(build, false);

        // Children are built one at a time, each added before the next is built (resources defined earlier are found by later ones).
        void SetValues(object obj, Member m, List<(Lazy<object> Value, string Key, IXmlLineInfo Info)> items, XElement el)
        {
            var type = Nullable.GetUnderlyingType(m.Type) ?? m.Type;
            if (items.Count == 1 && items[0].Key == null)
            {
                var v = items[0].Value.Value;
                var isCollection = typeof(IEnumerable).IsAssignableFrom(type) && type != typeof(string);
                if (!isCollection || v == null || type.IsInstanceOfType(v) || v is BindingBase || v is DynamicResource || v is string)
                {
                    Assign(obj, m, v, el, items[0].Info);
                    return;
                }
            }
            var collection = m.Bp != null && obj is BindableObject bo ? bo.GetValue(m.Bp) : m.Prop != null ? m.Prop.GetValue(obj) : m.Getter?.Invoke(null, new[] { obj });
            if (collection == null)
            {
                if (type.IsAbstract || type.IsInterface || type.GetConstructor(Type.EmptyTypes) == null)
                    throw Error(el, $"Cannot add content to {m.Name}: its value is null");
                collection = Activator.CreateInstance(type);
                Assign(obj, m, collection, el, el);
            }
            foreach (var (v, key, info) in items)
                Add(collection, v.Value, key, info);
        }

        void Add(object collection, object value, string key, IXmlLineInfo info)
        {
            if (collection is ResourceDictionary rd)
            {
                if (key != null)
                    rd.Add(key, value);
                else if (value is Style style)
                    rd.Add(style);
                else if (value is ResourceDictionary merged)
                    rd.MergedDictionaries.Add(merged);
                else
                    throw Error(info, "Resources in ResourceDictionary require a x:Key attribute");
                return;
            }
            if (collection is IList list && !list.IsFixedSize)
            {
                list.Add(value);
                return;
            }
            var add = collection.GetType().GetMethods().FirstOrDefault(x => x.Name == "Add" && x.GetParameters().Length == 1
                && (value == null || x.GetParameters()[0].ParameterType.IsInstanceOfType(value)))
                ?? throw Error(info, $"Cannot add {value?.GetType().Name ?? "null"} to {collection.GetType().Name}");
            add.Invoke(collection, new[] { value });
        }

        void Assign(object obj, Member m, object value, XElement el, IXmlLineInfo info)
        {
            var bo = obj as BindableObject;
            if (m.Bp != null && bo != null && value is BindingBase binding)
                bo.SetBinding(m.Bp, binding);
            else if (m.Bp != null && bo != null && value is DynamicResource dynamic)
                bo.SetDynamicResource(m.Bp, dynamic.Key);
            else
            {
                value = Convert(value, m.Type, m.Source, el, info);
                if (m.Bp != null && bo != null && !m.Bp.IsReadOnly)
                    bo.SetValue(m.Bp, value);
                else if (m.Prop?.SetMethod != null && m.Prop.SetMethod.IsPublic)
                    m.Prop.SetValue(obj, value);
                else if (m.Setter != null)
                    m.Setter.Invoke(null, new[] { obj, value });
                else if (m.Prop != null && m.Prop.GetValue(obj) is object current && value is IEnumerable values && !(value is string) && current != value)
                    foreach (var v in values)
                        Add(current, v, null, info);
                else
                    throw Error(info, $"Property {m.Name} of {obj.GetType().Name} is read-only");
            }
        }

        // Setter/Trigger/Condition: the string Value converts to the type of the bindable property it names.
        void FixSetterValue(object obj, XElement el)
        {
            var type = obj.GetType();
            var valueProperty = type.GetProperty("Value");
            if (type.GetProperty("Property")?.GetValue(obj) is BindableProperty bp && valueProperty != null && valueProperty.CanWrite
                && valueProperty.GetValue(obj) is object v && !(v is BindingBase) && !(v is DynamicResource) && !bp.ReturnType.IsInstanceOfType(v))
                valueProperty.SetValue(obj, Convert(v, bp.ReturnType, (MemberInfo)bp.DeclaringType.GetProperty(bp.PropertyName)
                    ?? bp.DeclaringType.GetMethod("Get" + bp.PropertyName), el, el));
        }

        internal object Build(XElement e, object parent, object targetProperty)
        {
            var value = CreateObject(e);
            if (value is IMarkupExtension ext)
                value = ext.ProvideValue(new XamlServiceProvider(this, e, parent, targetProperty));
            else if (value is IValueProvider provider)
                value = provider.ProvideValue(new XamlServiceProvider(this, e, parent, targetProperty));
            return value;
        }

        object CreateObject(XElement e)
        {
            var type = ResolveType(e.Name.Namespace, e.Name.LocalName, e, e, false, XAttr(e, "TypeArguments"));
            var consumed = new HashSet<string>();
            var args = e.Elements().FirstOrDefault(c => IsX(c.Name) && c.Name.LocalName == "Arguments");
            var factory = XAttr(e, "FactoryMethod");
            var text = Text(e);
            var hasContent = ContentElements(e).Any();
            object obj;
            bool template = false;
            if (!hasContent && (text.Length > 0 || type == typeof(string)) && ContentPropertyName(type) == null)
            {
                obj = Convert(text, type, null, e, e);
                RegisterName(e, obj);
                return obj;
            }
            if (factory != null || args != null)
            {
                var argv = args?.Elements().Where(c => !Skipped(c, c.Name)).Select(c => Build(c, null, null)).ToArray() ?? new object[0];
                var candidates = factory != null ? type.GetMethods(BindingFlags.Public | BindingFlags.Static).Where(x => x.Name == factory).Cast<MethodBase>()
                    : type.GetConstructors();
                var method = candidates.FirstOrDefault(c => c.GetParameters().Length == argv.Length
                    && c.GetParameters().Zip(argv, (p, a) => a == null || a is string || p.ParameterType.IsInstanceOfType(a)).All(ok => ok))
                    ?? throw Error(e, $"No {(factory ?? "constructor")} of {type.Name} takes these {argv.Length} arguments");
                var converted = method.GetParameters().Select((p, i) => Convert(argv[i], p.ParameterType, null, e, e)).ToArray();
                obj = method is ConstructorInfo ctor ? ctor.Invoke(converted) : method.Invoke(null, converted);
            }
            else if (hasContent && (typeof(DataTemplate).IsAssignableFrom(type) || typeof(ControlTemplate).IsAssignableFrom(type))
                && type.GetConstructor(new[] { typeof(Func<object>) }) != null)
            {
                obj = MakeTemplate(type, e);
                template = true;
            }
            else if (type.IsValueType || type.GetConstructor(Type.EmptyTypes) != null)
                obj = Activator.CreateInstance(type);
            else
            {
                // constructor parameters given as attributes, as Style(Type targetType) and DataTrigger(Type targetType)
                var ctor = type.GetConstructors().Select(c => (c, c.GetParameters().Select(p => ParameterAttribute(e, p)).ToArray()))
                    .FirstOrDefault(c => c.Item2.All(a => a != null));
                if (ctor.c == null)
                    throw Error(e, $"{type.Name} has no parameterless constructor");
                var argv = ctor.c.GetParameters().Select((p, i) =>
                {
                    var a = ctor.Item2[i];
                    consumed.Add(a.Name.LocalName);
                    return Convert(IsMarkup(a.Value) ? EvaluateMarkup(a.Value, e, null, null, a) : a.Value, p.ParameterType, p.Member, e, a);
                }).ToArray();
                obj = ctor.c.Invoke(argv);
            }
            RegisterName(e, obj);
            Fill(obj, e, consumed, template);
            return obj;
        }

        static XAttribute ParameterAttribute(XElement e, ParameterInfo p)
        {
            var names = p.GetCustomAttributes(false).Where(a => a.GetType().Name == "ParameterAttribute")
                .Select(a => a.GetType().GetProperty("Name")?.GetValue(a) as string).Append(p.Name);
            return e.Attributes().FirstOrDefault(a => a.Name.Namespace == XNamespace.None && names.Any(n => string.Equals(n, a.Name.LocalName, StringComparison.OrdinalIgnoreCase)));
        }

        object MakeTemplate(Type type, XElement e)
        {
            var content = ContentElements(e).ToList();
            if (content.Count != 1)
                throw Error(e, $"A {type.Name} takes exactly one content element");
            var stack = new List<object>(Stack);
            Func<object> load = () =>
            {
                var builder = new XamlBuilder(Root, File, Assembly, new NameScope(), this, new List<object>(stack));
                object value = null;
                builder.Guard(content[0], () => value = builder.Build(content[0], null, null));
                if (value is BindableObject bo)
                    NameScope.SetNameScope(bo, builder.Scope);
                builder.Flush();
                return value;
            };
            return Activator.CreateInstance(type, load);
        }

        void RegisterName(XElement e, object obj)
        {
            var name = XAttr(e, "Name");
            if (name == null)
                return;
            var type = obj.GetType();
            if (type.Name == "VisualState" || type.Name == "VisualStateGroup")
            {
                type.GetProperty("Name")?.SetValue(obj, name);
                return;
            }
            Scope.RegisterName(name, obj);
            if (obj is Element element && element.StyleId == null)
                element.StyleId = name;
        }

        internal object FindByName(string name)
        {
            for (var b = this; b != null; b = b.outer)
                if (b.Scope.FindByName(name) is object found)
                    return found;
            throw new ForwardReference(name);
        }

        internal object FindResource(string key, IXmlLineInfo info)
        {
            for (var i = Stack.Count - 1; i >= 0; i--)
                if (Resources(Stack[i]) is ResourceDictionary rd && rd.TryGetValue(key, out var value))
                    return value;
            for (var p = (Root as Element)?.Parent; p != null; p = p.Parent)
                if (Resources(p) is ResourceDictionary rd && rd.TryGetValue(key, out var value))
                    return value;
            if (Application.Current?.Resources is ResourceDictionary app && app.TryGetValue(key, out var found))
                return found;
            throw Error(info, $"StaticResource not found for key {key}");
        }

        static ResourceDictionary Resources(object o) =>
            o as ResourceDictionary ?? (o?.GetType().GetProperty("Resources", BindingFlags.Public | BindingFlags.Instance)?.GetValue(o) as ResourceDictionary);

        void LoadSource(ResourceDictionary rd, string source, IXmlLineInfo info)
        {
            // Anything after the first ';', such as an ';assembly=' part, is dropped, so the
            // dictionary is looked up only in the assembly being loaded, whereas Xamarin.Forms
            // loads the source from the named assembly.
            var path = source.Split(';')[0].Replace('\\', '/');
            if (path.StartsWith("/"))
                path = path.Substring(1);
            else if (File != null && File.Contains('/'))
                path = File.Substring(0, File.LastIndexOf('/') + 1) + path;
            var parts = new List<string>();
            foreach (var part in path.Split('/'))
                if (part == "..") { if (parts.Count > 0) parts.RemoveAt(parts.Count - 1); }
                else if (part != "." && part.Length > 0) parts.Add(part);
            path = string.Join("/", parts);
            var attribute = Assembly.GetCustomAttributes<XamlResourceIdAttribute>().FirstOrDefault(a => a.Path == path || a.ResourceId == path);
            var id = attribute?.ResourceId ?? Assembly.GetManifestResourceNames().FirstOrDefault(n => n == path || n == path.Replace('/', '\\'))
                ?? throw Error(info, $"ResourceDictionary Source {source} not found");
            ResourceDictionary loaded;
            if (attribute?.Type != null && typeof(ResourceDictionary).IsAssignableFrom(attribute.Type) && attribute.Type != typeof(ResourceDictionary))
                loaded = (ResourceDictionary)Activator.CreateInstance(attribute.Type);
            else
                using (var reader = new StreamReader(Assembly.GetManifestResourceStream(id)))
                    Load(loaded = new ResourceDictionary(), reader.ReadToEnd(), path, Assembly);
            // The loaded dictionary is added to MergedDictionaries, and the Source property of rd
            // is never set here, whereas Xamarin.Forms records the Source on the dictionary when
            // it loads it.
            rd.MergedDictionaries.Add(loaded);
        }
    }

    sealed class LineInfo : IXmlLineInfo
    {
        public LineInfo(int line, int position)
        {
            LineNumber = line;
            LinePosition = position;
        }

        public int LineNumber { get; }
        public int LinePosition { get; }
        public bool HasLineInfo() => true;
    }
}

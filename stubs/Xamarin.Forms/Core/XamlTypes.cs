// Stand-in for Xamarin.Forms: the XAML-facing types that live in the Core assembly (markup extension interfaces, services,
// compilation and resource attributes, XamlParseException).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Xml;

namespace Xamarin.Forms.Xaml
{
    public interface IMarkupExtension
    {
        object ProvideValue(IServiceProvider serviceProvider);
    }

    public interface IMarkupExtension<out T> : IMarkupExtension
    {
        new T ProvideValue(IServiceProvider serviceProvider);
    }

    public interface IValueProvider
    {
        object ProvideValue(IServiceProvider serviceProvider);
    }

    public interface IProvideValueTarget
    {
        object TargetObject { get; }
        object TargetProperty { get; }
    }

    // Also offered by the loader's IProvideValueTarget: the objects above the target, innermost first (StaticResource walks them).
    public interface IProvideParentValues : IProvideValueTarget
    {
        IEnumerable<object> ParentObjects { get; }
    }

    public interface IXamlTypeResolver
    {
        Type Resolve(string qualifiedTypeName, IServiceProvider serviceProvider = null);
        bool TryResolve(string qualifiedTypeName, out Type type);
    }

    public interface IRootObjectProvider
    {
        object RootObject { get; }
    }

    public interface IReferenceProvider
    {
        object FindByName(string name);
    }

    public interface IXmlLineInfoProvider
    {
        IXmlLineInfo XmlLineInfo { get; }
    }

    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed class AcceptEmptyServiceProviderAttribute : Attribute { }

    [Flags]
    public enum XamlCompilationOptions { Skip = 1 << 0, Compile = 1 << 1 }

    [AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Module | AttributeTargets.Class, Inherited = false)]
    public sealed class XamlCompilationAttribute : Attribute
    {
        public XamlCompilationAttribute(XamlCompilationOptions xamlCompilationOptions) => XamlCompilationOptions = xamlCompilationOptions;

        public XamlCompilationOptions XamlCompilationOptions { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed class XamlFilePathAttribute : Attribute
    {
        public XamlFilePathAttribute([CallerFilePath] string filePath = "") => FilePath = filePath;

        public string FilePath { get; }
    }

    // [assembly: XamlResourceId(resource id, path, type)]: where the loader finds the XAML text of a type.
    [AttributeUsage(AttributeTargets.Assembly, Inherited = false, AllowMultiple = true)]
    public sealed class XamlResourceIdAttribute : Attribute
    {
        public XamlResourceIdAttribute(string resourceId, string path, Type type)
        {
            ResourceId = resourceId;
            Path = path;
            Type = type;
        }

        public string ResourceId { get; set; }
        public string Path { get; set; }
        public Type Type { get; set; }

        static IEnumerable<XamlResourceIdAttribute> All(Assembly assembly) => assembly.GetCustomAttributes<XamlResourceIdAttribute>();

        public static string GetResourceIdForType(Type type) => All(type.Assembly).FirstOrDefault(a => a.Type == type)?.ResourceId;

        public static string GetPathForType(Type type) => All(type.Assembly).FirstOrDefault(a => a.Type == type)?.Path;

        public static string GetResourceIdForPath(Assembly assembly, string path) => All(assembly).FirstOrDefault(a => a.Path == path)?.ResourceId;

        public static Type GetTypeForPath(Assembly assembly, string path) => All(assembly).FirstOrDefault(a => a.Path == path)?.Type;

        public static Type GetTypeForResourceId(Assembly assembly, string resourceId) => All(assembly).FirstOrDefault(a => a.ResourceId == resourceId)?.Type;
    }

    public class XamlParseException : Exception
    {
        public XamlParseException(string message, IXmlLineInfo xmlInfo, Exception innerException = null)
            : base(xmlInfo != null && xmlInfo.HasLineInfo() ? $"Position {xmlInfo.LineNumber}:{xmlInfo.LinePosition}. {message}" : message, innerException)
        {
            UnformattedMessage = message;
            XmlInfo = xmlInfo;
        }

        public XamlParseException(string message) : this(message, null) { }

        public IXmlLineInfo XmlInfo { get; }
        public string UnformattedMessage { get; }
    }
}

namespace Xamarin.Forms.Xaml.Diagnostics
{
    public class VisualDiagnosticsEventArgs : EventArgs { }

    public static class VisualDiagnostics
    {
        public static event EventHandler<VisualDiagnosticsEventArgs> VisualTreeChanged;
    }
}

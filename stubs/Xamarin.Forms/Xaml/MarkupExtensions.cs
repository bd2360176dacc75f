// Stand-in for Xamarin.Forms.Xaml: the standard markup extensions ({Binding}, {StaticResource}, {x:Static}, {x:Reference}, ...).
using System;
using System.Collections;
using System.Globalization;
using System.Reflection;
using System.Xml;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Xaml
{
    static class Services
    {
        internal static IXmlLineInfo Info(IServiceProvider sp) => (sp as XamlServiceProvider)?.Info;

        internal static Type TargetType(IServiceProvider sp)
        {
            var target = (sp?.GetService(typeof(IProvideValueTarget)) as IProvideValueTarget)?.TargetProperty;
            return (target as BindableProperty)?.ReturnType ?? (target as PropertyInfo)?.PropertyType ?? typeof(object);
        }

        internal static object Select(IServiceProvider sp, object value, IValueConverter converter, object parameter, bool found)
        {
            if (!found)
                return ((sp?.GetService(typeof(IProvideValueTarget)) as IProvideValueTarget)?.TargetProperty as BindableProperty)?.DefaultValue;
            return converter == null ? value : converter.Convert(value, TargetType(sp), parameter, CultureInfo.CurrentUICulture);
        }
    }

    [ContentProperty(nameof(Path))]
    public sealed class BindingExtension : IMarkupExtension<BindingBase>
    {
        public string Path { get; set; } = ".";
        public BindingMode Mode { get; set; } = BindingMode.Default;
        public IValueConverter Converter { get; set; }
        public object ConverterParameter { get; set; }
        public string StringFormat { get; set; }
        public object Source { get; set; }
        public string UpdateSourceEventName { get; set; }
        public object TargetNullValue { get; set; }
        public object FallbackValue { get; set; }

        public BindingBase ProvideValue(IServiceProvider serviceProvider)
        {
            var binding = new Binding { Path = Path, Mode = Mode, Converter = Converter, ConverterParameter = ConverterParameter, StringFormat = StringFormat, Source = Source };
            if (UpdateSourceEventName != null) binding.UpdateSourceEventName = UpdateSourceEventName;
            if (TargetNullValue != null) binding.TargetNullValue = TargetNullValue;
            if (FallbackValue != null) binding.FallbackValue = FallbackValue;
            return binding;
        }

        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider) => ProvideValue(serviceProvider);
    }

    [ContentProperty(nameof(Path))]
    public sealed class TemplateBindingExtension : IMarkupExtension<BindingBase>
    {
        public string Path { get; set; } = ".";
        public BindingMode Mode { get; set; } = BindingMode.Default;
        public IValueConverter Converter { get; set; }
        public object ConverterParameter { get; set; }
        public string StringFormat { get; set; }

        public BindingBase ProvideValue(IServiceProvider serviceProvider) =>
            new TemplateBinding { Path = Path, Mode = Mode, Converter = Converter, ConverterParameter = ConverterParameter, StringFormat = StringFormat };

        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider) => ProvideValue(serviceProvider);
    }

    [ContentProperty(nameof(Mode))]
    public sealed class RelativeSourceExtension : IMarkupExtension<RelativeBindingSource>
    {
        RelativeBindingSourceMode? mode;

        public RelativeBindingSourceMode Mode { get => mode ?? RelativeBindingSourceMode.FindAncestor; set => mode = value; }
        public int AncestorLevel { get; set; } = 1;
        public Type AncestorType { get; set; }

        public RelativeBindingSource ProvideValue(IServiceProvider serviceProvider)
        {
            var actual = mode ?? RelativeBindingSourceMode.FindAncestor;
            if (AncestorType != null && actual != RelativeBindingSourceMode.Self && actual != RelativeBindingSourceMode.TemplatedParent)
                actual = typeof(Element).IsAssignableFrom(AncestorType) ? RelativeBindingSourceMode.FindAncestor : RelativeBindingSourceMode.FindAncestorBindingContext;
            else if (AncestorType == null && (actual == RelativeBindingSourceMode.FindAncestor || actual == RelativeBindingSourceMode.FindAncestorBindingContext))
                throw new XamlParseException($"{actual} requires an AncestorType", Services.Info(serviceProvider));
            return new RelativeBindingSource(actual, AncestorType, AncestorLevel);
        }

        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider) => ProvideValue(serviceProvider);
    }

    [ContentProperty(nameof(Key))]
    public sealed class StaticResourceExtension : IMarkupExtension
    {
        public string Key { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            if (Key == null)
                throw new XamlParseException("You must specify a key in {StaticResource}", Services.Info(serviceProvider));
            if (serviceProvider is XamlServiceProvider xaml)
                return xaml.Builder.FindResource(Key, xaml.Info);
            if (Application.Current?.Resources is ResourceDictionary app && app.TryGetValue(Key, out var value))
                return value;
            throw new XamlParseException($"StaticResource not found for key {Key}", null);
        }
    }

    [ContentProperty(nameof(Key))]
    public sealed class DynamicResourceExtension : IMarkupExtension<DynamicResource>
    {
        public string Key { get; set; }

        public DynamicResource ProvideValue(IServiceProvider serviceProvider) =>
            new DynamicResource(Key ?? throw new XamlParseException("DynamicResource markup require a key", Services.Info(serviceProvider)));

        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider) => ProvideValue(serviceProvider);
    }

    [ContentProperty(nameof(Member))]
    public sealed class StaticExtension : IMarkupExtension
    {
        public string Member { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            var dot = Member?.LastIndexOf('.') ?? -1;
            if (dot <= 0 || !(serviceProvider?.GetService(typeof(IXamlTypeResolver)) is IXamlTypeResolver resolver))
                throw new XamlParseException($"Syntax for x:Static is [Member=][prefix:]typeName.staticMemberName, not {Member}", Services.Info(serviceProvider));
            var type = resolver.Resolve(Member.Substring(0, dot), serviceProvider);
            var name = Member.Substring(dot + 1);
            const BindingFlags flags = BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy;
            var field = type.GetField(name, flags);
            if (field != null)
                return field.GetValue(null);
            var property = type.GetProperty(name, flags);
            if (property != null)
                return property.GetValue(null);
            throw new XamlParseException($"No static member found for {Member}", Services.Info(serviceProvider));
        }
    }

    [ContentProperty(nameof(TypeName))]
    public sealed class TypeExtension : IMarkupExtension<Type>
    {
        public string TypeName { get; set; }

        public Type ProvideValue(IServiceProvider serviceProvider) =>
            (serviceProvider?.GetService(typeof(IXamlTypeResolver)) as IXamlTypeResolver)?.Resolve(TypeName, serviceProvider)
            ?? throw new XamlParseException($"Cannot resolve type {TypeName}", Services.Info(serviceProvider));

        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider) => ProvideValue(serviceProvider);
    }

    public sealed class NullExtension : IMarkupExtension
    {
        public object ProvideValue(IServiceProvider serviceProvider) => null;
    }

    [ContentProperty(nameof(Name))]
    public sealed class ReferenceExtension : IMarkupExtension
    {
        public string Name { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider) =>
            (serviceProvider?.GetService(typeof(IReferenceProvider)) as IReferenceProvider)?.FindByName(Name)
            ?? throw new XamlParseException($"Can not find the object referenced by `{Name}`", Services.Info(serviceProvider));
    }

    [ContentProperty(nameof(Items))]
    public sealed class ArrayExtension : IMarkupExtension<Array>
    {
        public Type Type { get; set; }
        public IList Items { get; } = new ArrayList();

        /// <summary>
        /// A null Type gives an object array in this stub, whereas Xamarin.Forms throws an
        /// InvalidOperationException because x:Array requires a Type.
        /// </summary>
        public Array ProvideValue(IServiceProvider serviceProvider)
        {
            var array = Array.CreateInstance(Type ?? typeof(object), Items.Count);
            Items.CopyTo(array, 0);
            return array;
        }

        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider) => ProvideValue(serviceProvider);
    }

    public sealed class OnPlatformExtension : IMarkupExtension
    {
        public object Default { get; set; }
        public object Android { get; set; }
        public object iOS { get; set; }
        public object GTK { get; set; }
        public object macOS { get; set; }
        public object Tizen { get; set; }
        public object UWP { get; set; }
        public object WPF { get; set; }
        public IValueConverter Converter { get; set; }
        public object ConverterParameter { get; set; }

        /// <summary>
        /// If every platform property and Default are all null, this stub returns the target
        /// bindable property's default value, or null, whereas Xamarin.Forms throws a
        /// XamlParseException asking for at least one platform value or Default.
        /// </summary>
        public object ProvideValue(IServiceProvider serviceProvider)
        {
            var value = GetType().GetProperty(Device.RuntimePlatform ?? "")?.GetValue(this) ?? Default;
            return Services.Select(serviceProvider, value, Converter, ConverterParameter, value != null);
        }
    }

    public sealed class OnIdiomExtension : IMarkupExtension
    {
        public object Default { get; set; }
        public object Phone { get; set; }
        public object Tablet { get; set; }
        public object Desktop { get; set; }
        public object TV { get; set; }
        public object Watch { get; set; }
        public IValueConverter Converter { get; set; }
        public object ConverterParameter { get; set; }

        /// <summary>
        /// If every idiom property and Default are all null, this stub returns the target bindable
        /// property's default value, or null, whereas Xamarin.Forms throws a XamlParseException
        /// asking for at least one idiom value or Default.
        /// </summary>
        public object ProvideValue(IServiceProvider serviceProvider)
        {
            var value = GetType().GetProperty(Device.Idiom.ToString())?.GetValue(this) ?? Default;
            return Services.Select(serviceProvider, value, Converter, ConverterParameter, value != null);
        }
    }
}

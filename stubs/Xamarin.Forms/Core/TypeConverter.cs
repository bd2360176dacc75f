// Stand-in for Xamarin.Forms: type conversion from the strings written in XAML.
using System;

namespace Xamarin.Forms
{
    public abstract class TypeConverter
    {
        public virtual object ConvertFromInvariantString(string value) => throw new NotSupportedException();
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Property | AttributeTargets.Enum | AttributeTargets.Interface)]
    public sealed class TypeConverterAttribute : Attribute
    {
        public TypeConverterAttribute(Type type) => ConverterTypeName = type.AssemblyQualifiedName;

        public TypeConverterAttribute(string typeName) => ConverterTypeName = typeName;

        public string ConverterTypeName { get; }
    }
}

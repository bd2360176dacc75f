/*
 * Type reflection queries behind an interface: properties, constructors, generic arguments,
 * assignability and subclass checks, and custom attribute lookup.
 */
using System;
using System.Reflection;

namespace TelnoZa.Contracts
{
    public interface INativeReflection
    {
        /// <summary>
        /// All four bool? filters are optional and default to null.
        /// </summary>
        PropertyInfo[] GetProperties(Type type, bool? isStatic = null, bool? isPublic = null, bool? setProperty = null, bool? getProperty = null);
        bool IsAssignableFrom(Type type, Type fromType);
        bool IsSubclassOf(Type subType, Type baseType);
        Type[] GetGenericArguments(Type type);
        bool IsGenericType(Type type);
        ConstructorInfo[] GetConstructors(Type type);
        T GetCustomAttribute<T>(Type type, bool inherit = true) where T : class;
    }
}

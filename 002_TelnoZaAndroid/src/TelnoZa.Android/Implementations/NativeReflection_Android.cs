/*
 * Implements INativeReflection as thin wrappers over System.Reflection and registers it with the
 * Xamarin.Forms dependency service. GetProperties turns nullable filters into BindingFlags. The
 * type checks return false or null for a null type instead of throwing.
 */
using System;
using System.Linq;
using System.Reflection;
using TelnoZa.Contracts;

[assembly: Xamarin.Forms.Dependency(typeof(TelnoZa.Droid.Implementations.NativeReflection_Android))]
namespace TelnoZa.Droid.Implementations
{
    public class NativeReflection_Android : INativeReflection
    {

       

        /// <summary>
        /// Each nullable filter works the same way: null asks for both sides, true for one side and
        /// false for the other. For example, isStatic null and isPublic true give Static | Instance
        /// | Public, which selects every public property, static or not. SetProperty and
        /// GetProperty are added only when their argument is true.
        /// </summary>
        public PropertyInfo[] GetProperties(Type type, bool? isStatic = null, bool? isPublic = null, bool? setProperty = null, bool? getProperty = null)
        {
            // Starts from no flags; with all arguments null it ends as Static | Instance | Public
            // | NonPublic.
            BindingFlags bindingFlags = new BindingFlags();
            if (isStatic != false)
                bindingFlags = bindingFlags | BindingFlags.Static;
            if (isStatic != true)
                bindingFlags = bindingFlags | BindingFlags.Instance;
            if (isPublic != false)
                bindingFlags = bindingFlags | BindingFlags.Public;
            if (isPublic != true)
                bindingFlags = bindingFlags | BindingFlags.NonPublic;
            if (setProperty == true)
                bindingFlags = bindingFlags | BindingFlags.SetProperty;
            if (getProperty == true)
                bindingFlags = bindingFlags | BindingFlags.GetProperty;

            return type.GetProperties(bindingFlags);
        }

        public bool IsAssignableFrom(Type type, Type fromType)
        {
            if (type == null)
                return false;
            return type.IsAssignableFrom(fromType);
        }

        public bool IsSubclassOf(Type subType, Type baseType)
        {
            if (subType == null)
                return false;
            return subType.IsSubclassOf(baseType);
        }

        public Type[] GetGenericArguments(Type type)
        {
            if (type == null)
                return null;
            return type.GetGenericArguments();
        }

        public bool IsGenericType(Type type)
        {
            if (type == null)
                return false;
            return type.IsGenericType;
        }

        public ConstructorInfo[] GetConstructors(Type type)
            =>       type.GetConstructors();

        /// <summary>
        /// Returns the first attribute of type T on the type, counting inherited ones by default,
        /// or null when there is none.
        /// </summary>
        public T GetCustomAttribute<T>(Type type, bool inherit = true) where T : class
        => type.GetCustomAttributes(typeof(T), inherit)?.FirstOrDefault() as T;
    }
}

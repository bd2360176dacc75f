// Stand-in for Xamarin.Forms: DependencyService, the platform implementations named by [assembly: Dependency] or registered.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Xamarin.Forms
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public class DependencyAttribute : Attribute
    {
        public DependencyAttribute(Type implementorType) => Implementor = implementorType;

        public Type Implementor { get; }
    }

    public static class DependencyService
    {
        static readonly object Lock = new object();
        static readonly List<Type> Types = new List<Type>();
        static readonly Dictionary<Type, object> Instances = new Dictionary<Type, object>();
        static bool _scanned;

        public static void Register<T>() where T : class => Register(typeof(T));

        /// <summary>
        /// T is dropped here, so Get&lt;T&gt; returns the first listed type that is assignable to
        /// T. Xamarin.Forms instead records T against TImpl.
        /// </summary>
        public static void Register<T, TImpl>() where T : class where TImpl : class, T => Register(typeof(TImpl));

        static void Register(Type type)
        {
            lock (Lock)
            {
                if (!Types.Contains(type)) Types.Add(type);
            }
        }

        /// <summary>
        /// There is no fetch-target argument, so every later call for the same T gets the one
        /// cached instance.
        /// </summary>
        public static T Get<T>() where T : class
        {
            lock (Lock)
            {
                if (!_scanned)
                {
                    _scanned = true;
                    foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
                    {
                        foreach (DependencyAttribute attribute in assembly.GetCustomAttributes(typeof(DependencyAttribute), false))
                        {
                            if (!Types.Contains(attribute.Implementor)) Types.Add(attribute.Implementor);
                        }
                    }
                }
                if (Instances.TryGetValue(typeof(T), out var instance)) return (T)instance;
                var type = Types.FirstOrDefault(t => typeof(T).IsAssignableFrom(t));
                if (type is null) return null;
                instance = Activator.CreateInstance(type);
                Instances[typeof(T)] = instance;
                return (T)instance;
            }
        }
    }
}

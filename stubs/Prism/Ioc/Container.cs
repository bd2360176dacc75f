// Stand-in for Prism.Core (Prism.Ioc) and Prism.DryIoc's container: registrations, singletons and constructor injection.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Prism.Ioc;

namespace Prism.Ioc
{
    public interface IContainerProvider
    {
        object Resolve(Type type);

        object Resolve(Type type, string name);

        object Resolve(Type type, params (Type Type, object Instance)[] parameters);
    }

    public interface IContainerRegistry
    {
        IContainerRegistry RegisterInstance(Type type, object instance);

        IContainerRegistry RegisterSingleton(Type from, Type to);

        IContainerRegistry Register(Type from, Type to);

        IContainerRegistry Register(Type from, Type to, string name);

        bool IsRegistered(Type type);
    }

    public interface IContainerExtension : IContainerProvider, IContainerRegistry
    {
        void FinalizeExtension();
    }

    public static class IoCExtensions
    {
        public static T Resolve<T>(this IContainerProvider provider) => (T)provider.Resolve(typeof(T));

        public static T Resolve<T>(this IContainerProvider provider, string name) => (T)provider.Resolve(typeof(T), name);

        public static T Resolve<T>(this IContainerProvider provider, params (Type Type, object Instance)[] parameters) =>
            (T)provider.Resolve(typeof(T), parameters);

        public static IContainerRegistry Register<TFrom, TTo>(this IContainerRegistry registry) where TTo : TFrom =>
            registry.Register(typeof(TFrom), typeof(TTo));

        public static IContainerRegistry Register<T>(this IContainerRegistry registry) => registry.Register(typeof(T), typeof(T));

        public static IContainerRegistry RegisterSingleton<TFrom, TTo>(this IContainerRegistry registry) where TTo : TFrom =>
            registry.RegisterSingleton(typeof(TFrom), typeof(TTo));

        public static IContainerRegistry RegisterSingleton<T>(this IContainerRegistry registry) => registry.RegisterSingleton(typeof(T), typeof(T));

        public static IContainerRegistry RegisterInstance<T>(this IContainerRegistry registry, T instance) =>
            registry.RegisterInstance(typeof(T), instance);

        public static bool IsRegistered<T>(this IContainerRegistry registry) => registry.IsRegistered(typeof(T));
    }
}

namespace Prism.DryIoc
{
    // The container Prism.DryIoc.PrismApplication creates. Unregistered concrete classes are built too (as DryIoc does
    // under Prism); the constructor with the most parameters that can all be satisfied is used.
    public class DryIocContainerExtension : IContainerExtension
    {
        private sealed class Registration
        {
            public Type To;
            public bool Singleton;
            public object Instance;
            public bool HasInstance;
        }

        private readonly Dictionary<(Type, string), Registration> _registrations = new Dictionary<(Type, string), Registration>();
        private readonly object _lock = new object();

        public DryIocContainerExtension()
        {
            RegisterInstance(typeof(IContainerProvider), this);
            RegisterInstance(typeof(IContainerRegistry), this);
            RegisterInstance(typeof(IContainerExtension), this);
        }

        public void FinalizeExtension()
        {
        }

        public IContainerRegistry RegisterInstance(Type type, object instance) =>
            Add(type, null, new Registration { Instance = instance, HasInstance = true, Singleton = true });

        public IContainerRegistry RegisterSingleton(Type from, Type to) => Add(from, null, new Registration { To = to, Singleton = true });

        public IContainerRegistry Register(Type from, Type to) => Add(from, null, new Registration { To = to });

        public IContainerRegistry Register(Type from, Type to, string name) => Add(from, name, new Registration { To = to });

        public bool IsRegistered(Type type)
        {
            lock (_lock) return _registrations.ContainsKey((type, null));
        }

        private IContainerRegistry Add(Type type, string name, Registration registration)
        {
            lock (_lock) _registrations[(type, name)] = registration;
            return this;
        }

        public object Resolve(Type type) => Resolve(type, (string)null);

        public object Resolve(Type type, string name) => Resolve(type, name, Array.Empty<(Type, object)>(), 0);

        public object Resolve(Type type, params (Type Type, object Instance)[] parameters) => Resolve(type, null, parameters, 0);

        private object Resolve(Type type, string name, (Type Type, object Instance)[] overrides, int depth)
        {
            if (TryResolve(type, name, overrides, depth, out var value, out var error)) return value;
            // Failures surface here as InvalidOperationException; DryIoc reports them with its own
            // ContainerException.
            throw new InvalidOperationException($"Unable to resolve {type.FullName}{(name == null ? "" : $" named '{name}'")}: {error}");
        }

        private bool TryResolve(Type type, string name, (Type Type, object Instance)[] overrides, int depth, out object value, out string error)
        {
            // A dependency cycle is caught only once nesting passes 64 levels, as an
            // InvalidOperationException that TryResolve's callers do not catch; DryIoc finds the
            // repeat in the resolution chain itself.
            if (depth > 64) throw new InvalidOperationException($"Recursive dependency while resolving {type.FullName}.");
            error = null;
            foreach (var (overrideType, instance) in overrides)
            {
                if (overrideType == type)
                {
                    value = instance;
                    return true;
                }
            }
            Registration registration;
            lock (_lock) _registrations.TryGetValue((type, name), out registration);
            if (registration != null)
            {
                if (registration.HasInstance)
                {
                    value = registration.Instance;
                    return true;
                }
                if (!registration.Singleton)
                {
                    return Construct(registration.To, overrides, depth, out value, out error);
                }
                lock (registration)
                {
                    if (!registration.HasInstance)
                    {
                        if (!Construct(registration.To, overrides, depth, out value, out error)) return false;
                        registration.Instance = value;
                        registration.HasInstance = true;
                    }
                    value = registration.Instance;
                    return true;
                }
            }
            // Unregistered classes are built, except Forms elements wanted as parameters (NavigationPage(Page root) gets new()).
            if (name == null && type.IsClass && !type.IsAbstract && !type.ContainsGenericParameters && type != typeof(string)
                && !(depth > 0 && typeof(Xamarin.Forms.BindableObject).IsAssignableFrom(type)))
            {
                return Construct(type, overrides, depth, out value, out error);
            }
            value = null;
            error = "it is not registered";
            return false;
        }

        private bool Construct(Type type, (Type Type, object Instance)[] overrides, int depth, out object value, out string error)
        {
            error = $"{type.FullName} has no public constructor";
            foreach (var ctor in type.GetConstructors().OrderByDescending(c => c.GetParameters().Length))
            {
                var parameters = ctor.GetParameters();
                var args = new object[parameters.Length];
                var ok = true;
                for (var i = 0; i < parameters.Length && ok; i++)
                {
                    var p = parameters[i];
                    if (TryResolve(p.ParameterType, null, overrides, depth + 1, out var arg, out var argError))
                    {
                        args[i] = arg;
                    }
                    else if (p.HasDefaultValue)
                    {
                        args[i] = p.DefaultValue;
                    }
                    else
                    {
                        ok = false;
                        error = $"parameter '{p.Name}' of {type.Name}({string.Join(", ", parameters.Select(x => x.ParameterType.Name))}): {argError}";
                    }
                }
                if (!ok) continue;
                try
                {
                    value = ctor.Invoke(args);
                    return true;
                }
                catch (TargetInvocationException e) when (e.InnerException != null)
                {
                    System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                }
            }
            value = null;
            return false;
        }
    }
}

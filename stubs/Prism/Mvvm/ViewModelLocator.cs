// Stand-in for Prism.Core / Prism.Forms (Prism.Mvvm): view-model autowiring (attached property and the view→view-model map).
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace Prism.Mvvm
{
    public static class ViewModelLocator
    {
        /// <summary>
        /// This property is a plain bool with a default of false, so a view that never sets it
        /// reads false. In Prism.Forms it is a bool? with a default of null, which lets an unset
        /// view be told apart from one set to false.
        /// </summary>
        public static readonly BindableProperty AutowireViewModelProperty =
            BindableProperty.CreateAttached("AutowireViewModel", typeof(bool), typeof(ViewModelLocator), false,
                propertyChanged: OnAutowireViewModelChanged);

        public static bool GetAutowireViewModel(BindableObject bindable) => (bool)bindable.GetValue(AutowireViewModelProperty);

        public static void SetAutowireViewModel(BindableObject bindable, bool value) => bindable.SetValue(AutowireViewModelProperty, value);

        private static void OnAutowireViewModelChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (newValue is bool autowire && autowire)
            {
                ViewModelLocationProvider.AutoWireViewModelChanged(bindable, (view, viewModel) => ((BindableObject)view).BindingContext = viewModel);
            }
        }
    }

    public static class ViewModelLocationProvider
    {
        private static readonly Dictionary<string, Func<object, object>> _factories = new Dictionary<string, Func<object, object>>();
        private static readonly Dictionary<string, Type> _typeMap = new Dictionary<string, Type>();
        private static Func<object, Type, object> _defaultFactory = (view, type) => Activator.CreateInstance(type);
        private static Func<Type, Type> _defaultResolver = DefaultViewTypeToViewModelType;

        public static void SetDefaultViewModelFactory(Func<Type, object> factory) => _defaultFactory = (view, type) => factory(type);

        public static void SetDefaultViewModelFactory(Func<object, Type, object> factory) => _defaultFactory = factory;

        public static void SetDefaultViewTypeToViewModelTypeResolver(Func<Type, Type> resolver) => _defaultResolver = resolver;

        public static void Register(string viewTypeName, Func<object> factory) => _factories[viewTypeName] = view => factory();

        public static void Register(string viewTypeName, Func<object, object> factory) => _factories[viewTypeName] = factory;

        public static void Register<T>(Func<object> factory) => Register(typeof(T).ToString(), factory);

        public static void Register(string viewTypeName, Type viewModelType) => _typeMap[viewTypeName] = viewModelType;

        public static void Register<TView, TViewModel>() => Register(typeof(TView).ToString(), typeof(TViewModel));

        public static Type GetViewModelType(Type viewType) =>
            _typeMap.TryGetValue(viewType.ToString(), out var mapped) ? mapped : _defaultResolver(viewType);

        public static void AutoWireViewModelChanged(object view, Action<object, object> setDataContextCallback)
        {
            object viewModel;
            if (_factories.TryGetValue(view.GetType().ToString(), out var factory))
            {
                viewModel = factory(view);
            }
            else
            {
                var viewModelType = GetViewModelType(view.GetType());
                if (viewModelType == null) return;
                viewModel = _defaultFactory(view, viewModelType);
            }
            setDataContextCallback(view, viewModel);
        }

        // Prism's convention (Xx.Views.A → Xx.ViewModels.AViewModel, "…View" → "…ViewModel"), then the same name
        // directly under the first ".ViewModels" (TelnoZa.Views.Pages.A → TelnoZa.ViewModels.AViewModel).
        private static Type DefaultViewTypeToViewModelType(Type viewType)
        {
            var fullName = viewType.FullName ?? viewType.Name;
            var suffix = viewType.Name.EndsWith("View", StringComparison.Ordinal) ? "Model" : "ViewModel";
            var candidates = new List<string> { fullName.Replace(".Views.", ".ViewModels.") + suffix };
            var index = fullName.IndexOf(".Views.", StringComparison.Ordinal);
            if (index >= 0) candidates.Add(fullName.Substring(0, index) + ".ViewModels." + viewType.Name + suffix);
            foreach (var candidate in candidates)
            {
                var type = viewType.Assembly.GetType(candidate);
                if (type != null && type != viewType) return type;
            }
            return null;
        }
    }
}

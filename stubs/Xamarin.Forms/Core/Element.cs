// Stand-in for Xamarin.Forms: Element (parent, logical children, resources lookup, name scopes, effects) and NavigableElement (styles).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    public interface IElementController
    {
        ReadOnlyCollection<Element> LogicalChildren { get; }
        bool EffectIsAttached(string name);
    }

    public interface IElement
    {
        Element Parent { get; set; }
    }

    // The platform's renderer of an element: it hands its native views to the element's platform effects.
    public interface IEffectControlProvider
    {
        void RegisterEffect(Effect effect);
    }

    public interface IResourcesProvider
    {
        bool IsResourcesCreated { get; }
        ResourceDictionary Resources { get; set; }
    }

    public class ElementEventArgs : EventArgs
    {
        public ElementEventArgs(Element element) => Element = element;

        public Element Element { get; }
    }

    public class Element : BindableObject, IElement, IElementController
    {
        public static readonly BindableProperty AutomationIdProperty = BindableProperty.Create(nameof(AutomationId), typeof(string), typeof(Element), null);
        public static readonly BindableProperty ClassIdProperty = BindableProperty.Create(nameof(ClassId), typeof(string), typeof(Element), null);

        readonly List<Element> _logical = new List<Element>();
        readonly List<Element> _owned = new List<Element>();
        Element _parent;
        ObservableCollection<Effect> _effects;
        internal BindableObject TemplatedParent;

        public event EventHandler<ElementEventArgs> ChildAdded;
        public event EventHandler<ElementEventArgs> ChildRemoved;
        public event EventHandler<ElementEventArgs> DescendantAdded;
        public event EventHandler<ElementEventArgs> DescendantRemoved;

        public Guid Id { get; } = Guid.NewGuid();
        /// <summary>
        /// The stub lets AutomationId be set any number of times; Xamarin.Forms throws
        /// InvalidOperationException when it is set while it already has a value.
        /// </summary>
        public string AutomationId { get => (string)GetValue(AutomationIdProperty); set => SetValue(AutomationIdProperty, value); }
        public string ClassId { get => (string)GetValue(ClassIdProperty); set => SetValue(ClassIdProperty, value); }
        public string StyleId { get; set; }

        public Element Parent
        {
            get => _parent;
            set
            {
                if (_parent == value) return;
                OnPropertyChanging();
                _parent = value;
                if (value != null) SetInheritedBindingContext(this, value.BindingContext);
                OnParentSet();
                OnPropertyChanged();
                Walk(this, e => e.OnAncestryChanged());
            }
        }

        public Element RealParent => _parent;

        public ReadOnlyCollection<Element> LogicalChildren => new ReadOnlyCollection<Element>(_logical.ToList());
        ReadOnlyCollection<Element> IElementController.LogicalChildren => LogicalChildren;
        bool IElementController.EffectIsAttached(string name) => Effects.Any(e => e.ResolveId == name);

        public IList<Effect> Effects
        {
            get
            {
                if (_effects != null) return _effects;
                _effects = new ObservableCollection<Effect>();
                _effects.CollectionChanged += (s, e) =>
                {
                    foreach (Effect x in e.OldItems ?? new Effect[0]) x.Detach();
                    foreach (Effect x in e.NewItems ?? new Effect[0]) x.Attach(this);
                };
                return _effects;
            }
        }

        IEffectControlProvider _effectControlProvider;

        // Set by the renderer the platform makes for the element: each routing effect's platform effect (exported by the
        // platform's assembly under its resolve id) gets the renderer's native views, then is attached.
        public IEffectControlProvider EffectControlProvider
        {
            get => _effectControlProvider;
            // Unlike Xamarin.Forms, setting a new provider does not first detach the effects
            // attached for the old one, and only RoutingEffects are resolved and attached: each
            // set resolves and attaches a fresh platform effect for every one of them, even when
            // the value is null.
            set
            {
                _effectControlProvider = value;
                foreach (var effect in Effects.OfType<RoutingEffect>().ToList())
                {
                    var platformEffect = Effect.Resolve(effect.ResolveId);
                    value?.RegisterEffect(platformEffect);
                    platformEffect.Attach(this);
                }
            }
        }

        internal override BindableObject ParentObject => _parent;
        internal override BindableObject TemplatedParentObject => TemplatedParent;

        public object FindByName(string name)
        {
            for (Element e = this; e != null; e = e._parent)
                if (NameScope.GetNameScope(e) is INameScope scope) return scope.FindByName(name);
            return null;
        }

        protected virtual void OnParentSet() { }

        protected virtual void OnChildAdded(Element child)
        {
            child.Parent = this;
            ChildAdded?.Invoke(this, new ElementEventArgs(child));
            for (var e = this; e != null; e = e._parent) e.DescendantAdded?.Invoke(this, new ElementEventArgs(child));
        }

        protected virtual void OnChildRemoved(Element child, int oldLogicalIndex)
        {
            if (child._parent == this) child.Parent = null;
            ChildRemoved?.Invoke(this, new ElementEventArgs(child));
            for (var e = this; e != null; e = e._parent) e.DescendantRemoved?.Invoke(this, new ElementEventArgs(child));
        }

        protected override void OnBindingContextChanged()
        {
            var ctx = BindingContext;
            foreach (var c in _logical.Concat(_owned).ToList()) SetInheritedBindingContext(c, ctx);
            base.OnBindingContextChanged();
        }

        // Logical children: what a renderer (here: the device) walks.
        internal void AddLogicalChild(Element child, int index = -1)
        {
            if (child == null) return;
            if (index < 0 || index > _logical.Count) _logical.Add(child);
            else _logical.Insert(index, child);
            OnChildAdded(child);
        }

        internal void RemoveLogicalChild(Element child)
        {
            var i = _logical.IndexOf(child);
            if (i < 0) return;
            _logical.RemoveAt(i);
            OnChildRemoved(child, i);
        }

        internal void ClearLogicalChildren()
        {
            foreach (var c in _logical.ToList()) RemoveLogicalChild(c);
        }

        internal IReadOnlyList<Element> InternalLogical => _logical;

        // Detaches every binding of this subtree from its sources (views thrown away by an items view).
        internal void UnapplyBindingsDeep() => Walk(this, e => e.UnapplyBindings());

        // Owned, not logical: gesture recognizers, spans, cells' helpers; they follow the BindingContext and the ancestry.
        internal void Own(Element child)
        {
            if (child == null || _owned.Contains(child)) return;
            _owned.Add(child);
            child.Parent = this;
        }

        internal void Disown(Element child)
        {
            if (child != null && _owned.Remove(child) && child._parent == this) child.Parent = null;
        }

        internal static void Walk(Element root, Action<Element> action)
        {
            action(root);
            foreach (var c in root._logical.Concat(root._owned).ToList()) Walk(c, action);
        }

        internal virtual void OnAncestryChanged()
        {
            RefreshRelativeBindings();
            RefreshDynamicResources();
        }

        internal virtual void OnResourcesChanged() => RefreshDynamicResources();

        // A resource by key: this element and its ancestors (IResourcesProvider), then Application.Current.
        public bool TryGetResource(string key, out object value)
        {
            for (var e = this; e != null; e = e._parent)
                if (e is IResourcesProvider rp && rp.IsResourcesCreated && rp.Resources.TryGetValue(key, out value))
                    return true;
            var app = Application.Current;
            if (app != null && !IsInApplication(app) && app.IsResourcesCreated && app.Resources.TryGetValue(key, out value)) return true;
            value = null;
            return false;
        }

        bool IsInApplication(Application app)
        {
            for (var e = this; e != null; e = e._parent) if (e == app) return true;
            return false;
        }
    }

    public class NavigableElement : Element
    {
        public static readonly BindableProperty StyleProperty = BindableProperty.Create(nameof(Style), typeof(Style), typeof(NavigableElement), null,
            propertyChanged: (b, o, n) => ((NavigableElement)b).ApplyStyle(ref ((NavigableElement)b)._explicit, (Style)n, StyleLayer));
        public static readonly BindableProperty NavigationProperty = BindableProperty.Create(nameof(Navigation), typeof(INavigation), typeof(NavigableElement), null,
            defaultValueCreator: b => new NavigationProxy((NavigableElement)b));

        (Style style, object token) _explicit, _implicit;
        IList<string> _styleClass;

        public INavigation Navigation
        {
            get => (INavigation)GetValue(NavigationProperty);
            internal set => SetValue(NavigationProperty, value);
        }

        public Style Style { get => (Style)GetValue(StyleProperty); set => SetValue(StyleProperty, value); }

        [TypeConverter(typeof(ListStringTypeConverter))]
        public IList<string> StyleClass { get => _styleClass ??= new List<string>(); set => _styleClass = value; }

        [TypeConverter(typeof(ListStringTypeConverter))]
        public IList<string> @class { get => StyleClass; set => StyleClass = value; }

        internal override void OnAncestryChanged()
        {
            base.OnAncestryChanged();
            ApplyImplicitStyle();
        }

        internal override void OnResourcesChanged()
        {
            base.OnResourcesChanged();
            ApplyImplicitStyle();
        }

        void ApplyImplicitStyle()
        {
            Style found = null;
            for (var t = GetType(); t != null && t != typeof(BindableObject) && found == null; t = t.BaseType)
                if (TryGetResource(t.FullName, out var v) && v is Style s && (t == GetType() || s.ApplyToDerivedTypes)) found = s;
            if (found != _implicit.style) ApplyStyle(ref _implicit, found, ImplicitStyleLayer);
        }

        void ApplyStyle(ref (Style style, object token) current, Style style, int layer)
        {
            if (current.style != null) current.style.UnApply(this, current.token);
            current = (style, new object());
            style?.Apply(this, layer, current.token);
        }
    }
}

namespace Xamarin.Forms.Internals
{
    public interface INameScope
    {
        object FindByName(string name);
        void RegisterName(string name, object scopedElement);
        void UnregisterName(string name);
    }

    public class NameScope : INameScope
    {
        public static readonly BindableProperty NameScopeProperty = BindableProperty.CreateAttached("NameScope", typeof(INameScope), typeof(NameScope), null);
        readonly Dictionary<string, object> _names = new Dictionary<string, object>();

        public object FindByName(string name) => _names.TryGetValue(name, out var v) ? v : null;

        public void RegisterName(string name, object scopedElement)
        {
            if (_names.ContainsKey(name)) throw new ArgumentException($"An element with the name \"{name}\" already exists in this NameScope");
            _names[name] = scopedElement;
            if (scopedElement is VisualState state && state.Name == null) state.Name = name;
            if (scopedElement is VisualStateGroup group && group.Name == null) group.Name = name;
        }

        public void UnregisterName(string name) => _names.Remove(name);

        public static INameScope GetNameScope(BindableObject bindable) => (INameScope)bindable.GetValue(NameScopeProperty);

        public static void SetNameScope(BindableObject bindable, INameScope value)
        {
            if (bindable.GetValue(NameScopeProperty) == null) bindable.SetValue(NameScopeProperty, value);
        }
    }

    public interface IDynamicResourceHandler
    {
        void SetDynamicResource(BindableProperty property, string key);
    }

    // What {DynamicResource key} gives a Setter.Value.
    public class DynamicResource
    {
        public DynamicResource(string key) => Key = key;

        public string Key { get; }
    }

    public interface IDataTemplate
    {
        Func<object> LoadTemplate { get; set; }
    }

    public class EventArg<T> : EventArgs
    {
        public EventArg(T data) => Data = data;

        public T Data { get; }
    }

    /// <summary>
    /// This stub declares only three members; the Xamarin.Forms interface also declares other
    /// platform services, such as named font sizes, hashing and opening URIs.
    /// </summary>
    public interface IPlatformServices
    {
        void BeginInvokeOnMainThread(Action action);
        bool IsInvokeRequired { get; }
        void StartTimer(TimeSpan interval, Func<bool> callback);
    }

    [AttributeUsage(AttributeTargets.All)]
    public sealed class PreserveAttribute : Attribute
    {
        public PreserveAttribute() { }

        public PreserveAttribute(bool allMembers, bool conditional) { AllMembers = allMembers; Conditional = conditional; }

        public bool AllMembers;
        public bool Conditional;
    }
}

namespace Xamarin.Forms
{
    public static class NameScopeExtensions
    {
        public static T FindByName<T>(this Element element, string name) => (T)element.FindByName(name);
    }
}

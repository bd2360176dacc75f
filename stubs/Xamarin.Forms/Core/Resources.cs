// Stand-in for Xamarin.Forms: ResourceDictionary, Style/Setter, triggers, behaviors, visual states and templates.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Xml;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    public interface IResourceDictionary : IEnumerable<KeyValuePair<string, object>>
    {
        bool TryGetValue(string key, out object value);
    }

    public class ResourceDictionary : IResourceDictionary, IDictionary<string, object>
    {
        readonly Dictionary<string, object> _inner = new Dictionary<string, object>();
        readonly ObservableCollection<ResourceDictionary> _merged = new ObservableCollection<ResourceDictionary>();
        ResourceDictionary _mergedInstance;

        public ResourceDictionary()
        {
            _merged.CollectionChanged += (s, e) =>
            {
                foreach (ResourceDictionary d in e.OldItems ?? new ResourceDictionary[0]) d.ValuesChanged -= Forward;
                foreach (ResourceDictionary d in e.NewItems ?? new ResourceDictionary[0]) d.ValuesChanged += Forward;
                Raise();
            };
        }

        // Raised when any value here or in a merged dictionary changes (dynamic resources and implicit styles follow).
        public event EventHandler ValuesChanged;

        public ICollection<ResourceDictionary> MergedDictionaries => _merged;

        /// <summary>
        /// Setting Source from code only stores the Uri here and loads nothing; Xamarin.Forms
        /// throws an InvalidOperationException when Source is set outside XAML, and the XAML loader
        /// uses SetAndLoadSource instead.
        /// </summary>
        [TypeConverter(typeof(UriTypeConverter))]
        public Uri Source { get; set; }

        public int Count => _inner.Count;
        public bool IsReadOnly => false;
        public ICollection<string> Keys => _inner.Keys;
        public ICollection<object> Values => _inner.Values;

        public object this[string index]
        {
            get
            {
                if (TryGetValue(index, out var value)) return value;
                throw new KeyNotFoundException($"The resource '{index}' is not present in the dictionary.");
            }
            set
            {
                _inner[index] = value;
                Raise();
            }
        }

        public void Add(string key, object value)
        {
            if (_inner.ContainsKey(key)) throw new ArgumentException($"A resource with the key '{key}' is already present in the ResourceDictionary.");
            _inner.Add(key, value);
            Raise();
        }

        /// <summary>
        /// A style with a Class is stored under the bare class name, and a second style with the
        /// same class throws as a duplicate key; Xamarin.Forms files class styles under a prefixed
        /// key that holds a list of styles, so several can share one class.
        /// </summary>
        public void Add(Style style) => Add(style.Class ?? style.TargetType.FullName, style);

        public void Add(ResourceDictionary mergedResourceDictionary) => MergedDictionaries.Add(mergedResourceDictionary);

        public void Add(KeyValuePair<string, object> item) => Add(item.Key, item.Value);

        public bool Remove(string key)
        {
            var removed = _inner.Remove(key);
            if (removed) Raise();
            return removed;
        }

        public bool Remove(KeyValuePair<string, object> item) => Remove(item.Key);

        public void Clear()
        {
            _inner.Clear();
            Raise();
        }

        public bool ContainsKey(string key) => _inner.ContainsKey(key);

        public bool Contains(KeyValuePair<string, object> item) => _inner.TryGetValue(item.Key, out var v) && Equals(v, item.Value);

        public bool TryGetValue(string key, out object value)
        {
            if (_inner.TryGetValue(key, out value)) return true;
            if (_mergedInstance != null && _mergedInstance.TryGetValue(key, out value)) return true;
            for (var i = _merged.Count - 1; i >= 0; i--)
                if (_merged[i].TryGetValue(key, out value)) return true;
            value = null;
            return false;
        }

        public void CopyTo(KeyValuePair<string, object>[] array, int arrayIndex) => ((ICollection<KeyValuePair<string, object>>)_inner).CopyTo(array, arrayIndex);

        public IEnumerator<KeyValuePair<string, object>> GetEnumerator() => _inner.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        // Loads a XAML dictionary embedded in assembly (done by the Xamarin.Forms.Xaml loader) and merges it in.
        public void SetAndLoadSource(Uri value, string resourcePath, Assembly assembly, IXmlLineInfo lineInfo)
        {
            Source = value;
            var loaded = ResourceLoader.CreateFromResource<ResourceDictionary>(resourcePath, assembly, lineInfo);
            if (_mergedInstance != null) _mergedInstance.ValuesChanged -= Forward;
            _mergedInstance = loaded;
            if (loaded != null) loaded.ValuesChanged += Forward;
            Raise();
        }

        void Forward(object sender, EventArgs e) => Raise();

        void Raise() => ValuesChanged?.Invoke(this, EventArgs.Empty);
    }

    [ContentProperty(nameof(Setters))]
    public sealed class Style
    {
        readonly Dictionary<BindableObject, List<(BindableObject target, IAttachedObject item)>> _attached =
            new Dictionary<BindableObject, List<(BindableObject, IAttachedObject)>>();

        public Style(Type targetType) => TargetType = targetType ?? throw new ArgumentNullException(nameof(targetType));

        public Type TargetType { get; }
        public Style BasedOn { get; set; }
        public string BaseResourceKey { get; set; }
        public bool ApplyToDerivedTypes { get; set; }
        public bool CanCascade { get; set; }
        public string Class { get; set; }
        public IList<Setter> Setters { get; } = new List<Setter>();
        public IList<TriggerBase> Triggers { get; } = new List<TriggerBase>();
        public IList<Behavior> Behaviors { get; } = new List<Behavior>();

        internal void Apply(BindableObject target, int layer, object token)
        {
            var chain = new List<Style>();
            for (var s = this; s != null; s = s.BasedOn) chain.Insert(0, s);
            // BaseResourceKey is looked up once, when Apply runs, and its chain is put ahead of
            // BasedOn; if that resource is later replaced, the target keeps the old setters,
            // unlike Xamarin.Forms, which follows the key as a dynamic resource and re-applies.
            if (BaseResourceKey != null && target is Element el && el.TryGetResource(BaseResourceKey, out var b) && b is Style baseStyle)
                for (var s = baseStyle; s != null; s = s.BasedOn) chain.Insert(0, s);
            var attached = new List<(BindableObject, IAttachedObject)>();
            foreach (var s in chain)
            {
                foreach (var setter in s.Setters) setter.Apply(target, layer, token);
                foreach (var t in s.Triggers) { t.AttachTo(target); attached.Add((target, t)); }
                foreach (IAttachedObject x in s.Behaviors) { x.AttachTo(target); attached.Add((target, x)); }
            }
            lock (_attached) _attached[target] = attached;
        }

        internal void UnApply(BindableObject target, object token)
        {
            List<(BindableObject target, IAttachedObject item)> attached;
            lock (_attached)
                if (_attached.TryGetValue(target, out attached)) _attached.Remove(target);
            foreach (var (t, item) in attached ?? new List<(BindableObject, IAttachedObject)>()) item.DetachFrom(t);
            target.RemoveToken(token);
        }
    }

    [ContentProperty(nameof(Value))]
    public sealed class Setter
    {
        public BindableProperty Property { get; set; }
        public object Value { get; set; }
        public string TargetName { get; set; }

        internal void Apply(BindableObject target, int layer, object token)
        {
            if (Property == null) return;
            if (TargetName != null && target is Element e && e.FindByName(TargetName) is BindableObject named) target = named;
            switch (Value)
            {
                case BindingBase binding:
                    target.SetBinding(Property, binding, layer, token);
                    return;
                case DynamicResource dr:
                    target.SetDynamicResource(Property, dr.Key, layer, token);
                    return;
                case string s when Property.ReturnType != typeof(string) && Property.ReturnType != typeof(object):
                    var member = Property.DeclaringType?.GetProperty(Property.PropertyName, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                    target.SetLayerValue(Property, layer, token, TypeConversion.FromString(s, Property.ReturnType, member), null);
                    return;
            }
            target.SetLayerValue(Property, layer, token, Value, null);
        }
    }

    // Triggers: per target, a condition that applies the setters (above local values) and runs the enter/exit actions.
    public abstract class TriggerBase : BindableObject, IAttachedObject
    {
        readonly Dictionary<BindableObject, TriggerState> _states = new Dictionary<BindableObject, TriggerState>();

        internal TriggerBase(Type targetType) => TargetType = targetType;

        public Type TargetType { get; }
        public IList<TriggerAction> EnterActions { get; } = new List<TriggerAction>();
        public IList<TriggerAction> ExitActions { get; } = new List<TriggerAction>();
        public bool IsSealed { get; private set; }
        internal IList<Setter> SetterList { get; } = new List<Setter>();

        internal sealed class TriggerState
        {
            public readonly object Token = new object();
            public bool Active;
            public readonly List<BindableObject> Probes = new List<BindableObject>();
        }

        public void AttachTo(BindableObject bindable)
        {
            IsSealed = true;
            var state = new TriggerState();
            lock (_states) _states[bindable] = state;
            OnAttached(bindable, state);
            Evaluate(bindable);
        }

        public void DetachFrom(BindableObject bindable)
        {
            TriggerState state;
            lock (_states)
            {
                if (!_states.TryGetValue(bindable, out state)) return;
                _states.Remove(bindable);
            }
            foreach (var p in state.Probes) p.UnapplyBindings();
            OnDetached(bindable, state);
            bindable.RemoveToken(state.Token);
        }

        internal virtual void OnAttached(BindableObject bindable, TriggerState state) { }
        internal virtual void OnDetached(BindableObject bindable, TriggerState state) { }
        internal abstract bool IsTrue(BindableObject bindable, TriggerState state);

        internal void Evaluate(BindableObject bindable)
        {
            TriggerState state;
            lock (_states)
                if (!_states.TryGetValue(bindable, out state)) return;
            var value = IsTrue(bindable, state);
            if (value == state.Active) return;
            state.Active = value;
            if (value)
            {
                foreach (var s in SetterList) s.Apply(bindable, TriggerLayer, state.Token);
                foreach (var a in EnterActions) a.DoInvoke(bindable);
            }
            else
            {
                bindable.RemoveToken(state.Token);
                foreach (var a in ExitActions) a.DoInvoke(bindable);
            }
        }

        // A helper object whose Value follows a binding evaluated against the target (its BindingContext, its ancestors).
        internal BindableObject MakeProbe(BindableObject target, BindingBase binding, TriggerState state)
        {
            var probe = new Probe(() => Evaluate(target));
            probe.SetBinding(Probe.ValueProperty, binding, LocalLayer, null, target);
            state.Probes.Add(probe);
            return probe;
        }

        internal sealed class Probe : BindableObject
        {
            public static readonly BindableProperty ValueProperty = BindableProperty.Create("Value", typeof(object), typeof(Probe), null, BindingMode.OneWay,
                propertyChanged: (b, o, n) => ((Probe)b)._changed());
            readonly Action _changed;

            public Probe(Action changed) => _changed = changed;

            public object Value => GetValue(ValueProperty);
        }
    }

    [ContentProperty(nameof(Setters))]
    public sealed class Trigger : TriggerBase
    {
        public Trigger(Type targetType) : base(targetType) { }

        public BindableProperty Property { get; set; }
        public object Value { get; set; }
        public IList<Setter> Setters => SetterList;

        internal override void OnAttached(BindableObject bindable, TriggerState state) => bindable.PropertyChanged += Changed;

        internal override void OnDetached(BindableObject bindable, TriggerState state) => bindable.PropertyChanged -= Changed;

        void Changed(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == Property?.PropertyName) Evaluate((BindableObject)sender);
        }

        internal override bool IsTrue(BindableObject bindable, TriggerState state) => Property != null && TypeConversion.ValueEquals(bindable.GetValue(Property), Value);
    }

    [ContentProperty(nameof(Setters))]
    public sealed class DataTrigger : TriggerBase
    {
        public DataTrigger(Type targetType) : base(targetType) { }

        public BindingBase Binding { get; set; }
        public object Value { get; set; }
        public IList<Setter> Setters => SetterList;

        internal override void OnAttached(BindableObject bindable, TriggerState state)
        {
            if (Binding != null) MakeProbe(bindable, Binding, state);
        }

        internal override bool IsTrue(BindableObject bindable, TriggerState state) =>
            state.Probes.Count > 0 && TypeConversion.ValueEquals(((Probe)state.Probes[0]).Value, Value);
    }

    public abstract class Condition
    {
        internal Condition() { }
    }

    public sealed class BindingCondition : Condition
    {
        public BindingBase Binding { get; set; }
        public object Value { get; set; }
    }

    public sealed class PropertyCondition : Condition
    {
        public BindableProperty Property { get; set; }
        public object Value { get; set; }
    }

    [ContentProperty(nameof(Setters))]
    public sealed class MultiTrigger : TriggerBase
    {
        public MultiTrigger(Type targetType) : base(targetType) { }

        public IList<Condition> Conditions { get; } = new List<Condition>();
        public IList<Setter> Setters => SetterList;

        internal override void OnAttached(BindableObject bindable, TriggerState state)
        {
            foreach (var c in Conditions.OfType<BindingCondition>()) MakeProbe(bindable, c.Binding, state);
            bindable.PropertyChanged += Changed;
        }

        internal override void OnDetached(BindableObject bindable, TriggerState state) => bindable.PropertyChanged -= Changed;

        void Changed(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (Conditions.OfType<PropertyCondition>().Any(c => c.Property?.PropertyName == e.PropertyName)) Evaluate((BindableObject)sender);
        }

        internal override bool IsTrue(BindableObject bindable, TriggerState state)
        {
            var probe = 0;
            foreach (var c in Conditions)
            {
                if (c is BindingCondition bc && !TypeConversion.ValueEquals(((Probe)state.Probes[probe++]).Value, bc.Value)) return false;
                if (c is PropertyCondition pc && !TypeConversion.ValueEquals(bindable.GetValue(pc.Property), pc.Value)) return false;
            }
            return true;
        }
    }

    [ContentProperty(nameof(Actions))]
    public sealed class EventTrigger : TriggerBase
    {
        readonly Dictionary<BindableObject, Delegate> _handlers = new Dictionary<BindableObject, Delegate>();

        public EventTrigger() : base(typeof(BindableObject)) { }

        public IList<TriggerAction> Actions { get; } = new List<TriggerAction>();
        public string Event { get; set; }

        internal override void OnAttached(BindableObject bindable, TriggerState state)
        {
            var ev = bindable.GetType().GetEvent(Event) ?? throw new InvalidOperationException($"No event named {Event} on type {bindable.GetType()}");
            var invoke = GetType().GetMethod(nameof(Fire), BindingFlags.NonPublic | BindingFlags.Instance);
            var handler = Delegate.CreateDelegate(ev.EventHandlerType, this, invoke, false) ??
                          Delegate.CreateDelegate(ev.EventHandlerType, this, GetType().GetMethod(nameof(FireGeneric), BindingFlags.NonPublic | BindingFlags.Instance));
            ev.AddEventHandler(bindable, handler);
            _handlers[bindable] = handler;
        }

        internal override void OnDetached(BindableObject bindable, TriggerState state)
        {
            if (_handlers.TryGetValue(bindable, out var h)) bindable.GetType().GetEvent(Event).RemoveEventHandler(bindable, h);
            _handlers.Remove(bindable);
        }

        void Fire(object sender, EventArgs e)
        {
            foreach (var a in Actions) a.DoInvoke(sender);
        }

        void FireGeneric(object sender, object e) => Fire(sender, EventArgs.Empty);

        internal override bool IsTrue(BindableObject bindable, TriggerState state) => false;
    }

    public abstract class TriggerAction
    {
        internal TriggerAction(Type associatedType) => AssociatedType = associatedType;

        protected Type AssociatedType { get; }

        protected abstract void Invoke(object sender);

        internal void DoInvoke(object sender) => Invoke(sender);
    }

    public abstract class TriggerAction<T> : TriggerAction where T : BindableObject
    {
        protected TriggerAction() : base(typeof(T)) { }

        protected override void Invoke(object sender) => Invoke((T)sender);

        protected abstract void Invoke(T sender);
    }

    public abstract class Behavior : BindableObject, IAttachedObject
    {
        internal Behavior(Type associatedType) => AssociatedType = associatedType;

        protected Type AssociatedType { get; }

        void IAttachedObject.AttachTo(BindableObject bindable)
        {
            if (bindable == null) throw new ArgumentNullException(nameof(bindable));
            if (!AssociatedType.IsInstanceOfType(bindable)) throw new InvalidOperationException("bindable not an instance of AssociatedType");
            OnAttachedTo(bindable);
        }

        void IAttachedObject.DetachFrom(BindableObject bindable) => OnDetachingFrom(bindable);

        protected virtual void OnAttachedTo(BindableObject bindable) { }

        protected virtual void OnDetachingFrom(BindableObject bindable) { }
    }

    public abstract class Behavior<T> : Behavior where T : BindableObject
    {
        protected Behavior() : base(typeof(T)) { }

        protected override void OnAttachedTo(BindableObject bindable)
        {
            base.OnAttachedTo(bindable);
            OnAttachedTo((T)bindable);
        }

        protected virtual void OnAttachedTo(T bindable) { }

        protected override void OnDetachingFrom(BindableObject bindable)
        {
            OnDetachingFrom((T)bindable);
            base.OnDetachingFrom(bindable);
        }

        protected virtual void OnDetachingFrom(T bindable) { }
    }

    public static class VisualStateManager
    {
        public class CommonStates
        {
            public const string Normal = "Normal";
            public const string Disabled = "Disabled";
            public const string Focused = "Focused";
            public const string Selected = "Selected";
            public const string PointerOver = "PointerOver";
        }

        public static readonly BindableProperty VisualStateGroupsProperty = BindableProperty.CreateAttached("VisualStateGroups", typeof(VisualStateGroupList), typeof(VisualElement), null,
            propertyChanged: (b, o, n) =>
            {
                ((VisualStateGroupList)o)?.Unapply(b);
                if (n is VisualStateGroupList list) { list.Owner = b; (b as VisualElement)?.ChangeVisualState(); }
            },
            defaultValueCreator: b => new VisualStateGroupList { Owner = b });

        public static IList<VisualStateGroup> GetVisualStateGroups(VisualElement visualElement) => (IList<VisualStateGroup>)visualElement.GetValue(VisualStateGroupsProperty);

        public static void SetVisualStateGroups(VisualElement visualElement, VisualStateGroupList value) => visualElement.SetValue(VisualStateGroupsProperty, value);

        public static bool HasVisualStateGroups(this VisualElement element) => HasGroups(element);

        internal static bool HasGroups(BindableObject b) => b.HasSlot(VisualStateGroupsProperty) && ((VisualStateGroupList)b.GetValue(VisualStateGroupsProperty)).Count > 0;

        public static bool GoToState(VisualElement visualElement, string name)
        {
            if (!HasGroups(visualElement)) return false;
            var found = false;
            foreach (var group in (VisualStateGroupList)visualElement.GetValue(VisualStateGroupsProperty))
            {
                var state = group.States.FirstOrDefault(s => s.Name == name);
                if (state == null) continue;
                found = true;
                if (group.CurrentState == state) continue;
                visualElement.RemoveToken(group);
                group.CurrentState = state;
                foreach (var setter in state.Setters) setter.Apply(visualElement, BindableObject.TriggerLayer, group);
            }
            return found;
        }
    }

    public class VisualStateGroupList : IList<VisualStateGroup>
    {
        readonly List<VisualStateGroup> _groups = new List<VisualStateGroup>();

        internal BindableObject Owner { get; set; }

        internal void Unapply(BindableObject target) { foreach (var g in _groups) { target.RemoveToken(g); g.CurrentState = null; } }

        public VisualStateGroup this[int index] { get => _groups[index]; set => _groups[index] = value; }
        public int Count => _groups.Count;
        public bool IsReadOnly => false;

        /// <summary>
        /// Groups are added without any check, so two groups with the same name are accepted;
        /// Xamarin.Forms validates the list and throws an InvalidOperationException when group
        /// names are not unique.
        /// </summary>
        public void Add(VisualStateGroup item)
        {
            _groups.Add(item);
            (Owner as VisualElement)?.ChangeVisualState();
        }

        public void Clear() => _groups.Clear();
        public bool Contains(VisualStateGroup item) => _groups.Contains(item);
        public void CopyTo(VisualStateGroup[] array, int arrayIndex) => _groups.CopyTo(array, arrayIndex);
        public IEnumerator<VisualStateGroup> GetEnumerator() => _groups.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        public int IndexOf(VisualStateGroup item) => _groups.IndexOf(item);
        public void Insert(int index, VisualStateGroup item) => _groups.Insert(index, item);
        public bool Remove(VisualStateGroup item) => _groups.Remove(item);
        public void RemoveAt(int index) => _groups.RemoveAt(index);
    }

    [ContentProperty(nameof(States))]
    public sealed class VisualStateGroup
    {
        public string Name { get; set; }
        public Type TargetType { get; set; }
        public IList<VisualState> States { get; } = new List<VisualState>();
        public VisualState CurrentState { get; internal set; }
    }

    [ContentProperty(nameof(Setters))]
    public sealed class VisualState
    {
        public string Name { get; set; }
        public Type TargetType { get; set; }
        public IList<Setter> Setters { get; } = new List<Setter>();
    }

    public class ElementTemplate : IDataTemplate
    {
        Func<object> _loadTemplate;

        internal ElementTemplate() { }

        internal ElementTemplate(Type type) : this(() => Activator.CreateInstance(type)) { }

        internal ElementTemplate(Func<object> loadTemplate) => _loadTemplate = loadTemplate ?? throw new ArgumentNullException(nameof(loadTemplate));

        Func<object> IDataTemplate.LoadTemplate
        {
            get => _loadTemplate;
            set => _loadTemplate = value;
        }

        public object CreateContent()
        {
            if (_loadTemplate == null) throw new InvalidOperationException("LoadTemplate should not be null");
            if (this is DataTemplateSelector) throw new InvalidOperationException("Cannot call CreateContent directly on a DataTemplateSelector");
            var content = _loadTemplate();
            if (content is BindableObject b) ApplyValues(b);
            return content;
        }

        internal virtual void ApplyValues(BindableObject content) { }
    }

    public class DataTemplate : ElementTemplate
    {
        public DataTemplate() { }

        public DataTemplate(Type type) : base(type) { }

        public DataTemplate(Func<object> loadTemplate) : base(loadTemplate) { }

        public IDictionary<BindableProperty, BindingBase> Bindings { get; } = new Dictionary<BindableProperty, BindingBase>();
        public IDictionary<BindableProperty, object> Values { get; } = new Dictionary<BindableProperty, object>();

        public void SetBinding(BindableProperty property, BindingBase binding) => Bindings[property] = binding;

        public void SetValue(BindableProperty property, object value) => Values[property] = value;

        internal override void ApplyValues(BindableObject content)
        {
            foreach (var kv in Values) content.SetValue(kv.Key, kv.Value);
            foreach (var kv in Bindings) content.SetBinding(kv.Key, kv.Value);
        }
    }

    public abstract class DataTemplateSelector : DataTemplate
    {
        public DataTemplate SelectTemplate(object item, BindableObject container)
        {
            var template = OnSelectTemplate(item, container);
            if (template is DataTemplateSelector) throw new NotSupportedException("DataTemplateSelector.OnSelectTemplate must not return another DataTemplateSelector");
            return template;
        }

        protected abstract DataTemplate OnSelectTemplate(object item, BindableObject container);
    }

    public class ControlTemplate : ElementTemplate
    {
        public ControlTemplate() { }

        public ControlTemplate(Type type) : base(type) { }

        public ControlTemplate(Func<object> createTemplate) : base(createTemplate) { }
    }
}

namespace Xamarin.Forms.Internals
{
    public interface IResourcesLoader
    {
        T CreateFromResource<T>(string resourcePath, Assembly assembly, IXmlLineInfo lineInfo) where T : new();
        string GetResource(string resourcePath, Assembly assembly, IXmlLineInfo lineInfo);
    }

    // How ResourceDictionary.SetAndLoadSource reaches the XAML loader: Loader if set, else a DependencyService registration,
    // else the first IResourcesLoader class of the Xamarin.Forms.Xaml assembly.
    public static class ResourceLoader
    {
        public static IResourcesLoader Loader { get; set; }

        public static T CreateFromResource<T>(string resourcePath, Assembly assembly, IXmlLineInfo lineInfo) where T : new()
        {
            if (Loader == null)
            {
                Loader = DependencyService.Get<IResourcesLoader>();
                if (Loader == null)
                {
                    var xaml = Assembly.Load("Xamarin.Forms.Xaml");
                    var type = xaml.GetTypes().FirstOrDefault(t => typeof(IResourcesLoader).IsAssignableFrom(t) && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null);
                    Loader = type == null ? null : (IResourcesLoader)Activator.CreateInstance(type);
                }
            }
            if (Loader == null) throw new InvalidOperationException("No IResourcesLoader: the Xamarin.Forms.Xaml loader is not available");
            return Loader.CreateFromResource<T>(resourcePath, assembly, lineInfo);
        }
    }
}

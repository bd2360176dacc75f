// Stand-in for Xamarin.Forms: BindableObject, the property store with value layers (default, implicit style, style, local, trigger),
// bindings, dynamic resources and BindingContext inheritance.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    public abstract class BindableObject : INotifyPropertyChanged, IDynamicResourceHandler
    {
        // Value layers, lowest first; the highest set layer gives the value.
        internal const int ImplicitStyleLayer = 0, StyleLayer = 1, LocalLayer = 2, TriggerLayer = 3;

        internal sealed class Entry
        {
            public int Layer;
            public object Token;
            public object Value;
            public BindingExpression Binding;
            public string DynamicKey;
        }

        sealed class Slot
        {
            public readonly List<Entry> Entries = new List<Entry>(1);
            public object Value;
            public bool DefaultCreated;
        }

        public static readonly BindableProperty BindingContextProperty = BindableProperty.Create(nameof(BindingContext), typeof(object), typeof(BindableObject), null,
            BindingMode.OneWay, propertyChanged: (b, o, n) => b.BindingContextChangedCore());

        readonly Dictionary<BindableProperty, Slot> _slots = new Dictionary<BindableProperty, Slot>();
        object _inheritedContext;
        internal List<BindingExpression> AnchoredBindings;

        public event PropertyChangedEventHandler PropertyChanged;
        public event PropertyChangingEventHandler PropertyChanging;
        public event EventHandler BindingContextChanged;

        public object BindingContext
        {
            get => GetValue(BindingContextProperty);
            set => SetValue(BindingContextProperty, value);
        }

        public object GetValue(BindableProperty property)
        {
            if (property is null) throw new ArgumentNullException(nameof(property));
            return GetSlot(property, false) is Slot s ? s.Value : property == BindingContextProperty ? _inheritedContext : property.DefaultValue;
        }

        public void SetValue(BindableProperty property, object value)
        {
            if (property is null) throw new ArgumentNullException(nameof(property));
            if (property.IsReadOnly) throw new InvalidOperationException($"The BindableProperty \"{property.PropertyName}\" is readonly.");
            SetLocal(property, value);
        }

        /// <summary>
        /// A null key gives a NullReferenceException in this stub; Xamarin.Forms checks the key
        /// first and throws ArgumentNullException.
        /// </summary>
        public void SetValue(BindablePropertyKey propertyKey, object value) => SetLocal(propertyKey.BindableProperty, value);

        void SetLocal(BindableProperty property, object value)
        {
            var e = FindEntry(property, LocalLayer, null);
            if (e?.Binding != null)
            {
                var mode = e.Binding.Mode;
                if (mode == BindingMode.TwoWay || mode == BindingMode.OneWayToSource)
                {
                    e.DynamicKey = null;
                    SetLayerValue(property, LocalLayer, null, value, e.Binding);
                    return;
                }
                e.Binding.Unapply();
            }
            SetLayerValue(property, LocalLayer, null, value, null);
        }

        public void ClearValue(BindableProperty property)
        {
            // A null property gives a NullReferenceException here, on reading IsReadOnly;
            // Xamarin.Forms throws ArgumentNullException for it.
            if (property.IsReadOnly) throw new InvalidOperationException($"The BindableProperty \"{property.PropertyName}\" is readonly.");
            RemoveLayerValue(property, LocalLayer, null);
        }

        /// <summary>
        /// A null key gives a NullReferenceException in this stub, unlike Xamarin.Forms, which
        /// throws ArgumentNullException.
        /// </summary>
        public void ClearValue(BindablePropertyKey propertyKey) => RemoveLayerValue(propertyKey.BindableProperty, LocalLayer, null);

        internal bool HasSlot(BindableProperty property) => _slots.ContainsKey(property);

        public bool IsSet(BindableProperty property) => GetSlot(property, false)?.Entries.Count > 0;

        public void SetBinding(BindableProperty targetProperty, BindingBase binding) => SetBinding(targetProperty, binding, LocalLayer, null);

        public void RemoveBinding(BindableProperty property)
        {
            var e = FindEntry(property, LocalLayer, null);
            if (e?.Binding == null) return;
            e.Binding.Unapply();
            e.Binding = null;
        }

        public BindingBase GetBinding(BindableProperty property) => FindEntry(property, LocalLayer, null)?.Binding?.Binding;

        public void SetDynamicResource(BindableProperty property, string key) => SetDynamicResource(property, key, LocalLayer, null);

        public void RemoveDynamicResource(BindableProperty property)
        {
            var e = FindEntry(property, LocalLayer, null);
            if (e != null) e.DynamicKey = null;
        }

        public static void SetInheritedBindingContext(BindableObject bindable, object value)
        {
            if (ReferenceEquals(bindable._inheritedContext, value)) return;
            var slot = bindable.GetSlot(BindingContextProperty, false);
            if (slot != null && slot.Entries.Count > 0)
            {
                bindable._inheritedContext = value;
                bindable.RefreshContextBindings(onlyBindingContext: true);
                return;
            }
            bindable.SetLayerValue(BindingContextProperty, -1, null, value, null);
        }

        public void ApplyBindings() => RefreshContextBindings(false);

        public void UnapplyBindings()
        {
            foreach (var e in _slots.Values.SelectMany(s => s.Entries).ToList()) e.Binding?.Unapply();
        }

        /// <summary>
        /// Both arguments are ignored in this stub, so this refreshes every context binding, the
        /// one on BindingContext included; in Xamarin.Forms, skipBindingContext set to true leaves
        /// the binding on BindingContext itself unapplied.
        /// </summary>
        protected void ApplyBindings(bool skipBindingContext, bool fromBindingContextChanged) => RefreshContextBindings(false);

        protected virtual void OnBindingContextChanged() => BindingContextChanged?.Invoke(this, EventArgs.Empty);

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null) =>
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

        protected virtual void OnPropertyChanging([CallerMemberName] string propertyName = null) =>
            PropertyChanging?.Invoke(this, new PropertyChangingEventArgs(propertyName));

        // The object that RelativeSource/ancestor bindings climb from; Element gives its parent.
        internal virtual BindableObject ParentObject => null;
        internal virtual BindableObject TemplatedParentObject => null;

        // What a binding on BindingContext itself reads: the inherited context.
        internal object InheritedContext => _inheritedContext;

        void BindingContextChangedCore()
        {
            RefreshContextBindings(false);
            OnBindingContextChanged();
        }

        internal void RefreshContextBindings(bool onlyBindingContext)
        {
            var list = new List<BindingExpression>();
            foreach (var kv in _slots)
            {
                if (onlyBindingContext != (kv.Key == BindingContextProperty)) continue;
                foreach (var e in kv.Value.Entries) if (e.Binding != null && e.Binding.UsesContext) list.Add(e.Binding);
            }
            if (!onlyBindingContext && AnchoredBindings != null) list.AddRange(AnchoredBindings.Where(b => b.UsesContext));
            foreach (var b in list) b.Apply();
        }

        internal void RefreshRelativeBindings()
        {
            var list = _slots.Values.SelectMany(s => s.Entries).Where(e => e.Binding != null && !e.Binding.UsesContext).Select(e => e.Binding).ToList();
            if (AnchoredBindings != null) list.AddRange(AnchoredBindings.Where(b => !b.UsesContext));
            foreach (var b in list) b.Apply();
        }

        internal void RefreshDynamicResources()
        {
            foreach (var kv in _slots.ToList())
                foreach (var e in kv.Value.Entries.ToList())
                    if (e.DynamicKey != null && this is Element el && el.TryGetResource(e.DynamicKey, out var v))
                        SetLayerValue(kv.Key, e.Layer, e.Token, v, null, e.DynamicKey);
        }

        internal void SetBinding(BindableProperty property, BindingBase binding, int layer, object token, BindableObject anchor = null)
        {
            if (property is null) throw new ArgumentNullException(nameof(property));
            if (binding is null) throw new ArgumentNullException(nameof(binding));
            var old = FindEntry(property, layer, token);
            old?.Binding?.Unapply();
            var expr = new BindingExpression(binding, this, property, layer, token, anchor);
            SetLayerValue(property, layer, token, old != null ? old.Value : GetValue(property), expr);
            expr.Apply(true);
        }

        internal void SetDynamicResource(BindableProperty property, string key, int layer, object token)
        {
            var old = FindEntry(property, layer, token);
            old?.Binding?.Unapply();
            object v = old != null ? old.Value : GetValue(property);
            if (this is Element el && el.TryGetResource(key, out var found)) v = found;
            SetLayerValue(property, layer, token, v, null, key);
        }

        internal Entry FindEntry(BindableProperty property, int layer, object token)
        {
            var s = GetSlot(property, false);
            if (s == null) return null;
            foreach (var e in s.Entries) if (e.Layer == layer && ReferenceEquals(e.Token, token)) return e;
            return null;
        }

        Slot GetSlot(BindableProperty property, bool create)
        {
            if (_slots.TryGetValue(property, out var s))
            {
                if (!s.DefaultCreated && s.Entries.Count == 0 && property.DefaultValueCreator != null) CreateDefault(property, s);
                return s;
            }
            if (!create && property.DefaultValueCreator == null) return null;
            s = new Slot { Value = property == BindingContextProperty ? _inheritedContext : property.DefaultValue };
            _slots[property] = s;
            if (property.DefaultValueCreator != null) CreateDefault(property, s);
            return s;
        }

        void CreateDefault(BindableProperty property, Slot s)
        {
            s.DefaultCreated = true;
            s.Value = property.DefaultValueCreator(this);
        }

        // Sets the value of one layer (layer -1: the inherited BindingContext) and raises the change if the effective value moves.
        internal void SetLayerValue(BindableProperty property, int layer, object token, object value, BindingExpression binding, string dynamicKey = null, bool fromBinding = false)
        {
            if (value != BindableProperty.UnsetValue)
            {
                value = property.ConvertValue(value);
                if (property.ValidateValue != null && !property.ValidateValue(this, value))
                    throw new ArgumentException($"Value is an invalid value for {property.PropertyName}", nameof(value));
                if (property.CoerceValue != null) value = property.CoerceValue(this, value);
            }
            var slot = GetSlot(property, true);
            if (layer < 0)
                _inheritedContext = value;
            else
            {
                Entry e = null;
                foreach (var x in slot.Entries) if (x.Layer == layer && ReferenceEquals(x.Token, token)) { e = x; break; }
                if (e == null)
                {
                    e = new Entry { Layer = layer, Token = token };
                    slot.Entries.Add(e);
                }
                else if (!fromBinding)
                {
                    slot.Entries.Remove(e);
                    slot.Entries.Add(e);
                }
                e.Value = value == BindableProperty.UnsetValue ? GetDefault(property, slot) : value;
                if (binding != null || !fromBinding) e.Binding = binding;
                e.DynamicKey = dynamicKey;
            }
            Update(property, slot, fromBinding ? binding : null);
        }

        internal void RemoveLayerValue(BindableProperty property, int layer, object token)
        {
            var slot = GetSlot(property, false);
            if (slot == null) return;
            var n = slot.Entries.RemoveAll(e =>
            {
                if (e.Layer != layer || !ReferenceEquals(e.Token, token)) return false;
                e.Binding?.Unapply();
                return true;
            });
            if (n > 0) Update(property, slot, null);
        }

        // Every token of a layer (styles and triggers remove their values by token).
        internal void RemoveToken(object token)
        {
            foreach (var kv in _slots.ToList())
                if (kv.Value.Entries.Any(e => ReferenceEquals(e.Token, token)))
                    foreach (var layer in kv.Value.Entries.Where(e => ReferenceEquals(e.Token, token)).Select(e => e.Layer).Distinct().ToList())
                        RemoveLayerValue(kv.Key, layer, token);
        }

        object GetDefault(BindableProperty property, Slot slot) =>
            property == BindingContextProperty ? _inheritedContext : property.DefaultValueCreator != null ? property.DefaultValueCreator(this) : property.DefaultValue;

        void Update(BindableProperty property, Slot slot, BindingExpression source)
        {
            Entry top = null;
            foreach (var e in slot.Entries) if (top == null || e.Layer >= top.Layer) top = e;
            var old = slot.Value;
            var value = top != null ? top.Value : GetDefault(property, slot);
            if (Equals(old, value))
            {
                slot.Value = value;
                return;
            }
            property.PropertyChanging?.Invoke(this, old, value);
            OnPropertyChanging(property.PropertyName);
            slot.Value = value;
            // The source gets the new value before the change is raised, so its handlers read it there; a handler that sets
            // the value again (MaskedBehavior) pushes that value in turn.
            if (top?.Binding != null && top.Binding != source) top.Binding.PushToSource(value);
            property.PropertyChanged?.Invoke(this, old, value);
            OnPropertyChanged(property.PropertyName);
        }
    }

    public static class BindableObjectExtensions
    {
        /// <summary>
        /// A null self gives a NullReferenceException in this stub. Xamarin.Forms checks self and
        /// targetProperty first and throws ArgumentNullException for either.
        /// </summary>
        public static void SetBinding(this BindableObject self, BindableProperty targetProperty, string path, BindingMode mode = BindingMode.Default,
            IValueConverter converter = null, string stringFormat = null)
            => self.SetBinding(targetProperty, new Binding(path, mode, converter, stringFormat: stringFormat));

        public static T GetPropertyIfSet<T>(this BindableObject bindableObject, BindableProperty bindableProperty, T returnIfNotSet) =>
            bindableObject != null && bindableObject.IsSet(bindableProperty) ? (T)bindableObject.GetValue(bindableProperty) : returnIfNotSet;
    }
}

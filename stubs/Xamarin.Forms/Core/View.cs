// Stand-in for Xamarin.Forms: VisualElement and View. No measuring: Width/Height are the requested sizes (or -1).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Xamarin.Forms
{
    public interface IAnimatable
    {
        void BatchBegin();
        void BatchCommit();
    }

    public interface IVisualElementController : IElementController { }

    public class FocusEventArgs : EventArgs
    {
        public FocusEventArgs(VisualElement visualElement, bool isFocused)
        {
            VisualElement = visualElement;
            IsFocused = isFocused;
        }

        public VisualElement VisualElement { get; }
        public bool IsFocused { get; }
    }

    public class VisualElement : NavigableElement, IAnimatable, IVisualElementController, IResourcesProvider
    {
        static readonly BindablePropertyKey XPropertyKey = BindableProperty.CreateReadOnly(nameof(X), typeof(double), typeof(VisualElement), 0d);
        static readonly BindablePropertyKey YPropertyKey = BindableProperty.CreateReadOnly(nameof(Y), typeof(double), typeof(VisualElement), 0d);
        /// <summary>
        /// Width and Height start at 0 in this stub, while Xamarin.Forms starts them at -1 until
        /// the element is first laid out.
        /// </summary>
        static readonly BindablePropertyKey WidthPropertyKey = BindableProperty.CreateReadOnly(nameof(Width), typeof(double), typeof(VisualElement), 0d);
        static readonly BindablePropertyKey HeightPropertyKey = BindableProperty.CreateReadOnly(nameof(Height), typeof(double), typeof(VisualElement), 0d);
        static readonly BindablePropertyKey IsFocusedPropertyKey = BindableProperty.CreateReadOnly(nameof(IsFocused), typeof(bool), typeof(VisualElement), false,
            propertyChanged: (b, o, n) => ((VisualElement)b).ChangeVisualState());
        public static readonly BindableProperty XProperty = XPropertyKey.BindableProperty;
        public static readonly BindableProperty YProperty = YPropertyKey.BindableProperty;
        public static readonly BindableProperty WidthProperty = WidthPropertyKey.BindableProperty;
        public static readonly BindableProperty HeightProperty = HeightPropertyKey.BindableProperty;
        public static readonly BindableProperty IsFocusedProperty = IsFocusedPropertyKey.BindableProperty;
        public static readonly BindableProperty WidthRequestProperty = BindableProperty.Create(nameof(WidthRequest), typeof(double), typeof(VisualElement), -1d,
            propertyChanged: (b, o, n) => ((VisualElement)b).RequestChanged());
        public static readonly BindableProperty HeightRequestProperty = BindableProperty.Create(nameof(HeightRequest), typeof(double), typeof(VisualElement), -1d,
            propertyChanged: (b, o, n) => ((VisualElement)b).RequestChanged());
        public static readonly BindableProperty MinimumHeightRequestProperty = BindableProperty.Create(nameof(MinimumHeightRequest), typeof(double), typeof(VisualElement), -1d);
        public static readonly BindableProperty IsVisibleProperty = BindableProperty.Create(nameof(IsVisible), typeof(bool), typeof(VisualElement), true);
        public static readonly BindableProperty IsEnabledProperty = BindableProperty.Create(nameof(IsEnabled), typeof(bool), typeof(VisualElement), true,
            propertyChanged: (b, o, n) => ((VisualElement)b).ChangeVisualState());
        public static readonly BindableProperty OpacityProperty = BindableProperty.Create(nameof(Opacity), typeof(double), typeof(VisualElement), 1d);
        public static readonly BindableProperty BackgroundColorProperty = BindableProperty.Create(nameof(BackgroundColor), typeof(Color), typeof(VisualElement), Color.Default);
        public static readonly BindableProperty InputTransparentProperty = BindableProperty.Create(nameof(InputTransparent), typeof(bool), typeof(VisualElement), false);
        public static readonly BindableProperty TranslationXProperty = BindableProperty.Create(nameof(TranslationX), typeof(double), typeof(VisualElement), 0d);
        public static readonly BindableProperty TranslationYProperty = BindableProperty.Create(nameof(TranslationY), typeof(double), typeof(VisualElement), 0d);
        public static readonly BindableProperty ScaleProperty = BindableProperty.Create(nameof(Scale), typeof(double), typeof(VisualElement), 1d);
        public static readonly BindableProperty RotationProperty = BindableProperty.Create(nameof(Rotation), typeof(double), typeof(VisualElement), 0d);
        public static readonly BindableProperty BehaviorsProperty = BindableProperty.Create(nameof(Behaviors), typeof(IList<Behavior>), typeof(VisualElement), null,
            defaultValueCreator: b => new AttachedCollection<Behavior>(b));
        public static readonly BindableProperty TriggersProperty = BindableProperty.Create(nameof(Triggers), typeof(IList<TriggerBase>), typeof(VisualElement), null,
            defaultValueCreator: b => new AttachedCollection<TriggerBase>(b));

        ResourceDictionary _resources;

        public event EventHandler SizeChanged;
        public event EventHandler<FocusEventArgs> Focused;
        public event EventHandler<FocusEventArgs> Unfocused;

        public double X => (double)GetValue(XProperty);
        public double Y => (double)GetValue(YProperty);
        public double Width => (double)GetValue(WidthProperty);
        public double Height => (double)GetValue(HeightProperty);
        public Rectangle Bounds => new Rectangle(X, Y, Width, Height);
        public bool IsFocused => (bool)GetValue(IsFocusedProperty);
        public double WidthRequest { get => (double)GetValue(WidthRequestProperty); set => SetValue(WidthRequestProperty, value); }
        public double HeightRequest { get => (double)GetValue(HeightRequestProperty); set => SetValue(HeightRequestProperty, value); }
        public double MinimumHeightRequest { get => (double)GetValue(MinimumHeightRequestProperty); set => SetValue(MinimumHeightRequestProperty, value); }
        public bool IsVisible { get => (bool)GetValue(IsVisibleProperty); set => SetValue(IsVisibleProperty, value); }
        public bool IsEnabled { get => (bool)GetValue(IsEnabledProperty) && IsEnabledCore; set => SetValue(IsEnabledProperty, value); }
        public double Opacity { get => (double)GetValue(OpacityProperty); set => SetValue(OpacityProperty, value); }
        public Color BackgroundColor { get => (Color)GetValue(BackgroundColorProperty); set => SetValue(BackgroundColorProperty, value); }
        public bool InputTransparent { get => (bool)GetValue(InputTransparentProperty); set => SetValue(InputTransparentProperty, value); }
        public double TranslationX { get => (double)GetValue(TranslationXProperty); set => SetValue(TranslationXProperty, value); }
        public double TranslationY { get => (double)GetValue(TranslationYProperty); set => SetValue(TranslationYProperty, value); }
        public double Scale { get => (double)GetValue(ScaleProperty); set => SetValue(ScaleProperty, value); }
        public double Rotation { get => (double)GetValue(RotationProperty); set => SetValue(RotationProperty, value); }
        public IList<Behavior> Behaviors => (IList<Behavior>)GetValue(BehaviorsProperty);
        public IList<TriggerBase> Triggers => (IList<TriggerBase>)GetValue(TriggersProperty);

        protected virtual bool IsEnabledCore => true;

        public bool IsResourcesCreated => _resources != null;

        public ResourceDictionary Resources
        {
            get
            {
                if (_resources == null) Resources = new ResourceDictionary();
                return _resources;
            }
            set
            {
                if (_resources == value) return;
                if (_resources != null) _resources.ValuesChanged -= OnOwnResourcesChanged;
                _resources = value;
                if (value != null) value.ValuesChanged += OnOwnResourcesChanged;
                OnOwnResourcesChanged(this, EventArgs.Empty);
            }
        }

        void OnOwnResourcesChanged(object sender, EventArgs e) => Walk(this, x => x.OnResourcesChanged());

        /// <summary>
        /// Focus is set at once here whenever the element is enabled. Xamarin.Forms instead raises
        /// FocusChangeRequested for the platform renderer and reports whether it granted focus,
        /// raising Focused only when the platform focuses the control.
        /// </summary>
        public bool Focus()
        {
            if (!IsEnabled) return false;
            if (IsFocused) return true;
            SetValue(IsFocusedPropertyKey, true);
            Focused?.Invoke(this, new FocusEventArgs(this, true));
            return true;
        }

        /// <summary>
        /// Unfocus clears the flag directly in this stub, where Xamarin.Forms asks the renderer to
        /// give up focus.
        /// </summary>
        public void Unfocus()
        {
            if (!IsFocused) return;
            SetValue(IsFocusedPropertyKey, false);
            Unfocused?.Invoke(this, new FocusEventArgs(this, false));
        }

        /// <summary>
        /// Both batch methods do nothing in this stub. Xamarin.Forms counts nested batches and
        /// raises BatchCommitted when the outermost one is committed.
        /// </summary>
        public void BatchBegin() { }

        public void BatchCommit() { }

        public void Layout(Rectangle bounds)
        {
            SetValue(XPropertyKey, bounds.X);
            SetValue(YPropertyKey, bounds.Y);
            SetSize(bounds.Width, bounds.Height);
        }

        // No layout pass: a view is the size it requested, and nothing where it requested none.
        void RequestChanged() => SetSize(Math.Max(WidthRequest, 0), Math.Max(HeightRequest, 0));

        /// <summary>
        /// In Xamarin.Forms a change of WidthRequest or HeightRequest only invalidates measure, and
        /// the parent's next layout sets the size. Here a request change reaches Width and Height
        /// at once through this method.
        /// </summary>
        void SetSize(double width, double height)
        {
            if (width == Width && height == Height) return;
            SetValue(WidthPropertyKey, width);
            SetValue(HeightPropertyKey, height);
            InvalidateMeasure();
            SizeAllocated(width, height);
        }

        protected void SizeAllocated(double width, double height) => OnSizeAllocated(width, height);

        protected virtual void OnSizeAllocated(double width, double height) => SizeChanged?.Invoke(this, EventArgs.Empty);

        /// <summary>
        /// Constraints and flags are ignored in this stub, and an unset request of -1 counts as 0.
        /// Xamarin.Forms measures the native control, honours the minimum requests and adds Margin
        /// when the flags ask for it.
        /// </summary>
        public virtual SizeRequest Measure(double widthConstraint, double heightConstraint, MeasureFlags flags = MeasureFlags.None) =>
            OnMeasure(widthConstraint, heightConstraint);

        protected virtual SizeRequest OnMeasure(double widthConstraint, double heightConstraint) =>
            new SizeRequest(new Size(Math.Max(WidthRequest, 0), Math.Max(HeightRequest, 0)));

        /// <summary>
        /// Empty here; in Xamarin.Forms this raises MeasureInvalidated so that the parent layout
        /// can measure again.
        /// </summary>
        protected virtual void InvalidateMeasure() { }

        protected internal virtual void ChangeVisualState()
        {
            if (VisualStateManager.HasGroups(this))
                VisualStateManager.GoToState(this, !IsEnabled ? VisualStateManager.CommonStates.Disabled
                    : IsFocused ? VisualStateManager.CommonStates.Focused : VisualStateManager.CommonStates.Normal);
        }
    }

    public class View : VisualElement, IViewController, IGestureController
    {
        public static readonly BindableProperty HorizontalOptionsProperty = BindableProperty.Create(nameof(HorizontalOptions), typeof(LayoutOptions), typeof(View), LayoutOptions.Fill);
        public static readonly BindableProperty VerticalOptionsProperty = BindableProperty.Create(nameof(VerticalOptions), typeof(LayoutOptions), typeof(View), LayoutOptions.Fill);
        public static readonly BindableProperty MarginProperty = BindableProperty.Create(nameof(Margin), typeof(Thickness), typeof(View), default(Thickness));

        readonly ObservableCollection<IGestureRecognizer> _gestures = new ObservableCollection<IGestureRecognizer>();

        public View()
        {
            _gestures.CollectionChanged += (s, e) =>
            {
                foreach (var g in (e.OldItems ?? new object[0]).OfType<Element>()) Disown(g);
                foreach (var g in (e.NewItems ?? new object[0]).OfType<Element>()) Own(g);
            };
        }

        public LayoutOptions HorizontalOptions { get => (LayoutOptions)GetValue(HorizontalOptionsProperty); set => SetValue(HorizontalOptionsProperty, value); }
        public LayoutOptions VerticalOptions { get => (LayoutOptions)GetValue(VerticalOptionsProperty); set => SetValue(VerticalOptionsProperty, value); }
        public Thickness Margin { get => (Thickness)GetValue(MarginProperty); set => SetValue(MarginProperty, value); }
        public IList<IGestureRecognizer> GestureRecognizers => _gestures;
    }

    public interface IViewController : IVisualElementController { }

    public interface IGestureController { }

    // A collection of behaviors or triggers attached to one object.
    public sealed class AttachedCollection<T> : ObservableCollection<T> where T : BindableObject, IAttachedObject
    {
        readonly BindableObject _owner;

        public AttachedCollection(BindableObject owner) => _owner = owner;

        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            item.AttachTo(_owner);
        }

        protected override void RemoveItem(int index)
        {
            var item = this[index];
            base.RemoveItem(index);
            item.DetachFrom(_owner);
        }

        protected override void SetItem(int index, T item)
        {
            RemoveItem(index);
            InsertItem(index, item);
        }

        protected override void ClearItems()
        {
            var items = this.ToList();
            base.ClearItems();
            foreach (var i in items) i.DetachFrom(_owner);
        }
    }

    public interface IAttachedObject
    {
        void AttachTo(BindableObject bindable);
        void DetachFrom(BindableObject bindable);
    }

    public abstract class Effect
    {
        internal Effect() { }

        public Element Element { get; internal set; }
        public bool IsAttached { get; private set; }
        public string ResolveId { get; internal set; }

        // The effect a loaded assembly exports under the name ("group.id"), else one that does nothing.
        public static Effect Resolve(string name)
        {
            var type = AppDomain.CurrentDomain.GetAssemblies()
                .Select(a => (Group: a.GetCustomAttributes(typeof(ResolutionGroupNameAttribute), false).Cast<ResolutionGroupNameAttribute>().FirstOrDefault()?.ShortName,
                    Exports: a.GetCustomAttributes(typeof(ExportEffectAttribute), false).Cast<ExportEffectAttribute>()))
                .SelectMany(a => a.Exports.Where(x => $"{a.Group}.{x.Id}" == name))
                .FirstOrDefault()?.EffectType;
            var effect = type == null ? new NullEffect() : (Effect)Activator.CreateInstance(type);
            effect.ResolveId = name;
            return effect;
        }

        protected abstract void OnAttached();
        protected abstract void OnDetached();

        internal void Attach(Element element)
        {
            Element = element;
            IsAttached = true;
            OnAttached();
        }

        internal void Detach()
        {
            OnDetached();
            IsAttached = false;
            Element = null;
        }

        sealed class NullEffect : Effect
        {
            protected override void OnAttached() { }
            protected override void OnDetached() { }
        }
    }

    public class RoutingEffect : Effect
    {
        /// <summary>
        /// Only the id is stored here. Xamarin.Forms resolves the effect exported under that id and
        /// passes attach and detach on to it, so routing effects in this stub do nothing.
        /// </summary>
        protected RoutingEffect(string effectId) => ResolveId = effectId;

        protected override void OnAttached() { }

        protected override void OnDetached() { }
    }

    public abstract class PlatformEffect<TContainer, TControl> : Effect where TContainer : class where TControl : class
    {
        public TContainer Container { get; set; }
        public TControl Control { get; set; }

        protected virtual void OnElementPropertyChanged(System.ComponentModel.PropertyChangedEventArgs args) { }
    }

    [AttributeUsage(AttributeTargets.Assembly)]
    public class ResolutionGroupNameAttribute : Attribute
    {
        public ResolutionGroupNameAttribute(string name) => ShortName = name;

        public string ShortName { get; }
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public class ExportEffectAttribute : Attribute
    {
        public ExportEffectAttribute(Type effectType, string uniqueName)
        {
            EffectType = effectType;
            Id = uniqueName;
        }

        public Type EffectType { get; }
        public string Id { get; }
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public abstract class HandlerAttribute : Attribute
    {
        protected HandlerAttribute(Type handler, Type target)
        {
            HandlerType = handler;
            TargetType = target;
        }

        public Type HandlerType { get; }
        public Type TargetType { get; }
    }

    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target) { }
    }
}

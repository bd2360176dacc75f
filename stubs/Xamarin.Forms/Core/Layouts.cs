// Stand-in for Xamarin.Forms: layouts and content containers; every child is a logical child (what the device walks).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Xamarin.Forms
{
    public interface ILayout
    {
        event EventHandler LayoutChanged;
    }

    public interface ILayoutController
    {
        IReadOnlyList<Element> Children { get; }
    }

    public interface IViewContainer<T> where T : VisualElement
    {
        IList<T> Children { get; }
    }

    public interface IPaddingElement
    {
        Thickness Padding { get; }
    }

    // Children that are parented to their owner and kept among its logical children.
    public class ChildList<T> : Collection<T>, INotifyCollectionChanged where T : Element
    {
        readonly Element _owner;
        readonly Action<T> _added, _removed;

        internal ChildList(Element owner, Action<T> added = null, Action<T> removed = null)
        {
            _owner = owner;
            _added = added;
            _removed = removed;
        }

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        protected override void InsertItem(int index, T item)
        {
            if (item == null) throw new ArgumentNullException(nameof(item));
            base.InsertItem(index, item);
            _owner.AddLogicalChild(item, LogicalIndex(index));
            _added?.Invoke(item);
            CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item, index));
        }

        int LogicalIndex(int index)
        {
            if (index + 1 >= Count) return -1;
            var next = this[index + 1];
            var logical = _owner.InternalLogical;
            for (var i = 0; i < logical.Count; i++) if (logical[i] == next) return i;
            return -1;
        }

        protected override void RemoveItem(int index)
        {
            var item = this[index];
            base.RemoveItem(index);
            _owner.RemoveLogicalChild(item);
            _removed?.Invoke(item);
            CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, item, index));
        }

        protected override void SetItem(int index, T item)
        {
            RemoveItem(index);
            InsertItem(index, item);
        }

        protected override void ClearItems()
        {
            foreach (var i in this.ToList()) Remove(i);
        }
    }

    public abstract class Layout : View, ILayout, ILayoutController, IPaddingElement
    {
        public static readonly BindableProperty IsClippedToBoundsProperty = BindableProperty.Create(nameof(IsClippedToBounds), typeof(bool), typeof(Layout), false);
        public static readonly BindableProperty PaddingProperty = BindableProperty.Create(nameof(Padding), typeof(Thickness), typeof(Layout), default(Thickness));

        public event EventHandler LayoutChanged;

        public bool IsClippedToBounds { get => (bool)GetValue(IsClippedToBoundsProperty); set => SetValue(IsClippedToBoundsProperty, value); }
        public Thickness Padding { get => (Thickness)GetValue(PaddingProperty); set => SetValue(PaddingProperty, value); }
        public IReadOnlyList<Element> Children => InternalLogical.ToList();
        IReadOnlyList<Element> ILayoutController.Children => Children;

        /// <summary>
        /// In this stub ForceLayout only raises LayoutChanged. Nothing is measured or arranged, and
        /// LayoutChildren is not called. In Xamarin.Forms, ForceLayout runs a layout pass over the
        /// element's current size.
        /// </summary>
        public void ForceLayout() => LayoutChanged?.Invoke(this, EventArgs.Empty);

        /// <summary>
        /// Here LayoutChildren is an empty virtual that nothing in this stub calls. In
        /// Xamarin.Forms it is abstract on Layout, and the layout pass calls it to position the
        /// children.
        /// </summary>
        protected virtual void LayoutChildren(double x, double y, double width, double height) { }

        protected virtual void InvalidateLayout() => ForceLayout();

        protected void UpdateChildrenLayout() => ForceLayout();
    }

    [ContentProperty(nameof(Children))]
    public abstract class Layout<T> : Layout, IViewContainer<T> where T : View
    {
        readonly ChildList<T> _children;

        protected Layout() => _children = CreateChildren();

        internal virtual ChildList<T> CreateChildren() => new ChildList<T>(this, c => OnAdded(c), c => OnRemoved(c));

        public new IList<T> Children => _children;

        protected virtual void OnAdded(T view) { }

        protected virtual void OnRemoved(T view) { }
    }

    public class StackLayout : Layout<View>
    {
        public static readonly BindableProperty OrientationProperty = BindableProperty.Create(nameof(Orientation), typeof(StackOrientation), typeof(StackLayout), StackOrientation.Vertical);
        public static readonly BindableProperty SpacingProperty = BindableProperty.Create(nameof(Spacing), typeof(double), typeof(StackLayout), 6d);

        public StackOrientation Orientation { get => (StackOrientation)GetValue(OrientationProperty); set => SetValue(OrientationProperty, value); }
        public double Spacing { get => (double)GetValue(SpacingProperty); set => SetValue(SpacingProperty, value); }
    }

    public class Grid : Layout<View>, IGridController
    {
        public static readonly BindableProperty RowProperty = BindableProperty.CreateAttached("Row", typeof(int), typeof(Grid), 0, validateValue: (b, v) => (int)v >= 0);
        public static readonly BindableProperty RowSpanProperty = BindableProperty.CreateAttached("RowSpan", typeof(int), typeof(Grid), 1, validateValue: (b, v) => (int)v >= 1);
        public static readonly BindableProperty ColumnProperty = BindableProperty.CreateAttached("Column", typeof(int), typeof(Grid), 0, validateValue: (b, v) => (int)v >= 0);
        public static readonly BindableProperty ColumnSpanProperty = BindableProperty.CreateAttached("ColumnSpan", typeof(int), typeof(Grid), 1, validateValue: (b, v) => (int)v >= 1);
        public static readonly BindableProperty RowSpacingProperty = BindableProperty.Create(nameof(RowSpacing), typeof(double), typeof(Grid), 6d);
        public static readonly BindableProperty ColumnSpacingProperty = BindableProperty.Create(nameof(ColumnSpacing), typeof(double), typeof(Grid), 6d);
        public static readonly BindableProperty ColumnDefinitionsProperty = BindableProperty.Create(nameof(ColumnDefinitions), typeof(ColumnDefinitionCollection), typeof(Grid), null,
            defaultValueCreator: b => new ColumnDefinitionCollection());
        public static readonly BindableProperty RowDefinitionsProperty = BindableProperty.Create(nameof(RowDefinitions), typeof(RowDefinitionCollection), typeof(Grid), null,
            defaultValueCreator: b => new RowDefinitionCollection());

        public new IGridList<View> Children => (IGridList<View>)base.Children;

        internal override ChildList<View> CreateChildren() => new GridChildren(this);

        [TypeConverter(typeof(ColumnDefinitionCollectionTypeConverter))]
        public ColumnDefinitionCollection ColumnDefinitions { get => (ColumnDefinitionCollection)GetValue(ColumnDefinitionsProperty); set => SetValue(ColumnDefinitionsProperty, value); }
        [TypeConverter(typeof(RowDefinitionCollectionTypeConverter))]
        public RowDefinitionCollection RowDefinitions { get => (RowDefinitionCollection)GetValue(RowDefinitionsProperty); set => SetValue(RowDefinitionsProperty, value); }
        public double RowSpacing { get => (double)GetValue(RowSpacingProperty); set => SetValue(RowSpacingProperty, value); }
        public double ColumnSpacing { get => (double)GetValue(ColumnSpacingProperty); set => SetValue(ColumnSpacingProperty, value); }

        public static int GetColumn(BindableObject bindable) => (int)bindable.GetValue(ColumnProperty);
        public static int GetColumnSpan(BindableObject bindable) => (int)bindable.GetValue(ColumnSpanProperty);
        public static int GetRow(BindableObject bindable) => (int)bindable.GetValue(RowProperty);
        public static int GetRowSpan(BindableObject bindable) => (int)bindable.GetValue(RowSpanProperty);
        public static void SetColumn(BindableObject bindable, int value) => bindable.SetValue(ColumnProperty, value);
        public static void SetColumnSpan(BindableObject bindable, int value) => bindable.SetValue(ColumnSpanProperty, value);
        public static void SetRow(BindableObject bindable, int value) => bindable.SetValue(RowProperty, value);
        public static void SetRowSpan(BindableObject bindable, int value) => bindable.SetValue(RowSpanProperty, value);

        public interface IGridList<T> : IList<T> where T : View
        {
            void Add(View view, int left, int top);
            void Add(View view, int left, int right, int top, int bottom);
            void AddHorizontal(IEnumerable<View> views);
            void AddHorizontal(View view);
            void AddVertical(IEnumerable<View> views);
            void AddVertical(View view);
        }

        sealed class GridChildren : ChildList<View>, IGridList<View>
        {
            public GridChildren(Grid owner) : base(owner) { }

            public void Add(View view, int left, int top)
            {
                SetRow(view, top);
                SetColumn(view, left);
                Add(view);
            }

            /// <summary>
            /// Xamarin.Forms throws ArgumentOutOfRangeException here for a negative left or top, or
            /// when right is not greater than left or bottom is not greater than top. This stub
            /// makes none of those checks and turns a zero or negative span into 1, so Add(v, 2, 2,
            /// 0, 0) places v at column 2, row 0 with both spans set to 1.
            /// </summary>
            public void Add(View view, int left, int right, int top, int bottom)
            {
                SetRow(view, top);
                SetColumn(view, left);
                SetRowSpan(view, Math.Max(1, bottom - top));
                SetColumnSpan(view, Math.Max(1, right - left));
                Add(view);
            }

            public void AddHorizontal(IEnumerable<View> views) { foreach (var v in views) AddHorizontal(v); }

            public void AddHorizontal(View view) => Add(view, this.Select(c => GetColumn(c) + GetColumnSpan(c)).DefaultIfEmpty(0).Max(), 0);

            public void AddVertical(IEnumerable<View> views) { foreach (var v in views) AddVertical(v); }

            public void AddVertical(View view) => Add(view, 0, this.Select(c => GetRow(c) + GetRowSpan(c)).DefaultIfEmpty(0).Max());
        }
    }

    public interface IGridController { }

    public interface IDefinition { }

    public sealed class RowDefinition : BindableObject, IDefinition
    {
        public static readonly BindableProperty HeightProperty = BindableProperty.Create(nameof(Height), typeof(GridLength), typeof(RowDefinition), GridLength.Star);

        public RowDefinition() { }

        public RowDefinition(GridLength height) => Height = height;

        [TypeConverter(typeof(GridLengthTypeConverter))]
        public GridLength Height { get => (GridLength)GetValue(HeightProperty); set => SetValue(HeightProperty, value); }
    }

    public sealed class ColumnDefinition : BindableObject, IDefinition
    {
        public static readonly BindableProperty WidthProperty = BindableProperty.Create(nameof(Width), typeof(GridLength), typeof(ColumnDefinition), GridLength.Star);

        public ColumnDefinition() { }

        public ColumnDefinition(GridLength width) => Width = width;

        [TypeConverter(typeof(GridLengthTypeConverter))]
        public GridLength Width { get => (GridLength)GetValue(WidthProperty); set => SetValue(WidthProperty, value); }
    }

    public class DefinitionCollection<T> : ObservableCollection<T> where T : IDefinition
    {
        internal DefinitionCollection() { }

        internal DefinitionCollection(IEnumerable<T> items) : base(items) { }
    }

    public sealed class RowDefinitionCollection : DefinitionCollection<RowDefinition>
    {
        public RowDefinitionCollection() { }

        public RowDefinitionCollection(params RowDefinition[] definitions) : base(definitions) { }
    }

    public sealed class ColumnDefinitionCollection : DefinitionCollection<ColumnDefinition>
    {
        public ColumnDefinitionCollection() { }

        public ColumnDefinitionCollection(params ColumnDefinition[] definitions) : base(definitions) { }
    }

    public class RowDefinitionCollectionTypeConverter : TypeConverter
    {
        public override object ConvertFromInvariantString(string value) =>
            new RowDefinitionCollection(GridLengthTypeConverter.ParseList(value).Select(g => new RowDefinition(g)).ToArray());
    }

    public class ColumnDefinitionCollectionTypeConverter : TypeConverter
    {
        public override object ConvertFromInvariantString(string value) =>
            new ColumnDefinitionCollection(GridLengthTypeConverter.ParseList(value).Select(g => new ColumnDefinition(g)).ToArray());
    }

    public class RelativeLayout : Layout<View>
    {
        public static readonly BindableProperty XConstraintProperty = BindableProperty.CreateAttached("XConstraint", typeof(Constraint), typeof(RelativeLayout), null);
        public static readonly BindableProperty YConstraintProperty = BindableProperty.CreateAttached("YConstraint", typeof(Constraint), typeof(RelativeLayout), null);
        public static readonly BindableProperty WidthConstraintProperty = BindableProperty.CreateAttached("WidthConstraint", typeof(Constraint), typeof(RelativeLayout), null);
        public static readonly BindableProperty HeightConstraintProperty = BindableProperty.CreateAttached("HeightConstraint", typeof(Constraint), typeof(RelativeLayout), null);

        public new IRelativeList<View> Children => (IRelativeList<View>)base.Children;

        internal override ChildList<View> CreateChildren() => new RelativeChildren(this);

        public static void SetXConstraint(BindableObject bindable, Constraint value) => bindable.SetValue(XConstraintProperty, value);
        public static void SetYConstraint(BindableObject bindable, Constraint value) => bindable.SetValue(YConstraintProperty, value);
        public static void SetWidthConstraint(BindableObject bindable, Constraint value) => bindable.SetValue(WidthConstraintProperty, value);
        public static void SetHeightConstraint(BindableObject bindable, Constraint value) => bindable.SetValue(HeightConstraintProperty, value);

        public interface IRelativeList<T> : IList<T> where T : View
        {
            void Add(T view, Constraint xConstraint = null, Constraint yConstraint = null, Constraint widthConstraint = null, Constraint heightConstraint = null);
        }

        sealed class RelativeChildren : ChildList<View>, IRelativeList<View>
        {
            public RelativeChildren(RelativeLayout owner) : base(owner) { }

            public void Add(View view, Constraint xConstraint = null, Constraint yConstraint = null, Constraint widthConstraint = null, Constraint heightConstraint = null)
            {
                SetXConstraint(view, xConstraint);
                SetYConstraint(view, yConstraint);
                SetWidthConstraint(view, widthConstraint);
                SetHeightConstraint(view, heightConstraint);
                base.Add(view);
            }
        }
    }

    /// <summary>
    /// Nothing in this stub ever evaluates the stored measure function, so RelativeLayout children
    /// get no position or size from their constraints. In Xamarin.Forms the layout pass computes
    /// them from these functions.
    /// </summary>
    public sealed class Constraint
    {
        Func<RelativeLayout, double> _measure;

        public static Constraint Constant(double size) => new Constraint { _measure = p => size };
        public static Constraint RelativeToParent(Func<RelativeLayout, double> measure) => new Constraint { _measure = measure };
        public static Constraint RelativeToView(View view, Func<RelativeLayout, View, double> measure) => new Constraint { _measure = p => measure(p, view) };
    }

    public class TemplatedView : Layout, IControlTemplated
    {
        public static readonly BindableProperty ControlTemplateProperty = BindableProperty.Create(nameof(ControlTemplate), typeof(ControlTemplate), typeof(TemplatedView), null,
            propertyChanged: (b, o, n) => ((TemplatedView)b).ApplyTemplate());

        View _templateRoot;

        public ControlTemplate ControlTemplate { get => (ControlTemplate)GetValue(ControlTemplateProperty); set => SetValue(ControlTemplateProperty, value); }

        protected virtual void OnApplyTemplate() { }

        protected object GetTemplateChild(string name) => _templateRoot?.FindByName(name);

        internal virtual View UntemplatedContent => null;

        internal void ApplyTemplate()
        {
            if (_templateRoot != null) RemoveLogicalChild(_templateRoot);
            _templateRoot = null;
            var content = UntemplatedContent;
            if (ControlTemplate == null)
            {
                if (content != null && content.Parent != this) { ClearLogicalChildren(); AddLogicalChild(content); }
                OnApplyTemplate();
                return;
            }
            if (content != null && content.Parent == this) RemoveLogicalChild(content);
            _templateRoot = ControlTemplate.CreateContent() as View;
            if (_templateRoot != null)
            {
                Walk(_templateRoot, e => e.TemplatedParent = this);
                AddLogicalChild(_templateRoot);
                foreach (var presenter in Descendants(_templateRoot).OfType<ContentPresenter>()) presenter.Content = content;
            }
            OnApplyTemplate();
        }

        static IEnumerable<Element> Descendants(Element e) => new[] { e }.Concat(e.InternalLogical.SelectMany(Descendants));
    }

    public interface IControlTemplated { }

    [ContentProperty(nameof(Content))]
    public class ContentView : TemplatedView
    {
        public static readonly BindableProperty ContentProperty = BindableProperty.Create(nameof(Content), typeof(View), typeof(ContentView), null,
            propertyChanged: (b, o, n) => ((ContentView)b).ContentChanged((View)o, (View)n));

        public View Content { get => (View)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }

        internal override View UntemplatedContent => Content;

        void ContentChanged(View old, View value)
        {
            if (old != null && old.Parent == this) RemoveLogicalChild(old);
            if (ControlTemplate == null) { if (value != null) AddLogicalChild(value); }
            else ApplyTemplate();
        }
    }

    /// <summary>
    /// In Xamarin.Forms a ContentPresenter binds its own Content to the templated parent's Content
    /// through a TemplateBinding. This stub sets up no binding; a presenter only gets content when
    /// TemplatedView.ApplyTemplate assigns it while the template is built.
    /// </summary>
    [ContentProperty(nameof(Content))]
    public class ContentPresenter : Layout
    {
        public static readonly BindableProperty ContentProperty = BindableProperty.Create(nameof(Content), typeof(View), typeof(ContentPresenter), null,
            propertyChanged: (b, o, n) =>
            {
                var p = (ContentPresenter)b;
                if (o is View old && old.Parent == p) p.RemoveLogicalChild(old);
                if (n is View v) p.AddLogicalChild(v);
            });

        public View Content { get => (View)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }
    }

    public class ScrolledEventArgs : EventArgs
    {
        public ScrolledEventArgs(double x, double y)
        {
            ScrollX = x;
            ScrollY = y;
        }

        public double ScrollX { get; }
        public double ScrollY { get; }
    }

    [ContentProperty(nameof(Content))]
    public class ScrollView : Layout
    {
        public static readonly BindableProperty ContentProperty = BindableProperty.Create(nameof(Content), typeof(View), typeof(ScrollView), null,
            propertyChanged: (b, o, n) =>
            {
                var s = (ScrollView)b;
                if (o is View old) s.RemoveLogicalChild(old);
                if (n is View v) s.AddLogicalChild(v);
            });
        public static readonly BindableProperty OrientationProperty = BindableProperty.Create(nameof(Orientation), typeof(ScrollOrientation), typeof(ScrollView), ScrollOrientation.Vertical);
        static readonly BindablePropertyKey ScrollXPropertyKey = BindableProperty.CreateReadOnly(nameof(ScrollX), typeof(double), typeof(ScrollView), 0d);
        static readonly BindablePropertyKey ScrollYPropertyKey = BindableProperty.CreateReadOnly(nameof(ScrollY), typeof(double), typeof(ScrollView), 0d);
        public static readonly BindableProperty ScrollXProperty = ScrollXPropertyKey.BindableProperty;
        public static readonly BindableProperty ScrollYProperty = ScrollYPropertyKey.BindableProperty;
        public static readonly BindableProperty HorizontalScrollBarVisibilityProperty = BindableProperty.Create(nameof(HorizontalScrollBarVisibility), typeof(ScrollBarVisibility), typeof(ScrollView), ScrollBarVisibility.Default);
        public static readonly BindableProperty VerticalScrollBarVisibilityProperty = BindableProperty.Create(nameof(VerticalScrollBarVisibility), typeof(ScrollBarVisibility), typeof(ScrollView), ScrollBarVisibility.Default);

        public event EventHandler<ScrolledEventArgs> Scrolled;

        public View Content { get => (View)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }
        public ScrollOrientation Orientation { get => (ScrollOrientation)GetValue(OrientationProperty); set => SetValue(OrientationProperty, value); }
        public double ScrollX => (double)GetValue(ScrollXProperty);
        public double ScrollY => (double)GetValue(ScrollYProperty);
        public ScrollBarVisibility HorizontalScrollBarVisibility { get => (ScrollBarVisibility)GetValue(HorizontalScrollBarVisibilityProperty); set => SetValue(HorizontalScrollBarVisibilityProperty, value); }
        public ScrollBarVisibility VerticalScrollBarVisibility { get => (ScrollBarVisibility)GetValue(VerticalScrollBarVisibilityProperty); set => SetValue(VerticalScrollBarVisibilityProperty, value); }

        /// <summary>
        /// The animated flag is ignored: the position is set at once through SetScrolledPosition,
        /// which raises Scrolled, and a completed task is returned. In Xamarin.Forms the request
        /// goes to the platform, and the task finishes only when the scroll has ended.
        /// </summary>
        public Task ScrollToAsync(double x, double y, bool animated)
        {
            SetScrolledPosition(x, y);
            return Task.CompletedTask;
        }

        /// <summary>
        /// The requested ScrollToPosition is ignored, and the scroll goes to x 0 and the element's
        /// own Y. Y is taken as 0 when the element is not a VisualElement. Xamarin.Forms instead
        /// works out the target from the element's place inside the ScrollView and the requested
        /// position.
        /// </summary>
        public Task ScrollToAsync(Element element, ScrollToPosition position, bool animated) =>
            ScrollToAsync(0, element is VisualElement v ? v.Y : 0, animated);

        // The device reports a scroll; raises Scrolled.
        public void SetScrolledPosition(double x, double y)
        {
            SetValue(ScrollXPropertyKey, x);
            SetValue(ScrollYPropertyKey, y);
            Scrolled?.Invoke(this, new ScrolledEventArgs(x, y));
        }
    }

    public class Frame : ContentView, IBorderElement
    {
        public static readonly BindableProperty BorderColorProperty = BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(Frame), Color.Default);
        [Obsolete("OutlineColorProperty is obsolete. Please use BorderColorProperty instead.")]
        public static readonly BindableProperty OutlineColorProperty = BorderColorProperty;
        public static readonly BindableProperty HasShadowProperty = BindableProperty.Create(nameof(HasShadow), typeof(bool), typeof(Frame), true);
        public static readonly BindableProperty CornerRadiusProperty = BindableProperty.Create(nameof(CornerRadius), typeof(float), typeof(Frame), -1f);

        static readonly object PaddingDefault = new object();

        public Frame() => SetLayerValue(PaddingProperty, ImplicitStyleLayer, PaddingDefault, new Thickness(20), null);

        public Color BorderColor { get => (Color)GetValue(BorderColorProperty); set => SetValue(BorderColorProperty, value); }
        [Obsolete("OutlineColor is obsolete. Please use BorderColor instead.")]
        public Color OutlineColor { get => BorderColor; set => BorderColor = value; }
        public bool HasShadow { get => (bool)GetValue(HasShadowProperty); set => SetValue(HasShadowProperty, value); }
        public float CornerRadius { get => (float)GetValue(CornerRadiusProperty); set => SetValue(CornerRadiusProperty, value); }
    }

    public interface IBorderElement { }

    public class RefreshView : ContentView
    {
        public static readonly BindableProperty IsRefreshingProperty = BindableProperty.Create(nameof(IsRefreshing), typeof(bool), typeof(RefreshView), false, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((RefreshView)b).OnIsRefreshing((bool)n),
            coerceValue: (b, v) => (bool)v && ((RefreshView)b).Command?.CanExecute(((RefreshView)b).CommandParameter) == false ? false : v);
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(RefreshView), null);
        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(RefreshView), null);
        public static readonly BindableProperty RefreshColorProperty = BindableProperty.Create(nameof(RefreshColor), typeof(Color), typeof(RefreshView), Color.Default);

        public event EventHandler Refreshing;

        public bool IsRefreshing { get => (bool)GetValue(IsRefreshingProperty); set => SetValue(IsRefreshingProperty, value); }
        public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
        public object CommandParameter { get => GetValue(CommandParameterProperty); set => SetValue(CommandParameterProperty, value); }
        public Color RefreshColor { get => (Color)GetValue(RefreshColorProperty); set => SetValue(RefreshColorProperty, value); }

        void OnIsRefreshing(bool value)
        {
            if (!value) return;
            Refreshing?.Invoke(this, EventArgs.Empty);
            Command?.Execute(CommandParameter);
        }
    }

    public class SwipeView : ContentView
    {
        public static readonly BindableProperty LeftItemsProperty = ItemsProperty(nameof(LeftItems));
        public static readonly BindableProperty RightItemsProperty = ItemsProperty(nameof(RightItems));

        static BindableProperty ItemsProperty(string name) => BindableProperty.Create(name, typeof(SwipeItems), typeof(SwipeView), null,
            propertyChanged: (b, o, n) =>
            {
                ((SwipeView)b).Disown(o as Element);
                ((SwipeView)b).Own(n as Element);
            }, defaultValueCreator: b =>
            {
                var items = new SwipeItems();
                ((SwipeView)b).Own(items);
                return items;
            });

        public SwipeItems LeftItems { get => (SwipeItems)GetValue(LeftItemsProperty); set => SetValue(LeftItemsProperty, value); }
        public SwipeItems RightItems { get => (SwipeItems)GetValue(RightItemsProperty); set => SetValue(RightItemsProperty, value); }

        /// <summary>
        /// Close does nothing in this stub. In Xamarin.Forms it asks the platform to close an open
        /// swipe, animated or not as requested.
        /// </summary>
        public void Close(bool animated = true) { }
    }

    public interface ISwipeItem
    {
        bool IsVisible { get; set; }
        ICommand Command { get; set; }
        object CommandParameter { get; set; }
        event EventHandler<EventArgs> Invoked;
    }

    [ContentProperty(nameof(Items))]
    public class SwipeItems : Element, IList<ISwipeItem>
    {
        readonly List<ISwipeItem> _items = new List<ISwipeItem>();

        public SwipeItems() { }

        public SwipeItems(IEnumerable<ISwipeItem> swipeItems) { foreach (var i in swipeItems) Add(i); }

        public IList<ISwipeItem> Items => this;
        public ISwipeItem this[int index] { get => _items[index]; set { RemoveAt(index); Insert(index, value); } }
        public int Count => _items.Count;
        public bool IsReadOnly => false;

        public void Add(ISwipeItem item) => Insert(_items.Count, item);

        public void Insert(int index, ISwipeItem item)
        {
            _items.Insert(index, item);
            if (item is Element e) AddLogicalChild(e);
        }

        public bool Remove(ISwipeItem item)
        {
            if (!_items.Remove(item)) return false;
            if (item is Element e) RemoveLogicalChild(e);
            return true;
        }

        public void RemoveAt(int index) => Remove(_items[index]);

        public void Clear() { foreach (var i in _items.ToList()) Remove(i); }

        public bool Contains(ISwipeItem item) => _items.Contains(item);
        public void CopyTo(ISwipeItem[] array, int arrayIndex) => _items.CopyTo(array, arrayIndex);
        public int IndexOf(ISwipeItem item) => _items.IndexOf(item);
        public IEnumerator<ISwipeItem> GetEnumerator() => _items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}

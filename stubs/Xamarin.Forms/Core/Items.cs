// Stand-in for Xamarin.Forms: CollectionView/CarouselView/IndicatorView, ListView and BindableLayout. Item views are made
// eagerly from ItemsSource + ItemTemplate (or a DataTemplateSelector), each with BindingContext = item, as logical children.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Input;

namespace Xamarin.Forms
{
    // Makes the views for the items of a source and keeps them in step with INotifyCollectionChanged.
    internal sealed class ItemsBuilder
    {
        readonly Action _rebuild;
        INotifyCollectionChanged _observed;
        readonly List<INotifyCollectionChanged> _groups = new List<INotifyCollectionChanged>();

        public ItemsBuilder(Action rebuild) => _rebuild = rebuild;

        public void Observe(IEnumerable source, bool grouped)
        {
            if (_observed != null) _observed.CollectionChanged -= Changed;
            foreach (var g in _groups) g.CollectionChanged -= Changed;
            _groups.Clear();
            _observed = source as INotifyCollectionChanged;
            if (_observed != null) _observed.CollectionChanged += Changed;
            if (grouped && source != null)
                foreach (var g in source.OfType<INotifyCollectionChanged>()) { g.CollectionChanged += Changed; _groups.Add(g); }
        }

        void Changed(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (Device.PlatformServices?.IsInvokeRequired == true) Device.BeginInvokeOnMainThread(_rebuild);
            else _rebuild();
        }

        public static View Create(object item, DataTemplate template, BindableObject container)
        {
            while (template is DataTemplateSelector selector) template = selector.SelectTemplate(item, container);
            object content = template == null ? new Label { Text = item?.ToString() } : template.CreateContent();
            var view = content as View ?? (content as ViewCell)?.View ?? new Label { Text = content?.ToString() };
            view.BindingContext = item;
            return view;
        }

        public static View CreateEmpty(object empty, DataTemplate template, BindableObject owner)
        {
            if (template != null) return Create(empty ?? owner.BindingContext, template, owner);
            if (empty is View v) return v;
            return empty == null ? null : new Label { Text = empty.ToString() };
        }
    }

    public interface IItemsLayout : System.ComponentModel.INotifyPropertyChanged { }

    [TypeConverter(typeof(ItemsLayoutTypeConverter))]
    public abstract class ItemsLayout : BindableObject, IItemsLayout
    {
        protected ItemsLayout(ItemsLayoutOrientation orientation) => Orientation = orientation;

        public ItemsLayoutOrientation Orientation { get; }
    }

    public class LinearItemsLayout : ItemsLayout
    {
        public static readonly IItemsLayout Vertical = new LinearItemsLayout(ItemsLayoutOrientation.Vertical);
        public static readonly IItemsLayout Horizontal = new LinearItemsLayout(ItemsLayoutOrientation.Horizontal);

        public static readonly BindableProperty ItemSpacingProperty = BindableProperty.Create(nameof(ItemSpacing), typeof(double), typeof(LinearItemsLayout), 0d);

        public LinearItemsLayout(ItemsLayoutOrientation orientation) : base(orientation) { }

        public double ItemSpacing { get => (double)GetValue(ItemSpacingProperty); set => SetValue(ItemSpacingProperty, value); }
    }

    public class GridItemsLayout : ItemsLayout
    {
        public static readonly BindableProperty SpanProperty = BindableProperty.Create(nameof(Span), typeof(int), typeof(GridItemsLayout), 1);

        public GridItemsLayout(ItemsLayoutOrientation orientation) : base(orientation) { }

        public GridItemsLayout(int span, ItemsLayoutOrientation orientation) : base(orientation) => Span = span;

        public int Span { get => (int)GetValue(SpanProperty); set => SetValue(SpanProperty, value); }
    }

    public class ItemsLayoutTypeConverter : TypeConverter
    {
        public override object ConvertFromInvariantString(string value)
        {
            var parts = value.Split(',');
            var name = parts[0].Trim();
            var span = parts.Length > 1 ? int.Parse(parts[1].Trim()) : 1;
            switch (name)
            {
                case "VerticalList": return LinearItemsLayout.Vertical;
                case "HorizontalList": return LinearItemsLayout.Horizontal;
                case "VerticalGrid": return new GridItemsLayout(span, ItemsLayoutOrientation.Vertical);
                case "HorizontalGrid": return new GridItemsLayout(span, ItemsLayoutOrientation.Horizontal);
            }
            throw new FormatException($"Cannot convert \"{value}\" into IItemsLayout");
        }
    }

    public abstract class ItemsView : View
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(ItemsView), null,
            propertyChanged: (b, o, n) => ((ItemsView)b).SourceChanged());
        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(ItemsView), null,
            propertyChanged: (b, o, n) => ((ItemsView)b).Rebuild());
        public static readonly BindableProperty EmptyViewProperty = BindableProperty.Create(nameof(EmptyView), typeof(object), typeof(ItemsView), null,
            propertyChanged: (b, o, n) => ((ItemsView)b).Rebuild());
        public static readonly BindableProperty EmptyViewTemplateProperty = BindableProperty.Create(nameof(EmptyViewTemplate), typeof(DataTemplate), typeof(ItemsView), null,
            propertyChanged: (b, o, n) => ((ItemsView)b).Rebuild());
        public static readonly BindableProperty RemainingItemsThresholdProperty = BindableProperty.Create(nameof(RemainingItemsThreshold), typeof(int), typeof(ItemsView), -1);
        public static readonly BindableProperty RemainingItemsThresholdReachedCommandProperty = BindableProperty.Create(nameof(RemainingItemsThresholdReachedCommand), typeof(ICommand), typeof(ItemsView), null);
        public static readonly BindableProperty RemainingItemsThresholdReachedCommandParameterProperty = BindableProperty.Create(nameof(RemainingItemsThresholdReachedCommandParameter), typeof(object), typeof(ItemsView), null);
        public static readonly BindableProperty HorizontalScrollBarVisibilityProperty = BindableProperty.Create(nameof(HorizontalScrollBarVisibility), typeof(ScrollBarVisibility), typeof(ItemsView), ScrollBarVisibility.Default);
        public static readonly BindableProperty VerticalScrollBarVisibilityProperty = BindableProperty.Create(nameof(VerticalScrollBarVisibility), typeof(ScrollBarVisibility), typeof(ItemsView), ScrollBarVisibility.Default);
        public static readonly BindableProperty ItemsUpdatingScrollModeProperty = BindableProperty.Create(nameof(ItemsUpdatingScrollMode), typeof(ItemsUpdatingScrollMode), typeof(ItemsView), ItemsUpdatingScrollMode.KeepItemsInView);

        readonly ItemsBuilder _builder;
        readonly List<View> _itemViews = new List<View>();
        bool _building;

        protected ItemsView() => _builder = new ItemsBuilder(Rebuild);

        public event EventHandler RemainingItemsThresholdReached;

        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public DataTemplate ItemTemplate { get => (DataTemplate)GetValue(ItemTemplateProperty); set => SetValue(ItemTemplateProperty, value); }
        public object EmptyView { get => GetValue(EmptyViewProperty); set => SetValue(EmptyViewProperty, value); }
        public DataTemplate EmptyViewTemplate { get => (DataTemplate)GetValue(EmptyViewTemplateProperty); set => SetValue(EmptyViewTemplateProperty, value); }
        public int RemainingItemsThreshold { get => (int)GetValue(RemainingItemsThresholdProperty); set => SetValue(RemainingItemsThresholdProperty, value); }
        public ICommand RemainingItemsThresholdReachedCommand { get => (ICommand)GetValue(RemainingItemsThresholdReachedCommandProperty); set => SetValue(RemainingItemsThresholdReachedCommandProperty, value); }
        public object RemainingItemsThresholdReachedCommandParameter { get => GetValue(RemainingItemsThresholdReachedCommandParameterProperty); set => SetValue(RemainingItemsThresholdReachedCommandParameterProperty, value); }
        public ScrollBarVisibility HorizontalScrollBarVisibility { get => (ScrollBarVisibility)GetValue(HorizontalScrollBarVisibilityProperty); set => SetValue(HorizontalScrollBarVisibilityProperty, value); }
        public ScrollBarVisibility VerticalScrollBarVisibility { get => (ScrollBarVisibility)GetValue(VerticalScrollBarVisibilityProperty); set => SetValue(VerticalScrollBarVisibilityProperty, value); }
        public ItemsUpdatingScrollMode ItemsUpdatingScrollMode { get => (ItemsUpdatingScrollMode)GetValue(ItemsUpdatingScrollModeProperty); set => SetValue(ItemsUpdatingScrollModeProperty, value); }

        // The item views now made, in order (headers and the empty view left out).
        public IReadOnlyList<View> ItemViews => _itemViews.ToList();

        /// <summary>
        /// Both ScrollTo overloads have empty bodies in this stub and scroll nothing; in
        /// Xamarin.Forms they raise the ScrollToRequested event so the platform renderer can scroll
        /// to the index or item.
        /// </summary>
        public void ScrollTo(int index, int groupIndex = -1, ScrollToPosition position = ScrollToPosition.MakeVisible, bool animate = true) { }

        public void ScrollTo(object item, object group = null, ScrollToPosition position = ScrollToPosition.MakeVisible, bool animate = true) { }

        public void SendRemainingItemsThresholdReached()
        {
            RemainingItemsThresholdReached?.Invoke(this, EventArgs.Empty);
            var cmd = RemainingItemsThresholdReachedCommand;
            if (cmd?.CanExecute(RemainingItemsThresholdReachedCommandParameter) == true) cmd.Execute(RemainingItemsThresholdReachedCommandParameter);
        }

        internal virtual bool Grouped => false;

        void SourceChanged()
        {
            _builder.Observe(ItemsSource, Grouped);
            Rebuild();
        }

        internal void Rebuild()
        {
            if (_building) return;
            _building = true;
            try
            {
                foreach (var v in _itemViews) v.UnapplyBindingsDeep();
                ClearLogicalChildren();
                _itemViews.Clear();
                BuildHeader();
                var items = ItemsSource?.Cast<object>().ToList() ?? new List<object>();
                if (items.Count == 0)
                {
                    var empty = ItemsBuilder.CreateEmpty(EmptyView, EmptyViewTemplate, this);
                    if (empty != null) AddLogicalChild(empty);
                }
                foreach (var item in items)
                {
                    if (Grouped) AddGroup(item);
                    else AddItem(item, ItemTemplate);
                }
                BuildFooter();
            }
            finally
            {
                _building = false;
            }
            OnItemsRebuilt();
        }

        internal void AddItem(object item, DataTemplate template)
        {
            var view = ItemsBuilder.Create(item, template, this);
            _itemViews.Add(view);
            AddLogicalChild(view);
        }

        internal virtual void BuildHeader() { }
        internal virtual void BuildFooter() { }
        internal virtual void AddGroup(object group) { }
        internal virtual void OnItemsRebuilt() { }
    }

    public class StructuredItemsView : ItemsView
    {
        public static readonly BindableProperty HeaderProperty = BindableProperty.Create(nameof(Header), typeof(object), typeof(StructuredItemsView), null,
            propertyChanged: (b, o, n) => ((ItemsView)b).Rebuild());
        public static readonly BindableProperty HeaderTemplateProperty = BindableProperty.Create(nameof(HeaderTemplate), typeof(DataTemplate), typeof(StructuredItemsView), null,
            propertyChanged: (b, o, n) => ((ItemsView)b).Rebuild());
        public static readonly BindableProperty FooterProperty = BindableProperty.Create(nameof(Footer), typeof(object), typeof(StructuredItemsView), null,
            propertyChanged: (b, o, n) => ((ItemsView)b).Rebuild());
        public static readonly BindableProperty FooterTemplateProperty = BindableProperty.Create(nameof(FooterTemplate), typeof(DataTemplate), typeof(StructuredItemsView), null,
            propertyChanged: (b, o, n) => ((ItemsView)b).Rebuild());
        public static readonly BindableProperty ItemsLayoutProperty = BindableProperty.Create(nameof(ItemsLayout), typeof(IItemsLayout), typeof(StructuredItemsView), LinearItemsLayout.Vertical);
        public static readonly BindableProperty ItemSizingStrategyProperty = BindableProperty.Create(nameof(ItemSizingStrategy), typeof(ItemSizingStrategy), typeof(StructuredItemsView), ItemSizingStrategy.MeasureAllItems);

        public object Header { get => GetValue(HeaderProperty); set => SetValue(HeaderProperty, value); }
        public DataTemplate HeaderTemplate { get => (DataTemplate)GetValue(HeaderTemplateProperty); set => SetValue(HeaderTemplateProperty, value); }
        public object Footer { get => GetValue(FooterProperty); set => SetValue(FooterProperty, value); }
        public DataTemplate FooterTemplate { get => (DataTemplate)GetValue(FooterTemplateProperty); set => SetValue(FooterTemplateProperty, value); }
        [TypeConverter(typeof(ItemsLayoutTypeConverter))]
        public IItemsLayout ItemsLayout { get => (IItemsLayout)GetValue(ItemsLayoutProperty); set => SetValue(ItemsLayoutProperty, value); }
        public ItemSizingStrategy ItemSizingStrategy { get => (ItemSizingStrategy)GetValue(ItemSizingStrategyProperty); set => SetValue(ItemSizingStrategyProperty, value); }

        internal override void BuildHeader() => AddLogicalChild(ItemsBuilder.CreateEmpty(Header, HeaderTemplate, this));

        internal override void BuildFooter() => AddLogicalChild(ItemsBuilder.CreateEmpty(Footer, FooterTemplate, this));
    }

    public class SelectionChangedEventArgs : EventArgs
    {
        public SelectionChangedEventArgs(IReadOnlyList<object> previousSelection, IReadOnlyList<object> currentSelection)
        {
            PreviousSelection = previousSelection;
            CurrentSelection = currentSelection;
        }

        public IReadOnlyList<object> PreviousSelection { get; }
        public IReadOnlyList<object> CurrentSelection { get; }
    }

    public class SelectableItemsView : StructuredItemsView
    {
        public static readonly BindableProperty SelectionModeProperty = BindableProperty.Create(nameof(SelectionMode), typeof(SelectionMode), typeof(SelectableItemsView), SelectionMode.None);
        public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(SelectableItemsView), null, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((SelectableItemsView)b).SelectionChangedCore(o == null ? new object[0] : new[] { o }, n == null ? new object[0] : new[] { n }));
        /// <summary>
        /// In this stub, only ToggleSelectedItem raises SelectionChanged and runs
        /// SelectionChangedCommand for multiple selection. Adding to or removing from SelectedItems
        /// directly raises neither. In Xamarin.Forms, SelectedItems is an observed selection list,
        /// so each change to it raises SelectionChanged.
        /// </summary>
        public static readonly BindableProperty SelectedItemsProperty = BindableProperty.Create(nameof(SelectedItems), typeof(IList<object>), typeof(SelectableItemsView), null, BindingMode.OneWay,
            defaultValueCreator: b => new List<object>());
        public static readonly BindableProperty SelectionChangedCommandProperty = BindableProperty.Create(nameof(SelectionChangedCommand), typeof(ICommand), typeof(SelectableItemsView), null);
        public static readonly BindableProperty SelectionChangedCommandParameterProperty = BindableProperty.Create(nameof(SelectionChangedCommandParameter), typeof(object), typeof(SelectableItemsView), null);

        public event EventHandler<SelectionChangedEventArgs> SelectionChanged;

        public SelectionMode SelectionMode { get => (SelectionMode)GetValue(SelectionModeProperty); set => SetValue(SelectionModeProperty, value); }
        public object SelectedItem { get => GetValue(SelectedItemProperty); set => SetValue(SelectedItemProperty, value); }
        public IList<object> SelectedItems { get => (IList<object>)GetValue(SelectedItemsProperty); set => SetValue(SelectedItemsProperty, value); }
        public ICommand SelectionChangedCommand { get => (ICommand)GetValue(SelectionChangedCommandProperty); set => SetValue(SelectionChangedCommandProperty, value); }
        public object SelectionChangedCommandParameter { get => GetValue(SelectionChangedCommandParameterProperty); set => SetValue(SelectionChangedCommandParameterProperty, value); }

        // Multiple selection: the device toggles one item.
        public void ToggleSelectedItem(object item)
        {
            var previous = SelectedItems.ToList();
            if (!SelectedItems.Remove(item)) SelectedItems.Add(item);
            SelectionChangedCore(previous, SelectedItems.ToList());
        }

        void SelectionChangedCore(IReadOnlyList<object> previous, IReadOnlyList<object> current)
        {
            var args = new SelectionChangedEventArgs(previous, current);
            OnSelectionChanged(args);
            SelectionChanged?.Invoke(this, args);
            var cmd = SelectionChangedCommand;
            if (cmd?.CanExecute(SelectionChangedCommandParameter) == true) cmd.Execute(SelectionChangedCommandParameter);
            ApplySelectedStates();
        }

        protected virtual void OnSelectionChanged(SelectionChangedEventArgs args) { }

        internal override void OnItemsRebuilt() => ApplySelectedStates();

        void ApplySelectedStates()
        {
            foreach (var v in ItemViews)
            {
                var selected = SelectionMode == SelectionMode.Multiple ? SelectedItems.Contains(v.BindingContext) : Equals(v.BindingContext, SelectedItem) && SelectedItem != null;
                if (selected || VisualStateManager.HasGroups(v))
                    VisualStateManager.GoToState(v, selected ? VisualStateManager.CommonStates.Selected : VisualStateManager.CommonStates.Normal);
            }
        }
    }

    public class GroupableItemsView : SelectableItemsView
    {
        public static readonly BindableProperty IsGroupedProperty = BindableProperty.Create(nameof(IsGrouped), typeof(bool), typeof(GroupableItemsView), false,
            propertyChanged: (b, o, n) => ((ItemsView)b).Rebuild());
        public static readonly BindableProperty GroupHeaderTemplateProperty = BindableProperty.Create(nameof(GroupHeaderTemplate), typeof(DataTemplate), typeof(GroupableItemsView), null,
            propertyChanged: (b, o, n) => ((ItemsView)b).Rebuild());
        public static readonly BindableProperty GroupFooterTemplateProperty = BindableProperty.Create(nameof(GroupFooterTemplate), typeof(DataTemplate), typeof(GroupableItemsView), null,
            propertyChanged: (b, o, n) => ((ItemsView)b).Rebuild());

        public bool IsGrouped { get => (bool)GetValue(IsGroupedProperty); set => SetValue(IsGroupedProperty, value); }
        public DataTemplate GroupHeaderTemplate { get => (DataTemplate)GetValue(GroupHeaderTemplateProperty); set => SetValue(GroupHeaderTemplateProperty, value); }
        public DataTemplate GroupFooterTemplate { get => (DataTemplate)GetValue(GroupFooterTemplateProperty); set => SetValue(GroupFooterTemplateProperty, value); }

        internal override bool Grouped => IsGrouped;

        internal override void AddGroup(object group)
        {
            if (GroupHeaderTemplate != null) AddLogicalChild(ItemsBuilder.Create(group, GroupHeaderTemplate, this));
            if (group is IEnumerable items && !(group is string))
                foreach (var item in items) AddItem(item, ItemTemplate);
            if (GroupFooterTemplate != null) AddLogicalChild(ItemsBuilder.Create(group, GroupFooterTemplate, this));
        }
    }

    public class CollectionView : GroupableItemsView { }

    public class CurrentItemChangedEventArgs : EventArgs
    {
        internal CurrentItemChangedEventArgs(object previousItem, object currentItem)
        {
            PreviousItem = previousItem;
            CurrentItem = currentItem;
        }

        public object PreviousItem { get; }
        public object CurrentItem { get; }
    }

    public class PositionChangedEventArgs : EventArgs
    {
        internal PositionChangedEventArgs(int previousPosition, int currentPosition)
        {
            PreviousPosition = previousPosition;
            CurrentPosition = currentPosition;
        }

        public int PreviousPosition { get; }
        public int CurrentPosition { get; }
    }

    public class CarouselView : ItemsView
    {
        public static readonly BindableProperty CurrentItemProperty = BindableProperty.Create(nameof(CurrentItem), typeof(object), typeof(CarouselView), null, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((CarouselView)b).OnCurrentItem(o, n));
        public static readonly BindableProperty PositionProperty = BindableProperty.Create(nameof(Position), typeof(int), typeof(CarouselView), 0, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((CarouselView)b).OnPosition((int)o, (int)n));
        public static readonly BindableProperty IsSwipeEnabledProperty = BindableProperty.Create(nameof(IsSwipeEnabled), typeof(bool), typeof(CarouselView), true);
        public static readonly BindableProperty ItemsLayoutProperty = BindableProperty.Create(nameof(ItemsLayout), typeof(LinearItemsLayout), typeof(CarouselView), null,
            defaultValueCreator: b => new LinearItemsLayout(ItemsLayoutOrientation.Horizontal));
        public static readonly BindableProperty IndicatorViewProperty = BindableProperty.Create(nameof(IndicatorView), typeof(IndicatorView), typeof(CarouselView), null,
            propertyChanged: (b, o, n) => ((CarouselView)b).LinkIndicator());
        bool _syncing;

        public event EventHandler<CurrentItemChangedEventArgs> CurrentItemChanged;
        public event EventHandler<PositionChangedEventArgs> PositionChanged;

        public object CurrentItem { get => GetValue(CurrentItemProperty); set => SetValue(CurrentItemProperty, value); }
        public int Position { get => (int)GetValue(PositionProperty); set => SetValue(PositionProperty, value); }
        public bool IsSwipeEnabled { get => (bool)GetValue(IsSwipeEnabledProperty); set => SetValue(IsSwipeEnabledProperty, value); }
        [TypeConverter(typeof(ItemsLayoutTypeConverter))]
        public LinearItemsLayout ItemsLayout { get => (LinearItemsLayout)GetValue(ItemsLayoutProperty); set => SetValue(ItemsLayoutProperty, value); }
        public IndicatorView IndicatorView { get => (IndicatorView)GetValue(IndicatorViewProperty); set => SetValue(IndicatorViewProperty, value); }

        List<object> Items => ItemsSource?.Cast<object>().ToList() ?? new List<object>();

        internal override void OnItemsRebuilt()
        {
            var items = Items;
            if (items.Count == 0) return;
            var i = CurrentItem == null ? -1 : items.IndexOf(CurrentItem);
            if (i >= 0) { if (i != Position) Position = i; }
            else if (Position < items.Count) CurrentItem = items[Position];
            else Position = 0;
            LinkIndicator();
        }

        void LinkIndicator()
        {
            var ind = IndicatorView;
            if (ind == null) return;
            ind.Count = Items.Count;
            ind.Position = Position;
        }

        void OnPosition(int old, int value)
        {
            if (!_syncing)
            {
                _syncing = true;
                var items = Items;
                if (value >= 0 && value < items.Count) CurrentItem = items[value];
                _syncing = false;
            }
            if (IndicatorView != null) IndicatorView.Position = value;
            PositionChanged?.Invoke(this, new PositionChangedEventArgs(old, value));
        }

        void OnCurrentItem(object old, object value)
        {
            if (!_syncing)
            {
                _syncing = true;
                var i = Items.IndexOf(value);
                if (i >= 0) Position = i;
                _syncing = false;
            }
            CurrentItemChanged?.Invoke(this, new CurrentItemChangedEventArgs(old, value));
        }
    }

    public class IndicatorView : TemplatedView
    {
        public static readonly BindableProperty PositionProperty = BindableProperty.Create(nameof(Position), typeof(int), typeof(IndicatorView), 0, BindingMode.TwoWay);
        public static readonly BindableProperty CountProperty = BindableProperty.Create(nameof(Count), typeof(int), typeof(IndicatorView), 0);
        public static readonly BindableProperty HideSingleProperty = BindableProperty.Create(nameof(HideSingle), typeof(bool), typeof(IndicatorView), true);
        public static readonly BindableProperty IndicatorColorProperty = BindableProperty.Create(nameof(IndicatorColor), typeof(Color), typeof(IndicatorView), Color.Default);
        public static readonly BindableProperty SelectedIndicatorColorProperty = BindableProperty.Create(nameof(SelectedIndicatorColor), typeof(Color), typeof(IndicatorView), Color.Default);
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(IndicatorView), null,
            propertyChanged: (b, o, n) => ((IndicatorView)b).Count = ((IEnumerable)n)?.Cast<object>().Count() ?? 0);

        public int Position { get => (int)GetValue(PositionProperty); set => SetValue(PositionProperty, value); }
        public int Count { get => (int)GetValue(CountProperty); set => SetValue(CountProperty, value); }
        public bool HideSingle { get => (bool)GetValue(HideSingleProperty); set => SetValue(HideSingleProperty, value); }
        public Color IndicatorColor { get => (Color)GetValue(IndicatorColorProperty); set => SetValue(IndicatorColorProperty, value); }
        public Color SelectedIndicatorColor { get => (Color)GetValue(SelectedIndicatorColorProperty); set => SetValue(SelectedIndicatorColorProperty, value); }
        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
    }

    public static class BindableLayout
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.CreateAttached("ItemsSource", typeof(IEnumerable), typeof(Layout<View>), null,
            propertyChanged: (b, o, n) => Controller(b).SourceChanged());
        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.CreateAttached("ItemTemplate", typeof(DataTemplate), typeof(Layout<View>), null,
            propertyChanged: (b, o, n) => Controller(b).Rebuild());
        public static readonly BindableProperty ItemTemplateSelectorProperty = BindableProperty.CreateAttached("ItemTemplateSelector", typeof(DataTemplateSelector), typeof(Layout<View>), null,
            propertyChanged: (b, o, n) => Controller(b).Rebuild());
        public static readonly BindableProperty EmptyViewProperty = BindableProperty.CreateAttached("EmptyView", typeof(object), typeof(Layout<View>), null,
            propertyChanged: (b, o, n) => Controller(b).Rebuild());
        static readonly BindableProperty ControllerProperty = BindableProperty.CreateAttached("BindableLayoutController", typeof(LayoutController), typeof(BindableLayout), null,
            defaultValueCreator: b => new LayoutController((Layout<View>)b));

        public static IEnumerable GetItemsSource(BindableObject b) => (IEnumerable)b.GetValue(ItemsSourceProperty);
        public static void SetItemsSource(BindableObject b, IEnumerable value) => b.SetValue(ItemsSourceProperty, value);
        public static DataTemplate GetItemTemplate(BindableObject b) => (DataTemplate)b.GetValue(ItemTemplateProperty);
        public static void SetItemTemplate(BindableObject b, DataTemplate value) => b.SetValue(ItemTemplateProperty, value);
        public static DataTemplateSelector GetItemTemplateSelector(BindableObject b) => (DataTemplateSelector)b.GetValue(ItemTemplateSelectorProperty);
        public static void SetItemTemplateSelector(BindableObject b, DataTemplateSelector value) => b.SetValue(ItemTemplateSelectorProperty, value);
        public static object GetEmptyView(BindableObject b) => b.GetValue(EmptyViewProperty);
        public static void SetEmptyView(BindableObject b, object value) => b.SetValue(EmptyViewProperty, value);

        static LayoutController Controller(BindableObject b) => (LayoutController)b.GetValue(ControllerProperty);

        sealed class LayoutController
        {
            readonly Layout<View> _layout;
            readonly ItemsBuilder _builder;

            public LayoutController(Layout<View> layout)
            {
                _layout = layout;
                _builder = new ItemsBuilder(Rebuild);
            }

            public void SourceChanged()
            {
                _builder.Observe(GetItemsSource(_layout), false);
                Rebuild();
            }

            public void Rebuild()
            {
                foreach (var v in _layout.Children) v.UnapplyBindingsDeep();
                _layout.Children.Clear();
                var source = GetItemsSource(_layout);
                if (source == null) return;
                var items = source.Cast<object>().ToList();
                var template = GetItemTemplate(_layout) ?? GetItemTemplateSelector(_layout);
                if (items.Count == 0)
                {
                    var empty = ItemsBuilder.CreateEmpty(GetEmptyView(_layout), null, _layout);
                    if (empty != null) _layout.Children.Add(empty);
                }
                foreach (var item in items) _layout.Children.Add(ItemsBuilder.Create(item, template, _layout));
            }
        }
    }

    // ListView: cells from ItemsSource + ItemTemplate; SendItemTapped is the device's tap on a row.
    public abstract class Cell : Element
    {
        public static readonly BindableProperty IsEnabledProperty = BindableProperty.Create(nameof(IsEnabled), typeof(bool), typeof(Cell), true);

        public event EventHandler Tapped;

        public bool IsEnabled { get => (bool)GetValue(IsEnabledProperty); set => SetValue(IsEnabledProperty, value); }
        public double Height { get; set; } = -1;
        public IList<MenuItem> ContextActions { get; } = new List<MenuItem>();

        protected virtual void OnTapped() => Tapped?.Invoke(this, EventArgs.Empty);

        internal void SendTapped() => OnTapped();
    }

    [ContentProperty(nameof(View))]
    public class ViewCell : Cell
    {
        View _view;

        public View View
        {
            get => _view;
            set
            {
                if (_view != null) RemoveLogicalChild(_view);
                _view = value;
                if (value != null) AddLogicalChild(value);
            }
        }
    }

    public class ItemTappedEventArgs : EventArgs
    {
        public ItemTappedEventArgs(object group, object item, int itemIndex)
        {
            Group = group;
            Item = item;
            ItemIndex = itemIndex;
        }

        public object Group { get; }
        public object Item { get; }
        public int ItemIndex { get; }
    }

    public class SelectedItemChangedEventArgs : EventArgs
    {
        public SelectedItemChangedEventArgs(object selectedItem, int selectedItemIndex)
        {
            SelectedItem = selectedItem;
            SelectedItemIndex = selectedItemIndex;
        }

        public object SelectedItem { get; }
        public int SelectedItemIndex { get; }
    }

    public class ListView : View
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(ListView), null,
            propertyChanged: (b, o, n) => ((ListView)b).SourceChanged());
        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(ListView), null,
            propertyChanged: (b, o, n) => ((ListView)b).Rebuild());
        public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(ListView), null, BindingMode.OneWayToSource,
            propertyChanged: (b, o, n) => ((ListView)b).ItemSelected?.Invoke(b, new SelectedItemChangedEventArgs(n, ((ListView)b).IndexOf(n))));
        readonly ItemsBuilder _builder;

        public ListView() => _builder = new ItemsBuilder(Rebuild);

        public event EventHandler<ItemTappedEventArgs> ItemTapped;
        public event EventHandler<SelectedItemChangedEventArgs> ItemSelected;

        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public DataTemplate ItemTemplate { get => (DataTemplate)GetValue(ItemTemplateProperty); set => SetValue(ItemTemplateProperty, value); }
        public object SelectedItem { get => GetValue(SelectedItemProperty); set => SetValue(SelectedItemProperty, value); }

        int IndexOf(object item) => ItemsSource?.Cast<object>().ToList().IndexOf(item) ?? -1;

        public void SendItemTapped(object item)
        {
            SelectedItem = item;
            foreach (var c in InternalLogical.OfType<Cell>().Where(c => Equals(c.BindingContext, item))) c.SendTapped();
            ItemTapped?.Invoke(this, new ItemTappedEventArgs(null, item, IndexOf(item)));
        }

        void SourceChanged()
        {
            _builder.Observe(ItemsSource, false);
            Rebuild();
        }

        void Rebuild()
        {
            foreach (var c in InternalLogical.ToList()) c.UnapplyBindingsDeep();
            ClearLogicalChildren();
            if (ItemsSource == null) return;
            foreach (var item in ItemsSource)
            {
                var template = ItemTemplate;
                while (template is DataTemplateSelector s) template = s.SelectTemplate(item, this);
                // With no ItemTemplate, this stub wraps a Label holding item.ToString() in a
                // ViewCell. Xamarin.Forms' ListView instead makes a TextCell whose Text is
                // item.ToString().
                var content = template?.CreateContent() ?? new Label { Text = item?.ToString() };
                var cell = content as Cell ?? new ViewCell { View = content as View };
                cell.BindingContext = item;
                AddLogicalChild(cell);
            }
        }
    }
}

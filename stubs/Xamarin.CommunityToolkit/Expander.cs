// Stand-in for Xamarin.CommunityToolkit: Expander, a header always shown and a content present only while expanded.
using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.UI.Views
{
    public class Expander : StackLayout
    {
        public static readonly BindableProperty HeaderProperty = Create(nameof(Header), typeof(View), null, BindingMode.OneWay, (e, o, n) => e.OnHeaderChanged((View)o, (View)n));
        public static readonly BindableProperty ContentProperty = Create(nameof(Content), typeof(View), null, BindingMode.OneWay, (e, o, n) => e.Arrange());
        public static readonly BindableProperty IsExpandedProperty = Create(nameof(IsExpanded), typeof(bool), false, BindingMode.TwoWay, (e, o, n) => e.Arrange());
        public static readonly BindableProperty CommandProperty = Create(nameof(Command), typeof(ICommand), null, BindingMode.OneWay, null);
        public static readonly BindableProperty CommandParameterProperty = Create(nameof(CommandParameter), typeof(object), null, BindingMode.OneWay, null);

        static BindableProperty Create(string name, Type type, object defaultValue, BindingMode mode, Action<Expander, object, object> changed) =>
            BindableProperty.Create(name, type, typeof(Expander), defaultValue, mode,
                propertyChanged: changed == null ? null : (b, o, n) => changed((Expander)b, o, n));

        readonly TapGestureRecognizer _headerTap = new TapGestureRecognizer();

        public Expander()
        {
            Spacing = 0;
            _headerTap.Tapped += (s, e) => OnHeaderTapped();
        }

        public View Header { get => (View)GetValue(HeaderProperty); set => SetValue(HeaderProperty, value); }
        public View Content { get => (View)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }
        public bool IsExpanded { get => (bool)GetValue(IsExpandedProperty); set => SetValue(IsExpandedProperty, value); }
        public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
        public object CommandParameter { get => GetValue(CommandParameterProperty); set => SetValue(CommandParameterProperty, value); }

        public event EventHandler Tapped;

        void OnHeaderChanged(View oldHeader, View newHeader)
        {
            oldHeader?.GestureRecognizers.Remove(_headerTap);
            newHeader?.GestureRecognizers.Add(_headerTap);
            Arrange();
        }

        // A tap on the header toggles the content, then runs Command and raises Tapped.
        void OnHeaderTapped()
        {
            IsExpanded = !IsExpanded;
            if (Command?.CanExecute(CommandParameter) == true) Command.Execute(CommandParameter);
            Tapped?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Collapsing takes the content out of Children at once, and expanding puts it back at the
        /// end, with no animation. The toolkit's Expander animates the content's height over
        /// ExpandAnimationLength instead.
        /// </summary>
        void Arrange()
        {
            var header = Header;
            var content = IsExpanded ? Content : null;
            for (var i = Children.Count - 1; i >= 0; i--)
                if (Children[i] != header && Children[i] != content) Children.RemoveAt(i);
            if (header != null && !Children.Contains(header)) Children.Insert(0, header);
            if (content != null && !Children.Contains(content)) Children.Add(content);
        }
    }
}

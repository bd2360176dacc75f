/*
 * Builds a three-column row in code: a stretching title, a right-aligned subtitle and an arrow
 * image that starts hidden. Each bindable property has a change callback that copies the new value
 * straight onto its child label, image or tap recognizer, so the children themselves carry no
 * bindings.
 */
using System.Windows.Input;
using TelnoZa.CoreResources;
using Xamarin.Forms;

namespace TelnoZa.Views.Controls
{
    /// <summary>
    /// A tappable settings row: Title on the left, SubTitle and an optional arrow on the right; a tap runs TapCommand.
    /// </summary>
    public class LabelStack : Grid
    {
        #region Properties
        /// <summary>
        /// The callbacks run only on a change, so the defaults (null, false) leave the children as
        /// the constructor built them.
        /// </summary>
        public static readonly BindableProperty TitleProperty = BindableProperty.Create(nameof(Title),
            typeof(string), typeof(LabelStack), null, propertyChanged: (b, o, n) => ((LabelStack)b)._titleLabel.Text = (string)n);

        public static readonly BindableProperty SubTitleProperty = BindableProperty.Create(nameof(SubTitle),
            typeof(string), typeof(LabelStack), null, propertyChanged: (b, o, n) => ((LabelStack)b)._subTitleLabel.Text = (string)n);

        public static readonly BindableProperty ShowArrowProperty = BindableProperty.Create(nameof(ShowArrow),
            typeof(bool), typeof(LabelStack), false, propertyChanged: (b, o, n) => ((LabelStack)b)._arrow.IsVisible = (bool)n);

        public static readonly BindableProperty TapCommandProperty = BindableProperty.Create(nameof(TapCommand),
            typeof(ICommand), typeof(LabelStack), null, propertyChanged: (b, o, n) => ((LabelStack)b)._tap.Command = (ICommand)n);

        /// <summary>
        /// Goes to the recognizer as it is. The order of setting this and TapCommand does not
        /// matter, since each writes its own recognizer property.
        /// </summary>
        public static readonly BindableProperty TapCommandParameterProperty = BindableProperty.Create(nameof(TapCommandParameter),
            typeof(object), typeof(LabelStack), null, propertyChanged: (b, o, n) => ((LabelStack)b)._tap.CommandParameter = n);

        public string Title
        {
            get => (string)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }

        public string SubTitle
        {
            get => (string)GetValue(SubTitleProperty);
            set => SetValue(SubTitleProperty, value);
        }

        public bool ShowArrow
        {
            get => (bool)GetValue(ShowArrowProperty);
            set => SetValue(ShowArrowProperty, value);
        }

        public ICommand TapCommand
        {
            get => (ICommand)GetValue(TapCommandProperty);
            set => SetValue(TapCommandProperty, value);
        }

        public object TapCommandParameter
        {
            get => GetValue(TapCommandParameterProperty);
            set => SetValue(TapCommandParameterProperty, value);
        }
        #endregion

        /// <summary>
        /// Assigned in the constructor, before any SetValue can fire a callback on this instance,
        /// so the callbacks never see them null.
        /// </summary>
        private readonly Label _titleLabel;
        private readonly Label _subTitleLabel;
        private readonly Image _arrow;
        private readonly TapGestureRecognizer _tap;

        public LabelStack()
        {
            Padding = new Thickness(20, 0);
            ColumnSpacing = 10;
            // The color and styles are read once, here. If the application resources are not
            // loaded yet, the row gets white and null styles, and later resource changes do not
            // reach it.
            BackgroundColor = Res.PrimaryColor;
            // The star column takes the remaining width, so the title truncates at its tail while
            // the subtitle and arrow keep their natural size.
            ColumnDefinitions = new ColumnDefinitionCollection
            {
                new ColumnDefinition { Width = GridLength.Star },
                new ColumnDefinition { Width = GridLength.Auto },
                new ColumnDefinition { Width = GridLength.Auto },
            };

            _titleLabel = new Label
            {
                Style = Res.GetRes<Style>("PrimaryLabelStyle"),
                FontSize = 16,
                VerticalOptions = LayoutOptions.Center,
                LineBreakMode = LineBreakMode.TailTruncation,
            };
            _subTitleLabel = new Label
            {
                Style = Res.GetRes<Style>("DescriptionLabelStyle"),
                FontSize = 14,
                VerticalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.End,
            };
            _arrow = new Image
            {
                Source = "ic_navigate_next_black",
                HeightRequest = 20,
                VerticalOptions = LayoutOptions.Center,
                Aspect = Aspect.AspectFit,
                IsVisible = false,
            };
            Children.Add(_titleLabel, 0, 0);
            Children.Add(_subTitleLabel, 1, 0);
            Children.Add(_arrow, 2, 0);

            // The recognizer sits on the whole grid, so a tap anywhere in the row, padding
            // included, runs TapCommand.
            _tap = new TapGestureRecognizer();
            GestureRecognizers.Add(_tap);
        }
    }
}

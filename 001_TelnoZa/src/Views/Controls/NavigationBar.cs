/*
 * Builds a two-row navigation bar: a 44-unit row with optional left and right views around a title
 * area, and a 1-unit row holding a full-width divider line. The side views go straight into grid
 * columns, while the title view sits in a StackLayout inside a RelativeLayout in the middle
 * column. Width or visibility changes on any of these views shift the title horizontally so it is
 * centered across the whole bar. Setting Title creates a styled label on demand, and tapping the
 * title area raises IconClicked.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using TelnoZa.CoreResources;

namespace TelnoZa.Views.Controls
{
    public class NavigationBar : Grid
    {
        View _leftView;
        View _titleView;
        View _rightView;
        RelativeLayout relativeLayout;
        ColumnDefinition left, center, right;
        StackLayout titleStack;
        BoxView line;
        public event EventHandler IconClicked;
        public View LeftView
        {
            get => this._leftView;
            set
            {
                // Any exception while detaching the previous view is swallowed, so the new value
                // is still stored and attached.
                try
                {
                    if (_leftView != null)
                    {
                        _leftView.PropertyChanged -= this.OnTitlePositionCalculate;
                        Children.Remove(_leftView);
                    }
                }
                catch
                {
                }

                this._leftView = value;
                if (_leftView != null)
                {
                    _leftView.PropertyChanged += this.OnTitlePositionCalculate;
                    // Column 1 is the Auto column just after the 5-unit left padding column; row 0
                    // is the 44-unit bar row.
                    Children.Add(_leftView, 1, 0);
                }
            }
        }

        public string Title
        {
            get => (string)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }

        public Color TitleColor
        {
            get => (Color)GetValue(TitleColorProperty);
            set => SetValue(TitleColorProperty, value);
        }

        public Color LineColor
        {
            get => (Color)GetValue(LineColorProperty);
            set => SetValue(LineColorProperty, value);
        }

        /// <summary>
        /// Unlike the side views, the title view goes into titleStack rather than the grid, so it
        /// moves with the stack's TranslationX.
        /// </summary>
        public View TitleView
        {
            get => this._titleView;
            set
            {
                try
                {
                    if (_titleView != null)
                    {
                        _titleView.PropertyChanged -= this.OnTitlePositionCalculate;
                        titleStack.Children.Remove(_titleView);
                    }
                }
                catch
                {
                }

                this._titleView = value;
                if (_titleView != null)
                {
                    _titleView.PropertyChanged += this.OnTitlePositionCalculate;
                    titleStack.Children.Add(_titleView);
                }
            }
        }

        public View RightView
        {
            get => _rightView;
            set
            {
                try
                {
                    if (_rightView != null)
                    {
                        _rightView.PropertyChanged -= this.OnTitlePositionCalculate;
                        Children.Remove(this._rightView);
                    }
                }
                catch
                {
                }

                this._rightView = value;
                if (_rightView != null)
                {
                    _rightView.PropertyChanged += this.OnTitlePositionCalculate;
                    Children.Add(this._rightView, 3, 0);
                }
            }
        }


        /// <summary>
        /// Columns are pad(5) | left(Auto) | center(Star) | right(Auto) | pad(5) with 5 units
        /// between columns; zero row spacing puts the divider directly under the bar.
        /// </summary>
        public NavigationBar()
        {
            titleStack = new StackLayout();
            // The stack itself is watched too, so a change in its width also recenters the title.
            titleStack.PropertyChanged += this.OnTitlePositionCalculate;
            var titleTap = new TapGestureRecognizer();
            // The recognizer sits on the stack, so a tap anywhere in the title area raises
            // IconClicked.
            titleTap.Tapped += (s, e) => IconClicked?.Invoke(this, EventArgs.Empty);
            titleStack.GestureRecognizers.Add(titleTap);

            RowDefinitions = new RowDefinitionCollection
            {
                new RowDefinition { Height = 44 },
                new RowDefinition { Height = 1 }
            };
            left = new ColumnDefinition { Width = GridLength.Auto };
            center = new ColumnDefinition { Width = GridLength.Star };
            right = new ColumnDefinition { Width = GridLength.Auto };
            ColumnDefinitions = new ColumnDefinitionCollection
            {
                new ColumnDefinition { Width = 5 },
                left,
                center,
                right,
                new ColumnDefinition { Width = 5 },
            };
            ColumnSpacing = 5;
            RowSpacing = 0;

            relativeLayout = new RelativeLayout();
            relativeLayout.Children.Add(titleStack, Constraint.Constant(0), Constraint.Constant(0), Constraint.RelativeToParent(p => p.Width), Constraint.RelativeToParent(p => p.Height));
            Children.Add(relativeLayout, 2, 0);

            line = new BoxView()
            {
                BackgroundColor = LineColor
            };
            Children.Add(line, 0, 1);
            Grid.SetColumnSpan(line, 5);
        }

        /// <summary>
        /// Centers the title over the full bar. The left view pushes the middle column right and
        /// the right view pushes it left, so the stack shifts by half their width difference,
        /// capped by the free space beside the title. Example: left 40, right 0, container 200,
        /// title 120 gives a translation of -20 and a cap of 40, so the stack moves 20 left; with a
        /// title of 180 the cap is 10 and the shift is -10.
        /// </summary>
        private void OnTitlePositionCalculate(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Width" || e.PropertyName == "IsVisible")
            {
                // The container is the title view's parent, which is titleStack once the view has
                // been added; with no title view the width is 0.
                var containerWidth = this.TitleView?.Parent is VisualElement containerPlaceHolder ? containerPlaceHolder.Bounds.Width : 0;
                var titleWidth = this.TitleView?.Width ?? 0;
                // Hidden side views count as zero width, so the title recenters when one is
                // toggled off.
                var leftWidth = (this.LeftView?.IsVisible ?? false) ? this.LeftView?.Bounds.Width ?? 0 : 0;
                var rightWidth = (this.RightView?.IsVisible ?? false) ? this.RightView?.Bounds.Width ?? 0 : 0;

                var translation = (rightWidth - leftWidth) / 2;
                var maxWidthTranslation = (containerWidth - titleWidth) / 2;
                var translationX = Math.Abs(translation) > maxWidthTranslation ? maxWidthTranslation * (translation >= 0 ? +1 : -1) : translation;
                this.titleStack.TranslationX = translationX;
            }
        }

        /// <summary>
        /// Takes TitleColor as it is at creation. InputTransparent keeps the label from taking
        /// touches, so taps reach the stack's recognizer.
        /// </summary>
        Label GetTitleLabel()
        {
            return new Label()
            {
                Style = Res.GetRes<Style>("PrimaryBoldLabelStyle"),
                FontSize = 16,
                InputTransparent = true,
                LineBreakMode = LineBreakMode.TailTruncation,
                TextColor = TitleColor,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
        }

        public static BindableProperty TitleProperty = BindableProperty.Create(nameof(Title), typeof(string), typeof(NavigationBar), defaultValue: null, defaultBindingMode: BindingMode.OneWay, propertyChanged: OnTitlePropertyChanged);

        private static void OnTitlePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var obj = bindable as NavigationBar;
            if (obj != null)
            {
                if (obj.TitleView == null)
                    obj.TitleView = obj.GetTitleLabel();
                // If TitleView is a non-Label view, Title changes have no visible effect.
                if (obj.TitleView is Label lbl)
                {
                    lbl.Text = newValue?.ToString() ?? "";
                    obj.ForceLayout();
                }
            }
        }

        public static BindableProperty TitleColorProperty = BindableProperty.Create(nameof(TitleColor), typeof(Color), typeof(NavigationBar), defaultValue: Res.PrimaryDarkColor, defaultBindingMode: BindingMode.OneWay, propertyChanged: OnTitleColorChanged);

        private static void OnTitleColorChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var obj = bindable as NavigationBar;
            if (obj != null)
            {
                // Color applies only to a Label title; a custom TitleView keeps its own colors.
                if (obj.TitleView is Label lbl)
                    lbl.TextColor = (Color)newValue;
            }
        }

        public static BindableProperty LineColorProperty = BindableProperty.Create(nameof(LineColor), typeof(Color), typeof(NavigationBar), defaultValue: Color.Transparent, defaultBindingMode: BindingMode.OneWay, propertyChanged: OnLineColorChanged);

        private static void OnLineColorChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var obj = bindable as NavigationBar;
            if (obj == null)
                return;
            obj.line.BackgroundColor = (Color)newValue;
        }
    }
}

/*
 * A 44-by-44 grid holding a centered 25-high cart image. One tap recognizer is made in the
 * constructor, and each new ClickedCommand value is copied into it by the property-changed
 * callback, so a tap runs whatever command the property currently holds.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace TelnoZa.Views
{
    /// <summary>
    /// The cart icon of a page header; a tap runs ClickedCommand.
    /// </summary>
    public class CartIconView : Grid
    {
        #region Properties
        /// <summary>
        /// The callback hands each new command straight to _tap, so the recognizer, not this view,
        /// checks CanExecute and runs the command. Setting null leaves taps doing nothing.
        /// </summary>
        public static readonly BindableProperty ClickedCommandProperty = BindableProperty.Create(nameof(ClickedCommand),
            typeof(ICommand), typeof(CartIconView), null, propertyChanged: (b, o, n) => ((CartIconView)b)._tap.Command = (ICommand)n);

        public ICommand ClickedCommand
        {
            get => (ICommand)GetValue(ClickedCommandProperty);
            set => SetValue(ClickedCommandProperty, value);
        }
        #endregion

        private readonly TapGestureRecognizer _tap;

        public CartIconView()
        {
            WidthRequest = 44;
            HeightRequest = 44;
            Children.Add(new Image
            {
                Source = "ic_cart",
                HeightRequest = 25,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Aspect = Aspect.AspectFit,
            });

            _tap = new TapGestureRecognizer();
            GestureRecognizers.Add(_tap);
        }
    }
}

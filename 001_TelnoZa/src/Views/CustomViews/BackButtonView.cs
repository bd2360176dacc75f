/*
 * The tap area is the whole 44 by 44 grid, not just the 25-high arrow image centered inside it.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace TelnoZa.Views
{
    /// <summary>
    /// The "back" arrow of a page header: shown while ShowBackButton is true, a tap runs BackCommand.
    /// </summary>
    public class BackButtonView : Grid
    {
        #region Properties
        /// <summary>
        /// The default is true, and the callback runs only on a change, so the view stays visible
        /// until ShowBackButton is set to false. Hiding the view also removes its tap area.
        /// </summary>
        public static readonly BindableProperty ShowBackButtonProperty = BindableProperty.Create(nameof(ShowBackButton),
            typeof(bool), typeof(BackButtonView), true, propertyChanged: (b, o, n) => ((BackButtonView)b).IsVisible = (bool)n);

        /// <summary>
        /// With no BackCommand set, a tap does nothing.
        /// </summary>
        public static readonly BindableProperty BackCommandProperty = BindableProperty.Create(nameof(BackCommand),
            typeof(ICommand), typeof(BackButtonView), null, propertyChanged: (b, o, n) => ((BackButtonView)b)._tap.Command = (ICommand)n);

        public bool ShowBackButton
        {
            get => (bool)GetValue(ShowBackButtonProperty);
            set => SetValue(ShowBackButtonProperty, value);
        }

        public ICommand BackCommand
        {
            get => (ICommand)GetValue(BackCommandProperty);
            set => SetValue(BackCommandProperty, value);
        }
        #endregion

        private readonly TapGestureRecognizer _tap;

        public BackButtonView()
        {
            WidthRequest = 44;
            HeightRequest = 44;
            Children.Add(new Image
            {
                Source = "ic_navigate_before",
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

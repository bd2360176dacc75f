/*
 * A full-size translucent black grid with a white 40-unit activity indicator at its center. The
 * grid starts hidden. Setting IsLoading shows it and starts the spinner, and clearing it hides the
 * grid and stops the spinner, both through the same change callback.
 */
using Xamarin.Forms;

namespace TelnoZa.Views
{
    /// <summary>
    /// A dimmed overlay with a running activity indicator, shown (and blocking touches) while IsLoading is true.
    /// </summary>
    public class LoaderLayout : Grid
    {
        #region Properties
        public static readonly BindableProperty IsLoadingProperty = BindableProperty.Create(nameof(IsLoading),
            typeof(bool), typeof(LoaderLayout), false, propertyChanged: OnIsLoadingChanged);

        public bool IsLoading
        {
            get => (bool)GetValue(IsLoadingProperty);
            set => SetValue(IsLoadingProperty, value);
        }
        #endregion

        private readonly ActivityIndicator _indicator;

        public LoaderLayout()
        {
            IsVisible = false;
            // #80000000 is ARGB: alpha 0x80, about half opaque, over black.
            BackgroundColor = Color.FromHex("#80000000");
            HorizontalOptions = LayoutOptions.Fill;
            VerticalOptions = LayoutOptions.Fill;

            _indicator = new ActivityIndicator
            {
                Color = Color.White,
                HeightRequest = 40,
                WidthRequest = 40,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
            };
            Children.Add(_indicator);
        }

        private static void OnIsLoadingChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var layout = (LoaderLayout)bindable;
            var isLoading = (bool)newValue;
            // Visibility and spinning follow the one flag together, so a hidden overlay never
            // keeps an indicator animating.
            layout.IsVisible = isLoading;
            layout._indicator.IsRunning = isLoading;
        }
    }
}

/*
 * Content page that adds a TitleTextColor property, black by default; its OneTime binding mode
 * means a bound value is read once.
 */
using Xamarin.Forms;

namespace TelnoZa.Views.Controls
{
    public class ExtendedContentPage : ContentPage
    {
        public static BindableProperty TitleTextColorProperty =
            BindableProperty.Create(nameof(TitleTextColor), typeof(Color), typeof(ExtendedContentPage), Color.Black,
                                    BindingMode.OneTime);

        public Color TitleTextColor
        {
            get => (Color)GetValue(TitleTextColorProperty);
            set => SetValue(TitleTextColorProperty, value);
        }
    }
}

/*
 * Exposes a bindable Url and, on iOS only, copies each new non-null value into the WebView's
 * Source; on other platforms this code leaves Source untouched.
 */
using Xamarin.Forms;

namespace TelnoZa.Views.Controls
{
    public class PDFWebView : WebView
    {
        public static readonly BindableProperty UrlProperty = BindableProperty.Create(nameof(Url), typeof(string), typeof(PDFWebView), "", BindingMode.OneWay, propertyChanged: OnUrlChanged);

        public string Url
        {
            get => (string)GetValue(UrlProperty);
            set => SetValue(UrlProperty, value);
        }

        private static void OnUrlChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var obj = bindable as PDFWebView;
            // A null value is ignored, so Source keeps its previous value.
            if (obj == null || newValue == null)
                return;

            if (Device.RuntimePlatform == Device.iOS)
                obj.Source = obj.Url;
        }
    }
}

/*
 * Renders PDFWebView by loading its Url through Google Drive's embedded document viewer. It loads
 * once when the element is attached and again whenever the Url property changes. A null or
 * whitespace Url loads nothing and leaves any page already shown.
 */
using System.ComponentModel;
using Android.Content;
using Android.Net;
using TelnoZa.Views.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(PDFWebView), typeof(TelnoZa.Droid.Renderers.PDFWebView_Droid))]

namespace TelnoZa.Droid.Renderers
{
    public class PDFWebView_Droid : WebViewRenderer
    {
        public PDFWebView_Droid(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<WebView> e)
        {
            base.OnElementChanged(e);
            if (e.NewElement != null)
            {
                var pdfWebView = Element as PDFWebView;
                if (!string.IsNullOrWhiteSpace(pdfWebView.Url))
                {
                    Control.Settings.AllowUniversalAccessFromFileURLs = true;
                    // The PDF address is percent-encoded, so its own "?", "&" and "=" stay inside
                    // the viewer's url parameter instead of splitting the outer query.
                    Control.LoadUrl("https://drive.google.com/viewerng/viewer?embedded=true&url=" + System.Uri.EscapeDataString(pdfWebView.Url));

                }

            }
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            var pdfWebView = Element as PDFWebView;
            // Matches the property name literally; other property changes reach only the base
            // renderer.
            if (e.PropertyName == "Url")
            {
                if (!string.IsNullOrWhiteSpace(pdfWebView.Url))
                {
                    Control.Settings.AllowUniversalAccessFromFileURLs = true;
                    Control.LoadUrl("https://drive.google.com/viewerng/viewer?embedded=true&url=" + System.Uri.EscapeDataString(pdfWebView.Url));
                }
            }
        }
    }
}

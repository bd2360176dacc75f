/*
 * Replaces the default Android renderer for every Xamarin.Forms Editor. It gives the native
 * control a transparent background drawable and an input type that turns off keyboard suggestions.
 */
using Android.Content;
using Android.Graphics;
using Android.Views;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(Editor), typeof(TelnoZa.Droid.Renderers.EditorRenderer_Droid))]

namespace TelnoZa.Droid.Renderers
{
    public class EditorRenderer_Droid : EditorRenderer
    {
        public EditorRenderer_Droid(Context context) : base(context)
        {

        }

        protected override void OnElementChanged(ElementChangedEventArgs<Editor> e)
        {
            base.OnElementChanged(e);
            if (Control != null)
            {
                Android.Graphics.Drawables.GradientDrawable gd = new Android.Graphics.Drawables.GradientDrawable();
                gd.SetColor((int)Android.Graphics.Color.Transparent);
                Control.Background = gd;
                // Raw input type: text class with the visible-password variation and the
                // no-suggestions flag. Keyboards then skip suggestions and autocorrect, while the
                // typed text still shows in clear.
                Control.SetRawInputType(Android.Text.InputTypes.ClassText | Android.Text.InputTypes.TextVariationVisiblePassword | Android.Text.InputTypes.TextFlagNoSuggestions);
            }
        }
    }
}

/*
 * Defines the "TelnoZa.BorderEntryEffect" platform effect, which replaces an EditText's background
 * with the edit_text_normal drawable when attached.
 */
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ResolutionGroupName("TelnoZa")]
[assembly: ExportEffect(typeof(TelnoZa.Droid.Renderers.Effects.BorderEntryEffect_Droid), "BorderEntryEffect")]

namespace TelnoZa.Droid.Renderers.Effects
{
    public class BorderEntryEffect_Droid : PlatformEffect
    {
        protected override void OnAttached()
        {

            // Controls that are not EditText are left unchanged, and nothing is restored on
            // detach.
            var control = Control as Android.Widget.EditText;

            if (control != null)
            {
                control.Background = control.Context.GetDrawable(Resource.Drawable.edit_text_normal);

            }
        }

        protected override void OnDetached()
        {

        }
    }
}

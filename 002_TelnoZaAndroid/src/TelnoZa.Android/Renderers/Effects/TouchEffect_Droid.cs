/*
 * Android side of a touch effect. It finds the element's TouchEffect and listens to the native
 * view's touches, turning each down, move, up or cancel into a TouchActionType. It converts the
 * position from pixels to device-independent units and passes the result to
 * TouchEffect.OnTouchAction.
 */
using System.Linq;
using Android.Views;
using TelnoZa.Effects;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportEffect(typeof(TelnoZa.Droid.Renderers.Effects.TouchEffect_Droid), "TouchEffect")]

namespace TelnoZa.Droid.Renderers.Effects
{
    public class TouchEffect_Droid : PlatformEffect
    {
        private Android.Views.View view;
        private TouchEffect touchEffect;
        private double density;

        protected override void OnAttached()
        {
            // Prefers the native control, falling back to the container for elements without a
            // separate control.
            view = Control ?? Container;
            touchEffect = Element.Effects.OfType<TouchEffect>().FirstOrDefault();
            // Without a view or a matching TouchEffect, nothing is subscribed and OnTouch never
            // runs.
            if (view == null || touchEffect == null)
            {
                return;
            }
            density = DeviceDisplay.MainDisplayInfo.Density;
            view.Touch += OnTouch;
        }

        protected override void OnDetached()
        {
            if (view != null)
            {
                view.Touch -= OnTouch;
            }
        }

        private void OnTouch(object sender, Android.Views.View.TouchEventArgs e)
        {
            TouchActionType type;
            switch (e.Event.Action)
            {
                case MotionEventActions.Down:
                    type = TouchActionType.Pressed;
                    if (touchEffect.Capture)
                    {
                        // With Capture set, parents such as scroll views are asked not to take
                        // over the gesture after the press.
                        view.Parent?.RequestDisallowInterceptTouchEvent(true);
                    }
                    break;
                case MotionEventActions.Move:
                    type = TouchActionType.Moved;
                    break;
                case MotionEventActions.Up:
                    type = TouchActionType.Released;
                    break;
                case MotionEventActions.Cancel:
                    type = TouchActionType.Cancelled;
                    break;
                default:
                    return;
            }

            // Dividing by density turns pixels into units: at density 3, pixel x 300 becomes 100.
            var location = new Point(e.Event.GetX() / density, e.Event.GetY() / density);
            var args = new TouchActionEventArgs(e.Event.GetPointerId(0), type, location, type == TouchActionType.Pressed || type == TouchActionType.Moved);
            touchEffect.OnTouchAction(Element, args);
            e.Handled = args.Handled || touchEffect.Capture;
        }
    }
}

// Part of the device stand-in (stubs/Device): the phone's renderer of a drawn view (SKCanvasView), as SkiaSharp's Android
// renderer is. Its native view takes the finger's touches: the canvas gets them in pixels, and the platform effects the
// Android head exports for the view's routing effects (TouchEffect_Droid) get them from that native view.
using System.Runtime.CompilerServices;
using Android.Views;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms.Platform.Android;

namespace TelnoZa.Device
{
    internal sealed class CanvasRenderer : ViewRenderer<SKCanvasView, View>
    {
        private static readonly ConditionalWeakTable<SKCanvasView, CanvasRenderer> _renderers = new ConditionalWeakTable<SKCanvasView, CanvasRenderer>();

        private CanvasRenderer() : base(Android.App.Application.Context)
        {
        }

        /// <summary>The renderer of the view, made once, as the phone's platform makes it.</summary>
        public static CanvasRenderer For(SKCanvasView canvas) => _renderers.GetValue(canvas, view =>
        {
            var renderer = new CanvasRenderer();
            renderer.SetElement(view);
            return renderer;
        });

        protected override void OnElementChanged(ElementChangedEventArgs<SKCanvasView> e)
        {
            if (Control != null || e.NewElement == null) return;
            SetNativeControl(new View(Context));
            Control.Touch += (_, touch) =>
            {
                var action = touch.Event.Action switch
                {
                    MotionEventActions.Down => SKTouchAction.Pressed,
                    MotionEventActions.Move => SKTouchAction.Moved,
                    MotionEventActions.Up => SKTouchAction.Released,
                    _ => SKTouchAction.Cancelled
                };
                touch.Handled = Element.SendTouch(action, new SKPoint(touch.Event.GetX(), touch.Event.GetY()), touch.Event.GetPointerId(0));
            };
        }

        /// <summary>The finger at a point of the canvas, in pixels.</summary>
        public void Touch(MotionEventActions action, float x, float y) =>
            Control.DispatchTouchEvent(new MotionEvent(action, new MotionEvent.PointerCoords { X = x, Y = y }));
    }
}

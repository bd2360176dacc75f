/*
 * Draws a horizontal slider on a SkiaSharp canvas and turns touches into a value clamped between
 * Minimum and Maximum. Each paint caches the canvas width and the track width in pixels. The touch
 * handler reads those cached widths to map a touch back to a value, so a paint has to happen
 * before touches give meaningful results. Changing Minimum, Maximum or Value repaints the control,
 * and lifting or cancelling a touch executes ReleaseCommand with the final value.
 */
using FlexiMvvm.Weak.Subscriptions;
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using TelnoZa.CoreResources;
using TelnoZa.Effects;
using Xamarin.Essentials;
using Xamarin.Forms;
using SkiaSharp;
using SkiaSharp.Views.Forms;

namespace TelnoZa.Views.Controls
{
    public class SkiaSlider : SKCanvasView, IDisposable
    {
        /// <summary>
        /// Minimum, Maximum and Value all default to -1, so until Minimum is set below Maximum the
        /// thumb sits at the left end and touches are ignored.
        /// </summary>
        public static readonly BindableProperty MinimumProperty = BindableProperty.Create(nameof(Minimum), typeof(double), typeof(SkiaSlider), -1D, BindingMode.OneWay);

        public static readonly BindableProperty MaximumProperty = BindableProperty.Create(nameof(Maximum), typeof(double), typeof(SkiaSlider), -1D, BindingMode.OneWay);

        /// <summary>
        /// Two-way so that values set by touch flow back to the bound source.
        /// </summary>
        public static readonly BindableProperty ValueProperty = BindableProperty.Create(nameof(Value), typeof(double), typeof(SkiaSlider), -1D, BindingMode.TwoWay);

        public static readonly BindableProperty ReleaseCommandProperty = BindableProperty.Create(nameof(ReleaseCommand), typeof(ICommand), typeof(SkiaSlider), null, BindingMode.OneWay);

        public double Minimum
        {
            get => (double)GetValue(MinimumProperty);
            set => SetValue(MinimumProperty, value);
        }

        public double Maximum
        {
            get => (double)GetValue(MaximumProperty);
            set => SetValue(MaximumProperty, value);
        }

        public double Value
        {
            get => (double)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        public ICommand ReleaseCommand
        {
            get => (ICommand)GetValue(ReleaseCommandProperty);
            set => SetValue(ReleaseCommandProperty, value);
        }

        private static Color ThumbColor => Res.GetRes<Color>("PrimaryDarkColor");

        private TouchEffect TouchEffect => Effects.FirstOrDefault(x => x is TouchEffect) as TouchEffect;

        /// <summary>
        /// Pixel widths written by OnPaintSurface and read by OnTouchAction; both are -1 until the
        /// first paint.
        /// </summary>
        private float rectWidth = -1;
        private int canvasWidth = -1;


        public SkiaSlider()
        {
            HeightRequest = 44;

            var touchEffect = new TouchEffect
            {
                Capture = true
            };

            Effects.Add(touchEffect);
            EnableTouchEvents = true;

            // The subscribe and unsubscribe lambdas go through the TouchEffect property, which
            // searches Effects, so the effect must be added before this line; OnTouchAction then
            // receives the touch events of this view.
            new EventHandlerWeakEventSubscription<SkiaSlider, TouchActionEventArgs>(this, (source, handler) => TouchEffect.TouchAction += handler, (source, handler) => TouchEffect.TouchAction -= handler, OnTouchAction);
        }

        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            if (propertyName == nameof(Minimum) || propertyName == nameof(Maximum) || propertyName == nameof(Value))
            {
                InvalidateSurface();
            }
        }

        protected override void OnPaintSurface(SKPaintSurfaceEventArgs e)
        {
            base.OnPaintSurface(e);

            var density = DeviceDisplay.MainDisplayInfo.Density;

            using var outlinePaint = new SKPaint
            {
                IsAntialias = true,
                Color = Color.Gray.ToSKColor(),
                Style = SKPaintStyle.Stroke,
                StrokeWidth = (float)density * 2
            };
            using var fillPaint = new SKPaint
            {
                IsAntialias = true,
                Color = Color.White.ToSKColor(),
                Style = SKPaintStyle.Fill
            };

            SKImageInfo info = e.Info;
            SKSurface surface = e.Surface;
            SKCanvas canvas = surface.Canvas;
            canvasWidth = info.Width;
            canvas.Clear();
            // Half the height is kept free at each end so a thumb whose diameter equals the height
            // fits at either extreme; a 400x100 canvas gives pad 50 and a track from 50 to 350,
            // 300 pixels wide.
            int pad = info.Height / 2;
            SKRect trackRect = new SKRect(pad, info.Rect.Top, info.Rect.Right - pad, info.Rect.Bottom);
            rectWidth = trackRect.Width;

            var left = new SKPointI((int)trackRect.Left, (int)trackRect.MidY);
            var right = new SKPointI((int)trackRect.Right, (int)trackRect.MidY);

            canvas.DrawLine(left, right, outlinePaint);
            // With an empty or inverted range GetPosition would divide by zero or go negative, so
            // the thumb is parked at the left end.
            if (Minimum >= Maximum)
            {
                DrawThumb(canvas, pad, pad, info.Height);
                return;
            }
            var pos = GetPosition(Value);
            // GetPosition is relative to the track start, so pad is added back; y is pad, which is
            // the vertical centre.
            DrawThumb(canvas, pos + pad, pad, info.Height);
        }

        private void DrawThumb(SKCanvas canvas, float x, float y, float size)
        {
            var radius = size / 2;
            var density = DeviceDisplay.MainDisplayInfo.Density;
            using var paint = new SKPaint
            {
                IsAntialias = true,
                Color = ThumbColor.ToSKColor().WithAlpha(100),
                Style = SKPaintStyle.Stroke,
                StrokeWidth = (float)(2 * density),
                ImageFilter = SKImageFilter.CreateDropShadow((float)density, (float)density, 6, 6, Color.Gray.ToSKColor())
            };

            // Subtracting half the stroke width keeps the ring's outer edge inside the size; this
            // first pass draws a translucent ring with a drop shadow.
            canvas.DrawCircle(x, y, radius - paint.StrokeWidth / 2, paint);
            // The shadow is removed before the fill so only the outer ring casts it; the fill
            // reuses the same translucent colour.
            paint.ImageFilter = null;

            paint.Style = SKPaintStyle.Fill;
            canvas.DrawCircle(x, y, radius - paint.StrokeWidth / 2, paint);

            var thumbCenterColor = Color.FromRgb(ThumbColor.R, ThumbColor.G, ThumbColor.B);
            paint.Color = thumbCenterColor.ToSKColor();
            // An opaque dot, a third of the radius, marks the centre.
            canvas.DrawCircle(x, y, radius / 3, paint);
        }

        protected void OnTouchAction(object sender, TouchActionEventArgs e)
        {
            if (Minimum >= Maximum)
                return;

            var density = DeviceDisplay.MainDisplayInfo.Density;

            switch (e.Type)
            {
                case TouchActionType.Pressed:
                case TouchActionType.Moved:
                    e.Handled = true;
                    // Touch locations are in device-independent units while the cached widths are
                    // in pixels, hence the density scale.
                    var x = e.Location.X * density;
                    // (canvasWidth - rectWidth) / 2 equals pad, so x becomes an offset along the
                    // track; on the 400-pixel example with range 0..10, a touch at pixel 200 gives
                    // 150 / 300 * 10 = 5.
                    Value = GetValue(x - (canvasWidth - rectWidth) / 2, rectWidth);
                    break;
                case TouchActionType.Released:
                case TouchActionType.Cancelled:
                    // Value is passed boxed as a decimal, so the command receives that type.
                    ReleaseCommand?.Execute((decimal)Value);
                    break;
            }
        }

        private int GetPosition(double value)
        {
            // Inverse of GetValue, truncated to whole pixels: value 5 in 0..10 on a 300-pixel
            // track gives 150.
            return (int)((value - Minimum) / (Maximum - Minimum) * rectWidth);
        }

        private double GetValue(double x, float width)
        {
            // Touches left or right of the track map outside the range and are clamped to Minimum
            // or Maximum.
            var result = x / width * (Maximum - Minimum) + Minimum;
            if (result < Minimum)
                result = Minimum;
            if (result > Maximum)
                result = Maximum;
            return result;
        }

        public void Dispose()
        {
            // Removes the touch effect added in the constructor, if it is still attached.
            if (TouchEffect != null)
                Effects.Remove(TouchEffect);
        }
    }
}

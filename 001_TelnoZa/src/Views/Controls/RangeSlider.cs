/*
 * Draws a two-thumb range slider on a SkiaSharp canvas and lets the user drag either thumb to
 * change LowerValue and UpperValue, which bind two-way. Painting records the canvas pixel size,
 * and GetPosition and GetValue convert between values and x positions on a track inset by half the
 * view height at each end. A press picks a thumb, moves update its value, and a release or cancel
 * runs TouchUpCommand.
 */
using System;
using Xamarin.Forms;
using TelnoZa.CoreResources;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Xamarin.Essentials;

namespace TelnoZa.Views.Controls
{
    public class RangeSlider : SKCanvasView
    {
        private static Color ThumbColor => Res.GetRes<Color>(nameof(Res.PrimaryDarkColor));
        /// <summary>
        /// Display density, read on each access; multiplying by it turns the 2-unit stroke widths
        /// into pixels.
        /// </summary>
        private static float Density => (float)DeviceDisplay.MainDisplayInfo.Density;

        public static readonly BindableProperty MinValueProperty = BindableProperty.Create("MinValue", typeof(double), typeof(RangeSlider), 0d);
        public static readonly BindableProperty MaxValueProperty = BindableProperty.Create("MaxValue", typeof(double), typeof(RangeSlider), 1d);
        public static readonly BindableProperty LowerValueProperty = BindableProperty.Create("LowerValue", typeof(double), typeof(RangeSlider), 0d, BindingMode.TwoWay);
        public static readonly BindableProperty UpperValueProperty = BindableProperty.Create("UpperValue", typeof(double), typeof(RangeSlider), 1d, BindingMode.TwoWay);
        public static readonly BindableProperty TouchUpCommandProperty = BindableProperty.Create(nameof(TouchUpCommand), typeof(ICommand), typeof(RangeSlider), default(ICommand));

        public double MinValue
        {
            get => (double)GetValue(MinValueProperty);
            set => SetValue(MinValueProperty, value);
        }

        public double MaxValue
        {
            get => (double)GetValue(MaxValueProperty);
            set => SetValue(MaxValueProperty, value);
        }

        public double LowerValue
        {
            get => (double)GetValue(LowerValueProperty);
            set => SetValue(LowerValueProperty, value);
        }

        public double UpperValue
        {
            get => (double)GetValue(UpperValueProperty);
            set => SetValue(UpperValueProperty, value);
        }

        public ICommand TouchUpCommand
        {
            get => (ICommand)GetValue(TouchUpCommandProperty);
            set => SetValue(TouchUpCommandProperty, value);
        }

        readonly SKPaint rangePaint = new SKPaint
        {
            Style = SKPaintStyle.Stroke,
            Color = ThumbColor.ToSKColor().WithAlpha(100),
            StrokeWidth = 2 * Density
        };

        readonly SKPaint selectedRangePaint = new SKPaint
        {
            Style = SKPaintStyle.Stroke,
            Color = ThumbColor.ToSKColor(),
            StrokeWidth = 2 * Density
        };

        /// <summary>
        /// Canvas size in pixels from the latest paint; GetPosition, GetValue and the touch hit
        /// radius all use it.
        /// </summary>
        double width;
        double height;

        bool lowerTriggered;
        bool upperTriggered;
        /// <summary>
        /// Offset from the finger to the grabbed thumb's center at press time, kept so the thumb
        /// does not jump under the finger.
        /// </summary>
        float deltaX;

        public RangeSlider()
        {
            HeightRequest = 44;
            EnableTouchEvents = true;
        }

        protected override void OnPaintSurface(SKPaintSurfaceEventArgs e)
        {
            base.OnPaintSurface(e);
            var info = e.Info;
            var canvas = e.Surface.Canvas;
            canvas.Clear();


            height = info.Height;
            width = info.Width;

            var yCenter = info.Height / 2;

            // The track starts and ends half a height in from each edge so the end thumbs fit
            // fully inside the canvas.
            canvas.DrawLine(yCenter, yCenter, info.Width - yCenter, yCenter, rangePaint);

            var lowerX = GetPosition(LowerValue);
            var upperX = GetPosition(UpperValue);
            canvas.DrawLine(lowerX, yCenter, upperX, yCenter, selectedRangePaint);

            DrawThumb(canvas, lowerX, yCenter, info.Height);
            DrawThumb(canvas, upperX, yCenter, info.Height);
        }

        protected override void OnTouch(SKTouchEventArgs e)
        {
            switch (e.ActionType)
            {
                // A press within half the height of a thumb's center grabs that thumb. The lower
                // thumb is tested first, so when the thumbs overlap, the lower one is taken. A
                // press elsewhere grabs nothing and leaves the event unhandled.
                case SKTouchAction.Pressed:
                    var x = e.Location.X;

                    var actionControlBounds = height / 2;

                    var lowerX = GetPosition(LowerValue);
                    var upperX = GetPosition(UpperValue);

                    if (Math.Abs(x - lowerX) <= actionControlBounds)
                    {
                        lowerTriggered = true;
                        deltaX = lowerX - x;
                        e.Handled = true;
                    }
                    else if (Math.Abs(x - upperX) <= actionControlBounds)
                    {
                        upperTriggered = true;
                        deltaX = upperX - x;
                        e.Handled = true;
                    }
                    break;
                case SKTouchAction.Moved:
                    if (lowerTriggered || upperTriggered)
                        e.Handled = true;
                    var touchX = e.Location.X;
                    // touchX + deltaX is where the thumb center should go, and subtracting half
                    // the height turns it into an offset along the track. Example: width 344,
                    // height 44, range 0..100, a center of 172 gives 150, which maps to 50.
                    var value = GetValue(touchX + deltaX - height / 2);

                    if (lowerTriggered)
                    {
                        // Clamping against the other value keeps LowerValue <= UpperValue, so the
                        // thumbs can meet but not cross.
                        LowerValue = value > UpperValue ? UpperValue : value;
                    }

                    if (upperTriggered)
                    {
                        UpperValue = value < LowerValue ? LowerValue : value;
                    }
                    break;
                case SKTouchAction.Released:
                case SKTouchAction.Cancelled:
                    lowerTriggered = false;
                    upperTriggered = false;
                    // Runs on every release or cancel, even when no thumb was dragged, with a null
                    // parameter.
                    TouchUpCommand?.Execute(null);
                    break;
            }
        }

        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            if (propertyName == nameof(BindingContext) || propertyName == nameof(LowerValue) || propertyName == nameof(UpperValue) || propertyName == nameof(MinValue) || propertyName == nameof(MaxValue))
            {
                InvalidateSurface();
            }
        }

        /// <summary>
        /// Maps a value linearly onto the track. Example: width 344, height 44, range 0..100: value
        /// 50 gives 50/100*300 + 22 = 172, value 0 gives 22 and value 100 gives 322.
        /// </summary>
        private float GetPosition(double v)
        {
            return (float)((v - MinValue) / (MaxValue - MinValue) * (width - height) + height / 2);
        }

        /// <summary>
        /// Inverse of GetPosition for an x already offset by half the height, clamped to
        /// MinValue..MaxValue.
        /// </summary>
        private double GetValue(double x)
        {
            var v = x / (width - height) * (MaxValue - MinValue) + MinValue;

            if (v < MinValue)
                v = MinValue;
            if (v > MaxValue)
                v = MaxValue;

            return v;
        }

        /// <summary>
        /// Draws a translucent disc, then strokes its rim a second time so the edge reads darker,
        /// then adds a solid center dot one third of the radius. The radii are reduced by half the
        /// stroke width so the stroke stays within size.
        /// </summary>
        private void DrawThumb(SKCanvas canvas, float x, float y, float size)
        {
            var radius = size / 2;

            using (var thumb = new SKPaint())
            {
                thumb.IsAntialias = true;
                thumb.Color = ThumbColor.ToSKColor().WithAlpha(100);
                thumb.Style = SKPaintStyle.StrokeAndFill;
                thumb.StrokeWidth = 2 * Density;

                canvas.DrawCircle(x, y, radius - thumb.StrokeWidth / 2, thumb);

                thumb.Style = SKPaintStyle.Stroke;
                canvas.DrawCircle(x, y, radius - thumb.StrokeWidth / 2, thumb);

                thumb.Style = SKPaintStyle.Fill;
                var thumbCenterColor = Color.FromRgb(ThumbColor.R, ThumbColor.G, ThumbColor.B);
                thumb.Color = thumbCenterColor.ToSKColor();
                canvas.DrawCircle(x, y, radius / 3, thumb);
            }
        }
    }
}

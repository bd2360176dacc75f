// Stand-in for SkiaSharp.Views.Forms: SKCanvasView paints into a real SkiaSharp surface; the device's renderer touches it through SendTouch.
using System;
using System.Runtime.CompilerServices;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SkiaSharp.Views.Forms
{
    public enum SKTouchAction { Entered, Pressed, Moved, Released, Cancelled, Exited, WheelChanged }

    public class SKPaintSurfaceEventArgs : EventArgs
    {
        public SKPaintSurfaceEventArgs(SKSurface surface, SKImageInfo info) { Surface = surface; Info = info; }

        public SKSurface Surface { get; }
        public SKImageInfo Info { get; }
    }

    public class SKTouchEventArgs : EventArgs
    {
        public SKTouchEventArgs(long id, SKTouchAction type, SKPoint location, bool inContact)
        {
            Id = id; ActionType = type; Location = location; InContact = inContact;
        }

        public long Id { get; }
        public SKTouchAction ActionType { get; }
        public SKPoint Location { get; }
        public bool InContact { get; }
        public bool Handled { get; set; }
    }

    public class SKCanvasView : View
    {
        // Size in device-independent units when no WidthRequest/HeightRequest is given (a phone's width).
        public const double DefaultSize = 393;

        public static readonly BindableProperty IgnorePixelScalingProperty =
            BindableProperty.Create(nameof(IgnorePixelScaling), typeof(bool), typeof(SKCanvasView), false);
        public static readonly BindableProperty EnableTouchEventsProperty =
            BindableProperty.Create(nameof(EnableTouchEvents), typeof(bool), typeof(SKCanvasView), false);

        SKSurface _surface;
        bool _scheduled;

        public bool IgnorePixelScaling { get => (bool)GetValue(IgnorePixelScalingProperty); set => SetValue(IgnorePixelScalingProperty, value); }
        public bool EnableTouchEvents { get => (bool)GetValue(EnableTouchEventsProperty); set => SetValue(EnableTouchEventsProperty, value); }

        // The pixel size of the last painted surface.
        public SKSize CanvasSize { get; private set; }

        // How many times the view was painted.
        public int PaintCount { get; private set; }

        public event EventHandler<SKPaintSurfaceEventArgs> PaintSurface;
        public event EventHandler<SKTouchEventArgs> Touch;

        // Paints once the current main-thread work is done (several invalidations make one paint).
        public void InvalidateSurface()
        {
            if (_scheduled) return;
            _scheduled = true;
            Device.BeginInvokeOnMainThread(Paint);
        }

        void Paint()
        {
            _scheduled = false;
            var scale = IgnorePixelScaling ? 1 : DeviceDisplay.MainDisplayInfo.Density;
            var width = (int)Math.Ceiling((WidthRequest > 0 ? WidthRequest : DefaultSize) * scale);
            var height = (int)Math.Ceiling((HeightRequest > 0 ? HeightRequest : DefaultSize) * scale);
            var info = new SKImageInfo(width, height, SKImageInfo.PlatformColorType, SKAlphaType.Premul);
            // The previous surface is freed only now, so a handler still drawing after an await keeps a live canvas.
            var previous = _surface;
            _surface = SKSurface.Create(info);
            previous?.Dispose();
            CanvasSize = new SKSize(width, height);
            PaintCount++;
            OnPaintSurface(new SKPaintSurfaceEventArgs(_surface, info));
            _surface.Canvas.Flush();
        }

        // A picture of what was painted last (null before the first paint).
        public SKImage Snapshot() => _surface?.Snapshot();

        protected virtual void OnPaintSurface(SKPaintSurfaceEventArgs e) => PaintSurface?.Invoke(this, e);

        protected virtual void OnTouch(SKTouchEventArgs e) => Touch?.Invoke(this, e);

        // A touch from the view's native renderer (the device's), at a point of the canvas in pixels (see CanvasSize); returns
        // Handled. Ignored unless EnableTouchEvents.
        public bool SendTouch(SKTouchAction action, SKPoint location, long id = 1)
        {
            if (!EnableTouchEvents || !IsEnabled) return false;
            var args = new SKTouchEventArgs(id, action, location, action == SKTouchAction.Pressed || action == SKTouchAction.Moved);
            OnTouch(args);
            return args.Handled;
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();
            if (Parent != null) InvalidateSurface();
        }

        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            if (propertyName == nameof(WidthRequest) || propertyName == nameof(HeightRequest) || propertyName == nameof(IgnorePixelScaling))
                InvalidateSurface();
        }
    }

    public static class Extensions
    {
        public static SKColor ToSKColor(this Color color) =>
            new SKColor((byte)Math.Round(color.R * 255), (byte)Math.Round(color.G * 255), (byte)Math.Round(color.B * 255), (byte)Math.Round(color.A * 255));

        public static Color ToFormsColor(this SKColor color) => Color.FromRgba(color.Red, color.Green, color.Blue, color.Alpha);

        public static SKPoint ToSKPoint(this Point point) => new SKPoint((float)point.X, (float)point.Y);
    }
}

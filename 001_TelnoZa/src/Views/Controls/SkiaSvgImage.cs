/*
 * Renders an SVG from a file, URI or stream image source onto a SkiaSharp canvas, scaled to fit
 * and centred. A tap raises Clicked or runs Command. The SVG is reloaded on every paint, and
 * asynchronous loads are waited on synchronously inside the paint handler. Setting Source
 * repaints, and setting Command or CommandParameter copies them onto the tap recognizer.
 */
using SkiaSharp;
using SkiaSharp.Extended.Svg;
using SkiaSharp.Views.Forms;
using System;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace TelnoZa.Views.Controls
{
    public class SkiaSvgImage : SKCanvasView
    {
        public static BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(SkiaSvgImage), null, BindingMode.OneTime);
        
        public static BindableProperty CommandParameterProperty = BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(SkiaSvgImage), null, BindingMode.OneWay);

        public static BindableProperty SourceProperty = BindableProperty.Create(
            propertyName: nameof(Source),
            returnType: typeof(ImageSource),
            declaringType: typeof(SkiaSvgImage),
            defaultBindingMode: BindingMode.OneWay);

        public ImageSource Source
        {
            get => (ImageSource)GetValue(SourceProperty);
            set => SetValue(SourceProperty, value);
        }
        
        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public object CommandParameter
        {
            get => GetValue(CommandParameterProperty);
            set => SetValue(CommandParameterProperty, value);
        }

        /// <summary>
        /// Shared by all instances for URI sources.
        /// </summary>
        private static readonly HttpClient Client = new HttpClient();

        private TapGestureRecognizer TapGesture { get; set; }

        public event EventHandler Clicked;

        public SkiaSvgImage()
        {
            TapGesture = new TapGestureRecognizer();
            // Clicked fires alongside any Command set on the same recognizer.
            TapGesture.Tapped += (s, e) => Clicked?.Invoke(s, e);
            GestureRecognizers.Add(TapGesture);
        }

        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            if (propertyName == nameof(Source))
            {
                InvalidateSurface();
            }
            else if (propertyName == nameof(Command) || propertyName == nameof(CommandParameter))
            {
                // Both values are copied together whenever either changes, so the recognizer
                // mirrors the current pair.
                TapGesture.Command = Command;
                TapGesture.CommandParameter = CommandParameter;
            }
        }

        protected override void OnPaintSurface(SKPaintSurfaceEventArgs e)
        {
            base.OnPaintSurface(e);

            if (Source == null)
                return;

            var canvas = e.Surface.Canvas;
            try
            {
                var svg = new SKSvg();

                if (Source is FileImageSource fileImageSource)
                {
                    svg.Load(fileImageSource.File);
                }
                else if (Source is UriImageSource uriImageSource)
                {
                    // Run on the thread pool and waited on, so the paint blocks until the download
                    // completes.
                    using (var stream = Task.Run(() => Client.GetStreamAsync(uriImageSource.Uri)).GetAwaiter().GetResult())
                        svg.Load(stream);
                }
                else if (Source is StreamImageSource streamImageSource)
                {
                    svg.Load(Task.Run(() => streamImageSource.Stream(CancellationToken.None)).GetAwaiter().GetResult());
                }
                else
                {
                    // Other source kinds land in the catch below and leave a blank canvas.
                    throw new NotSupportedException();
                }

                canvas.Clear();

                SKImageInfo imageInfo = e.Info;
                var svgDimensions = svg.ViewBox;

                float scaleX = (float)imageInfo.Width / svgDimensions.Width;
                float scaleY = (float)imageInfo.Height / svgDimensions.Height;
                // The smaller scale fits the whole view box: a 200x100 canvas and a 50x50 view box
                // give scales 4 and 2, so 2 is used and the image is 100x100.
                float finalScale = Math.Min(scaleX, scaleY);

                var size = new SKSizeI((int)(finalScale * svgDimensions.Width), (int)(finalScale * svgDimensions.Height));

                var matrix = SKMatrix.CreateScale(finalScale, finalScale, 0.5f, 0.5f);
                using var skImage = SKImage.FromPicture(svg.Picture, size, matrix);
                // AspectFit centres that 100x100 image in the 200x100 canvas, spanning x 50 to
                // 150.
                var imageRect = imageInfo.Rect.AspectFit(size);
                canvas.DrawImage(skImage, imageRect);
            }
            catch (Exception)
            {
                // Any failure in loading, parsing or drawing leaves an empty canvas instead of an
                // exception from the paint handler.
                canvas.Clear();
            }
        }
    }
}

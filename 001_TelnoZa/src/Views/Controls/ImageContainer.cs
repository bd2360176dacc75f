using System;
using FFImageLoading.Forms;
using Xamarin.Forms;

namespace TelnoZa.Views.Controls
{
    /// <summary>
    /// Hosts a centred ZoomableImage bound to Source. Once the image first has a size, it fits the
    /// image to the container and sets the zoom limits.
    /// </summary>
    public class ImageContainer : Grid
    {
        public static readonly BindableProperty SourceProperty = BindableProperty.Create(nameof(Source), typeof(ImageSource), typeof(ImageContainer), null, BindingMode.OneWay);

        public ImageSource Source
        {
            get { return (ImageSource)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }

        private ZoomableImage image;

        public ImageContainer()
        {
            image = new ZoomableImage()
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                Aspect = Aspect.AspectFit,

            };
            image.SetBinding(CachedImage.SourceProperty, new Binding(nameof(Source), BindingMode.Default, source: this));
          
            SizeChanged += OnSizeChanged;
            image.SizeChanged += OnSizeChanged;

            Children.Add(image);
        }

        private void OnSizeChanged(object sender, EventArgs e)
        {
            // This waits for a real layout pass and also prevents division by a zero width or
            // height.
            if (image.Height <= 0 || image.Width <= 0)
                return;

            // Both handlers are removed here, so the fitting runs only once per container.
            SizeChanged -= OnSizeChanged;
            image.SizeChanged -= OnSizeChanged;

            var initialHeight = image.Height;
            var initialWidth = image.Width;
            var imageRatio = initialHeight / initialWidth;
            double scale;

            // For example, a 150-wide by 200-tall image in a 300 by 600 container has a ratio
            // above 1, giving a scale of 2 and a size of 300 by 400. The second scale is then
            // 300/300 = 1, so OffsetX is 0, OffsetY is 200, MinScale is 1 and MaxScale is 2.
            if (imageRatio > 1)
                scale = Width / initialWidth;
            else
                scale = Height / initialHeight;

            var nextWidth = initialWidth * scale;
            var nextHeight = initialHeight * scale;
            scale = imageRatio > 1 ? (nextWidth / Width) : (nextHeight / Height);

            image.OffsetX = Width * scale - nextWidth;
            image.OffsetY = Height * scale - nextHeight;
            image.HorizontalOptions = LayoutOptions.Fill;
            image.VerticalOptions = LayoutOptions.Fill;

            image.MinScale = scale;
            image.MaxScale = scale * 2;

            image.ScaleTo(scale, 250);
        }
    }
}

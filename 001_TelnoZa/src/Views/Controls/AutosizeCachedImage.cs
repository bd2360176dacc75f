/*
 * Sizes a CachedImage so that one side follows the other by the picture's original aspect ratio.
 * Before each load, a separate preload of the same source reads the original width and height,
 * stores their ratio in _ratio, and queues CalculateSize on the main thread. SizeChanged also
 * calls CalculateSize, so the size is worked out again whenever layout changes the control.
 * Horizontal orientation sets WidthRequest from Height; any other orientation sets HeightRequest
 * from Width.
 */
using System;

using Xamarin.Forms;
using Xamarin.Essentials;

using FFImageLoading;
using FFImageLoading.Forms;
using FFImageLoading.Work;
using ImageSource = FFImageLoading.Work.ImageSource;

namespace TelnoZa.Views.Controls
{
	public class AutosizeCachedImage : CachedImage
    {
        public StackOrientation AutoSizeOrientation
        {
            get;
            set;
        }

        /// <summary>
        /// Width divided by height of the last image that loaded. It stays 1 until a load succeeds,
        /// so until then the control is sized square.
        /// </summary>
        private float _ratio = 1;

        public AutosizeCachedImage()
        {
            SizeChanged += OnSizeChanged;
		}

        protected override void SetupOnBeforeImageLoading(out TaskParameter imageLoader, IImageSourceBinding source, IImageSourceBinding loadingPlaceholderSource, IImageSourceBinding errorPlaceholderSource)
        {
            ReCalculateSize(source);
            base.SetupOnBeforeImageLoading(out imageLoader, source, loadingPlaceholderSource, errorPlaceholderSource);
        }

        private void ReCalculateSize(IImageSourceBinding source)
        {
            TaskParameter task = CreateTask(source);

            if (task == null)
            {
                return;
            }

            task
                .Success((ImageInformation info, LoadingResult result) =>
                {
                    // Example: an 800x400 image gives 2, so a control 300 wide in vertical mode
                    // gets HeightRequest 150.
                    _ratio = (float)info.OriginalWidth / (float)info.OriginalHeight;
                    // The size update is queued on the main thread before any size request is
                    // changed.
                    MainThread.BeginInvokeOnMainThread(CalculateSize);
                })
                .Error(ex => App.CurrentApp.LogService?.Warn(this, $"Cannot load image: {source.ImageSource}; {source.Path}"))
                .Preload();
        }

        private void CalculateSize()
        {
            if (AutoSizeOrientation == StackOrientation.Horizontal)
            {
                // A Height of zero or less means layout has not measured the control yet, so there
                // is nothing to scale from.
                if (Height <= 0)
                {
                    return;
                }

                double width = Height * _ratio;

                // Skipping an equal value avoids an extra layout pass.
                if (width == WidthRequest)
                {
                    return;
                }

                WidthRequest = width;
            }
            else
            {
                if (Width <= 0)
                {
                    return;
                }

                double height = Width / _ratio;

                if (height == HeightRequest)
                {
                    return;
                }

                HeightRequest = height;
            }
        }
		
		private TaskParameter CreateTask(IImageSourceBinding source)
        {
            var imageService = ImageService.Instance;

			switch (source.ImageSource)
			{
				case ImageSource.Url:
					return imageService.LoadUrl(source.Path);

				case ImageSource.Filepath:
					return imageService.LoadFile(source.Path);

				case ImageSource.Stream:
					return imageService.LoadStream(source.Stream);

				case ImageSource.EmbeddedResource:
					return imageService.LoadEmbeddedResource(source.Path);

				case ImageSource.CompiledResource:
					return imageService.LoadCompiledResource(source.Path);
				case ImageSource.ApplicationBundle:
					return imageService.LoadFileFromApplicationBundle(source.Path);
			}

			// Any other source kind throws here, before the base setup runs, so the image does not
			// load.
			throw new NotImplementedException($"Image source type: {source.ImageSource} unexpected");
		}

        void OnSizeChanged(object sender, EventArgs e)
        {
            CalculateSize();
        }
    }
}

// Stand-in for FFImageLoading.Forms: CachedImage, a view whose image "loads" at once (nothing is decoded).
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using FFImageLoading.Cache;
using FFImageLoading.Work;
using Xamarin.Forms;

namespace FFImageLoading.Forms
{
    public interface IImageSourceBinding
    {
        Work.ImageSource ImageSource { get; }
        string Path { get; }
        Func<CancellationToken, Task<Stream>> Stream { get; }
    }

    public class ImageSourceBinding : IImageSourceBinding
    {
        public ImageSourceBinding(Work.ImageSource imageSource, string path) { ImageSource = imageSource; Path = path; }
        public ImageSourceBinding(Func<CancellationToken, Task<Stream>> stream) { ImageSource = Work.ImageSource.Stream; Stream = stream; }

        public Work.ImageSource ImageSource { get; }
        public string Path { get; }
        public Func<CancellationToken, Task<Stream>> Stream { get; }

        public static ImageSourceBinding GetImageSourceBinding(Xamarin.Forms.ImageSource source) => source switch
        {
            null => null,
            UriImageSource uri => new ImageSourceBinding(uri.Uri?.Scheme == "resource" ? Work.ImageSource.EmbeddedResource : Work.ImageSource.Url, uri.Uri?.OriginalString),
            FileImageSource file => new ImageSourceBinding(File.Exists(file.File) ? Work.ImageSource.Filepath : Work.ImageSource.CompiledResource, file.File),
            StreamImageSource stream => new ImageSourceBinding(stream.Stream),
            EmbeddedResourceImageSource resource => new ImageSourceBinding(Work.ImageSource.EmbeddedResource, resource.Uri?.OriginalString),
            _ => throw new NotImplementedException("Unsupported image source: " + source.GetType().Name),
        };
    }

    // "resource://Assembly.Folder.name.ext" images, made by the ImageSourceConverter.
    public class EmbeddedResourceImageSource : Xamarin.Forms.ImageSource
    {
        public EmbeddedResourceImageSource(Uri uri) => Uri = uri;

        public Uri Uri { get; }

        public override string ToString() => Uri?.OriginalString;
    }

    public class ImageSourceConverter : TypeConverter
    {
        public override object ConvertFromInvariantString(string value)
        {
            if (string.IsNullOrWhiteSpace(value)) return null;
            if (Uri.TryCreate(value, UriKind.Absolute, out var uri) && value.Contains("://"))
            {
                if (uri.Scheme == "file") return Xamarin.Forms.ImageSource.FromFile(uri.LocalPath);
                if (uri.Scheme == "resource") return new EmbeddedResourceImageSource(uri);
                return Xamarin.Forms.ImageSource.FromUri(uri);
            }
            return Xamarin.Forms.ImageSource.FromFile(value);
        }
    }

    public static class CachedImageEvents
    {
        public class ErrorEventArgs : EventArgs
        {
            public ErrorEventArgs(Exception exception) => Exception = exception;
            public Exception Exception { get; }
        }

        public class SuccessEventArgs : EventArgs
        {
            public SuccessEventArgs(ImageInformation imageInformation, LoadingResult loadingResult)
            {
                ImageInformation = imageInformation;
                LoadingResult = loadingResult;
            }

            public ImageInformation ImageInformation { get; }
            public LoadingResult LoadingResult { get; }
        }
    }

    public class CachedImage : View
    {
        public static readonly BindableProperty SourceProperty = Create<Xamarin.Forms.ImageSource>(nameof(Source), null, true);
        public static readonly BindableProperty AspectProperty = Create(nameof(Aspect), Aspect.AspectFit);
        public static readonly BindableProperty LoadingPlaceholderProperty = Create<Xamarin.Forms.ImageSource>(nameof(LoadingPlaceholder), null);
        public static readonly BindableProperty ErrorPlaceholderProperty = Create<Xamarin.Forms.ImageSource>(nameof(ErrorPlaceholder), null);
        public static readonly BindableProperty DownsampleToViewSizeProperty = Create(nameof(DownsampleToViewSize), false);
        /// <summary>
        /// RetryCount is stored, but nothing in this stub reads it, whereas FFImageLoading retries
        /// a failed load that many times.
        /// </summary>
        public static readonly BindableProperty RetryCountProperty = Create(nameof(RetryCount), 3);
        public static readonly BindableProperty CacheDurationProperty = Create<TimeSpan?>(nameof(CacheDuration), null);
        public static readonly BindableProperty CacheTypeProperty = Create<CacheType?>(nameof(CacheType), null);
        public static readonly BindableProperty IsLoadingProperty = Create(nameof(IsLoading), false);

        static BindableProperty Create<T>(string name, T defaultValue, bool reload = false) =>
            BindableProperty.Create(name, typeof(T), typeof(CachedImage), defaultValue,
                propertyChanged: reload ? (b, o, n) => ((CachedImage)b).ScheduleLoad() : null);

        public Xamarin.Forms.ImageSource Source { get => (Xamarin.Forms.ImageSource)GetValue(SourceProperty); set => SetValue(SourceProperty, value); }
        public Aspect Aspect { get => (Aspect)GetValue(AspectProperty); set => SetValue(AspectProperty, value); }
        public Xamarin.Forms.ImageSource LoadingPlaceholder { get => (Xamarin.Forms.ImageSource)GetValue(LoadingPlaceholderProperty); set => SetValue(LoadingPlaceholderProperty, value); }
        public Xamarin.Forms.ImageSource ErrorPlaceholder { get => (Xamarin.Forms.ImageSource)GetValue(ErrorPlaceholderProperty); set => SetValue(ErrorPlaceholderProperty, value); }
        public bool DownsampleToViewSize { get => (bool)GetValue(DownsampleToViewSizeProperty); set => SetValue(DownsampleToViewSizeProperty, value); }
        public int RetryCount { get => (int)GetValue(RetryCountProperty); set => SetValue(RetryCountProperty, value); }
        public TimeSpan? CacheDuration { get => (TimeSpan?)GetValue(CacheDurationProperty); set => SetValue(CacheDurationProperty, value); }
        public CacheType? CacheType { get => (CacheType?)GetValue(CacheTypeProperty); set => SetValue(CacheTypeProperty, value); }
        public bool IsLoading { get => (bool)GetValue(IsLoadingProperty); private set => SetValue(IsLoadingProperty, value); }

        // What the last load gave: the information of the picture (null before a load or after an error).
        public ImageInformation LoadedImageInformation { get; private set; }

        public event EventHandler<CachedImageEvents.SuccessEventArgs> Success;
        public event EventHandler<CachedImageEvents.ErrorEventArgs> Error;

        int _pending;

        public void ReloadImage() => ScheduleLoad();

        // The load runs once the current main-thread work (such as building the page from XAML) is done.
        void ScheduleLoad()
        {
            var ticket = ++_pending;
            IsLoading = Source != null;
            Device.BeginInvokeOnMainThread(() => { if (ticket == _pending) Load(); });
        }

        void Load()
        {
            LoadedImageInformation = null;
            var source = ImageSourceBinding.GetImageSourceBinding(Source);
            if (source == null)
            {
                IsLoading = false;
                return;
            }
            SetupOnBeforeImageLoading(out var loader, source,
                ImageSourceBinding.GetImageSourceBinding(LoadingPlaceholder), ImageSourceBinding.GetImageSourceBinding(ErrorPlaceholder));
            var result = loader.Run(out var information, out var error);
            IsLoading = false;
            LoadedImageInformation = information;
            if (error != null) Error?.Invoke(this, new CachedImageEvents.ErrorEventArgs(error));
            else Success?.Invoke(this, new CachedImageEvents.SuccessEventArgs(information, result));
        }

        /// <summary>
        /// The two placeholder bindings are accepted but ignored in this stub, whereas
        /// FFImageLoading's version hands them to the loader to show while loading and after an
        /// error.
        /// </summary>
        protected virtual void SetupOnBeforeImageLoading(out TaskParameter imageLoader, IImageSourceBinding source,
            IImageSourceBinding loadingPlaceholderSource, IImageSourceBinding errorPlaceholderSource)
        {
            var service = ImageService.Instance;
            imageLoader = source.ImageSource switch
            {
                Work.ImageSource.Url => service.LoadUrl(source.Path, CacheDuration),
                Work.ImageSource.Filepath => service.LoadFile(source.Path),
                Work.ImageSource.ApplicationBundle => service.LoadFileFromApplicationBundle(source.Path),
                Work.ImageSource.CompiledResource => service.LoadCompiledResource(source.Path),
                Work.ImageSource.EmbeddedResource => service.LoadEmbeddedResource(source.Path),
                _ => service.LoadStream(source.Stream),
            };
            if (CacheType is CacheType cacheType) imageLoader.WithCache(cacheType);
            if (DownsampleToViewSize && (WidthRequest > 0 || HeightRequest > 0))
                imageLoader.DownSample(Math.Max(0, (int)WidthRequest), Math.Max(0, (int)HeightRequest));
        }
    }
}

namespace FFImageLoading.Forms.Platform
{
    // The app imports this namespace (where the renderers live) without using anything from it.
    internal static class NamespaceMarker { }
}

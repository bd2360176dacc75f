// Stand-in for FFImageLoading: ImageService and its fluent TaskParameter; nothing is downloaded or decoded, a load succeeds at once.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using FFImageLoading.Cache;
using FFImageLoading.Config;
using FFImageLoading.Work;

namespace FFImageLoading
{
    public interface IImageService
    {
        Configuration Config { get; }
        void Initialize(Configuration configuration);
        TaskParameter LoadUrl(string url, TimeSpan? cacheDuration = null);
        TaskParameter LoadFile(string filepath);
        TaskParameter LoadFileFromApplicationBundle(string filepath);
        TaskParameter LoadCompiledResource(string resourceName);
        TaskParameter LoadEmbeddedResource(string resourceUri);
        TaskParameter LoadStream(Func<CancellationToken, Task<Stream>> stream);
        Task InvalidateCacheAsync(CacheType cacheType);
    }

    public class ImageService : IImageService
    {
        public static IImageService Instance { get; } = new ImageService();

        public Configuration Config { get; private set; } = new Configuration();
        public void Initialize(Configuration configuration) => Config = configuration ?? new Configuration();

        public TaskParameter LoadUrl(string url, TimeSpan? cacheDuration = null) => new TaskParameter(Work.ImageSource.Url, url) { CacheDurationValue = cacheDuration };
        public TaskParameter LoadFile(string filepath) => new TaskParameter(Work.ImageSource.Filepath, filepath);
        public TaskParameter LoadFileFromApplicationBundle(string filepath) => new TaskParameter(Work.ImageSource.ApplicationBundle, filepath);
        public TaskParameter LoadCompiledResource(string resourceName) => new TaskParameter(Work.ImageSource.CompiledResource, resourceName);
        public TaskParameter LoadEmbeddedResource(string resourceUri) => new TaskParameter(Work.ImageSource.EmbeddedResource, resourceUri);
        /// <summary>
        /// The stream function is kept, but Run never calls it, whereas FFImageLoading reads the
        /// picture from the stream it returns.
        /// </summary>
        public TaskParameter LoadStream(Func<CancellationToken, Task<Stream>> stream) => new TaskParameter(Work.ImageSource.Stream, null) { Stream = stream };

        /// <summary>
        /// Does nothing in this stub, whereas FFImageLoading's version clears the named cache.
        /// </summary>
        public Task InvalidateCacheAsync(CacheType cacheType) => Task.CompletedTask;
    }

    public static class TaskParameterExtensions
    {
        /// <summary>
        /// Runs the load synchronously and returns a task that is already finished, whereas
        /// FFImageLoading loads in the background and its task finishes once the image is in the
        /// cache.
        /// </summary>
        public static Task PreloadAsync(this TaskParameter parameters)
        {
            parameters.Run();
            return Task.CompletedTask;
        }

        /// <summary>
        /// Same as PreloadAsync here, whereas in FFImageLoading this only downloads into the disk
        /// cache without decoding.
        /// </summary>
        public static Task DownloadOnlyAsync(this TaskParameter parameters) => PreloadAsync(parameters);
    }
}

namespace FFImageLoading.Config
{
    public class Configuration
    {
        public bool FadeAnimationEnabled { get; set; } = true;
        public TimeSpan DiskCacheDuration { get; set; } = TimeSpan.FromDays(30);
    }
}

namespace FFImageLoading.Cache
{
    public enum CacheType { Memory, Disk, All, None }
}

namespace FFImageLoading.Utils
{
    // The app imports this namespace without using anything from it.
    internal static class NamespaceMarker { }
}

namespace FFImageLoading.Work
{
    public enum ImageSource { Filepath, Url, ApplicationBundle, CompiledResource, Stream, EmbeddedResource }

    public enum LoadingResult { MemoryCache, DiskCache, Internet, Disk, ApplicationBundle, CompiledResource, Stream, EmbeddedResource, Failed, Canceled }

    public class ImageInformation
    {
        public int OriginalWidth { get; private set; }
        public int OriginalHeight { get; private set; }
        public int CurrentWidth { get; private set; }
        public int CurrentHeight { get; private set; }
        public string Path { get; set; }
        public string FilePath { get; set; }
        public string CacheKey { get; set; }

        public void SetOriginalSize(int width, int height) { OriginalWidth = width; OriginalHeight = height; }
        public void SetCurrentSize(int width, int height) { CurrentWidth = width; CurrentHeight = height; }
    }

    public class TaskParameter
    {
        // What a loaded picture measures: nothing is decoded, every picture is taken to be this size.
        public const int PictureWidth = 1000, PictureHeight = 1000;

        readonly List<Action<ImageInformation, LoadingResult>> _success = new List<Action<ImageInformation, LoadingResult>>();
        readonly List<Action<Exception>> _error = new List<Action<Exception>>();

        public TaskParameter(ImageSource source, string path)
        {
            Source = source;
            Path = path;
        }

        public ImageSource Source { get; }
        public string Path { get; }
        public Func<CancellationToken, Task<System.IO.Stream>> Stream { get; set; }
        public TimeSpan? CacheDurationValue { get; set; }
        public CacheType? CacheType { get; private set; }
        public int DownSampleWidth { get; private set; }
        public int DownSampleHeight { get; private set; }

        /// <summary>
        /// allowUpscale is ignored in this stub, unlike FFImageLoading, where it decides whether a
        /// smaller picture may be scaled up.
        /// </summary>
        public TaskParameter DownSample(int width = 0, int height = 0, bool? allowUpscale = null)
        {
            DownSampleWidth = width;
            DownSampleHeight = height;
            return this;
        }

        /// <summary>
        /// Run never reads the stored cache type, so unlike FFImageLoading no cache is chosen or
        /// skipped.
        /// </summary>
        public TaskParameter WithCache(CacheType cacheType) { CacheType = cacheType; return this; }
        public TaskParameter Success(Action<ImageInformation, LoadingResult> action) { _success.Add(action); return this; }
        public TaskParameter Success(Action action) { _success.Add((i, r) => action()); return this; }
        public TaskParameter Error(Action<Exception> action) { _error.Add(action); return this; }

        // Completes the load at once: a missing local file fails, every other source succeeds.
        public LoadingResult Run(out ImageInformation information, out Exception error)
        {
            information = null;
            error = null;
            LoadingResult result;
            if (Source == ImageSource.Filepath && !File.Exists(Path))
            {
                error = new FileNotFoundException("Image file not found", Path);
                result = LoadingResult.Failed;
            }
            else
            {
                information = new ImageInformation { Path = Path, FilePath = Source == ImageSource.Filepath ? Path : null, CacheKey = Path };
                information.SetOriginalSize(PictureWidth, PictureHeight);
                int width = DownSampleWidth, height = DownSampleHeight;
                if (width > 0 && height <= 0) height = width * PictureHeight / PictureWidth;
                else if (height > 0 && width <= 0) width = height * PictureWidth / PictureHeight;
                else if (width <= 0) { width = PictureWidth; height = PictureHeight; }
                information.SetCurrentSize(width, height);
                result = Source switch
                {
                    ImageSource.Url => LoadingResult.Internet,
                    ImageSource.Filepath => LoadingResult.Disk,
                    ImageSource.ApplicationBundle => LoadingResult.ApplicationBundle,
                    ImageSource.CompiledResource => LoadingResult.CompiledResource,
                    ImageSource.Stream => LoadingResult.Stream,
                    _ => LoadingResult.EmbeddedResource,
                };
                foreach (var action in _success) action(information, result);
            }
            if (error != null) foreach (var action in _error) action(error);
            return result;
        }

        public void Run() => Run(out _, out _);

        // An extension method in FFImageLoading; an instance method here so callers without that using also find it.
        public void Preload() => Run();
    }
}

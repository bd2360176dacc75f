// Stand-in for Xamarin.Forms: image sources (a file, an address, a stream); nothing is decoded, the source is only named.
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

namespace Xamarin.Forms
{
    [TypeConverter(typeof(ImageSourceConverter))]
    public abstract class ImageSource : Element
    {
        public virtual bool IsEmpty => false;

        public static ImageSource FromFile(string file) => new FileImageSource { File = file };

        public static ImageSource FromUri(Uri uri) => uri != null && uri.IsAbsoluteUri ? new UriImageSource { Uri = uri } : throw new ArgumentException("uri is relative");

        /// <summary>
        /// The function runs synchronously when Stream is invoked, unlike Xamarin.Forms, which runs
        /// it through Task.Run.
        /// </summary>
        public static ImageSource FromStream(Func<Stream> stream) => new StreamImageSource { Stream = token => Task.FromResult(stream()) };

        public static ImageSource FromStream(Func<CancellationToken, Task<Stream>> stream) => new StreamImageSource { Stream = stream };

        public static ImageSource FromResource(string resource, Assembly sourceAssembly = null)
        {
            sourceAssembly = sourceAssembly ?? Assembly.GetCallingAssembly();
            return new StreamImageSource { Stream = token => Task.FromResult(sourceAssembly.GetManifestResourceStream(resource)), ResourceName = resource };
        }

        public static ImageSource FromResource(string resource, Type resolvingType) => FromResource(resource, resolvingType.Assembly);

        public virtual Task<bool> Cancel() => Task.FromResult(false);

        public static implicit operator ImageSource(string source) =>
            source is null ? null
            : Uri.TryCreate(source, UriKind.Absolute, out var uri) && uri.Scheme != "file" ? FromUri(uri) : FromFile(source);

        public static implicit operator ImageSource(Uri uri) => uri == null ? null : FromUri(uri);
    }

    [TypeConverter(typeof(FileImageSourceConverter))]
    public sealed class FileImageSource : ImageSource
    {
        public static readonly BindableProperty FileProperty = BindableProperty.Create(nameof(File), typeof(string), typeof(FileImageSource), null);

        public override bool IsEmpty => string.IsNullOrEmpty(File);

        public string File { get => (string)GetValue(FileProperty); set => SetValue(FileProperty, value); }

        public static implicit operator FileImageSource(string file) => new FileImageSource { File = file };

        public static implicit operator string(FileImageSource source) => source?.File;

        public override string ToString() => File;
    }

    public sealed class UriImageSource : ImageSource
    {
        public static readonly BindableProperty UriProperty = BindableProperty.Create(nameof(Uri), typeof(Uri), typeof(UriImageSource), null);

        public override bool IsEmpty => Uri == null;

        public Uri Uri { get => (Uri)GetValue(UriProperty); set => SetValue(UriProperty, value); }
        public TimeSpan CacheValidity { get; set; } = TimeSpan.FromDays(1);
        public bool CachingEnabled { get; set; } = true;

        public override string ToString() => Uri?.ToString();
    }

    public class StreamImageSource : ImageSource
    {
        public static readonly BindableProperty StreamProperty = BindableProperty.Create(nameof(Stream), typeof(Func<CancellationToken, Task<Stream>>), typeof(StreamImageSource), null);

        public override bool IsEmpty => Stream == null;

        public virtual Func<CancellationToken, Task<Stream>> Stream
        {
            get => (Func<CancellationToken, Task<Stream>>)GetValue(StreamProperty);
            set => SetValue(StreamProperty, value);
        }

        internal string ResourceName { get; set; }

        public override string ToString() => ResourceName ?? "stream";
    }

    public sealed class FontImageSource : ImageSource
    {
        public Color Color { get; set; } = Color.Default;
        public string FontFamily { get; set; }
        public string Glyph { get; set; }
        [TypeConverter(typeof(FontSizeConverter))]
        public double Size { get; set; } = 30;

        public override string ToString() => Glyph;
    }

    public sealed class ImageSourceConverter : TypeConverter
    {
        /// <summary>
        /// An empty string gives null in this stub. Xamarin.Forms throws only on null and sends an
        /// empty string on to FromFile.
        /// </summary>
        public override object ConvertFromInvariantString(string value) => string.IsNullOrEmpty(value) ? null : (ImageSource)value;
    }

    public sealed class FileImageSourceConverter : TypeConverter
    {
        /// <summary>
        /// An empty string gives null here, while Xamarin.Forms throws only on null.
        /// </summary>
        public override object ConvertFromInvariantString(string value) => string.IsNullOrEmpty(value) ? null : new FileImageSource { File = value };
    }
}

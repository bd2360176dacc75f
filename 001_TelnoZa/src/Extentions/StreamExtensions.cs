using System;
using System.IO;
using SkiaSharp;

namespace TelnoZa.Extentions
{
    public static class StreamExtensions
    {
        /// <summary>
        /// The picture scaled down so that its longer side is at most maxSize, as JPEG; a picture already small enough,
        /// or data that is not a picture, is copied as it is.
        /// </summary>
        public static Stream ResizeImage(this Stream stream, int maxSize)
        {
            var data = new MemoryStream();
            // Copies from the stream's current position. The caller's stream is left at its end
            // and is not disposed.
            stream.CopyTo(data);
            data.Position = 0;

            using var bitmap = SKBitmap.Decode(data.ToArray());
            data.Position = 0;
            // Even the unchanged case returns the copy at position 0 with the original bytes, not
            // re-encoded.
            if (bitmap == null || Math.Max(bitmap.Width, bitmap.Height) <= maxSize)
            {
                return data;
            }

            // For example, 4000×3000 with maxSize 1000 gives a scale of 0.25 and an output of
            // 1000×750.
            var scale = (double)maxSize / Math.Max(bitmap.Width, bitmap.Height);
            var info = new SKImageInfo((int)Math.Round(bitmap.Width * scale), (int)Math.Round(bitmap.Height * scale));
            using var resized = bitmap.Resize(info, new SKSamplingOptions(SKCubicResampler.Mitchell));
            using var image = SKImage.FromBitmap(resized);
            var result = new MemoryStream();
            using var encoded = image.Encode(SKEncodedImageFormat.Jpeg, 90);
            encoded.SaveTo(result);
            result.Position = 0;
            return result;
        }
    }
}

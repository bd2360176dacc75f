// Stand-in for SkiaSharp.Extended.Svg: SKSvg reads an SVG's basic shapes (path, rect, circle, ellipse, line, poly*, g) into an SKPicture.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace SkiaSharp.Extended.Svg
{
    public class SKSvg
    {
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        public SKSvg() : this(new SKSize(0, 0)) { }
        public SKSvg(SKSize canvasSize) => CanvasSize = canvasSize;

        public SKSize CanvasSize { get; private set; }
        public SKRect ViewBox { get; private set; }
        public SKPicture Picture { get; private set; }

        public SKPicture Load(string filename)
        {
            using var stream = File.OpenRead(filename);
            return Load(stream);
        }

        public SKPicture Load(Stream stream)
        {
            var root = XDocument.Load(stream).Root ?? throw new InvalidDataException("No SVG root element.");
            float width = Length(root.Attribute("width")?.Value), height = Length(root.Attribute("height")?.Value);
            var box = Numbers(root.Attribute("viewBox")?.Value);
            ViewBox = box.Length == 4 ? SKRect.Create(box[0], box[1], box[2], box[3]) : SKRect.Create(0, 0, width, height);
            if (width <= 0) width = ViewBox.Width;
            if (height <= 0) height = ViewBox.Height;
            if (CanvasSize.Width <= 0 || CanvasSize.Height <= 0) CanvasSize = new SKSize(width, height);

            using var recorder = new SKPictureRecorder();
            var canvas = recorder.BeginRecording(SKRect.Create(CanvasSize));
            if (!ViewBox.IsEmpty)
            {
                canvas.Scale(CanvasSize.Width / ViewBox.Width, CanvasSize.Height / ViewBox.Height);
                canvas.Translate(-ViewBox.Left, -ViewBox.Top);
            }
            DrawChildren(canvas, root, new Style { Fill = SKColors.Black, Opacity = 1, StrokeWidth = 1 });
            Picture = recorder.EndRecording();
            return Picture;
        }

        class Style
        {
            public SKColor? Fill, Stroke;
            public float StrokeWidth, Opacity;
            public SKPathFillType FillType;
        }

        void DrawChildren(SKCanvas canvas, XElement parent, Style style)
        {
            foreach (var element in parent.Elements())
            {
                var own = Inherit(element, style);
                canvas.Save();
                var transform = element.Attribute("transform")?.Value;
                if (transform != null) canvas.Concat(Transform(transform));
                if (element.Name.LocalName == "g") DrawChildren(canvas, element, own);
                else
                {
                    using var path = Shape(element);
                    if (path != null) Paint(canvas, path, own);
                }
                canvas.Restore();
            }
        }

        static Style Inherit(XElement element, Style parent)
        {
            var style = new Style { Fill = parent.Fill, Stroke = parent.Stroke, StrokeWidth = parent.StrokeWidth, Opacity = parent.Opacity, FillType = parent.FillType };
            string Get(string name) => element.Attribute(name)?.Value ?? (element.Attribute("style")?.Value ?? "").Split(';')
                .Select(p => p.Split(':')).Where(p => p.Length == 2 && p[0].Trim() == name).Select(p => p[1].Trim()).FirstOrDefault();
            if (Get("fill") is string fill) style.Fill = Color(fill);
            if (Get("stroke") is string stroke) style.Stroke = Color(stroke);
            if (Get("stroke-width") is string width) style.StrokeWidth = Length(width);
            if (Get("fill-rule") is string rule) style.FillType = rule == "evenodd" ? SKPathFillType.EvenOdd : SKPathFillType.Winding;
            // In this stub, opacity and fill-opacity multiply into one factor that also dims the
            // stroke, so opacity 0.5 with fill-opacity 0.5 gives 0.25 for both fill and stroke.
            // The library applies fill-opacity to fills only and reads stroke-opacity for strokes.
            foreach (var name in new[] { "opacity", "fill-opacity" })
                if (Get(name) is string opacity) style.Opacity *= Length(opacity);
            return style;
        }

        static void Paint(SKCanvas canvas, SKPath path, Style style)
        {
            path.FillType = style.FillType;
            using var paint = new SKPaint { IsAntialias = true };
            if (style.Fill is SKColor fill)
            {
                paint.Style = SKPaintStyle.Fill;
                paint.Color = fill.WithAlpha((byte)(fill.Alpha * style.Opacity));
                canvas.DrawPath(path, paint);
            }
            if (style.Stroke is SKColor stroke && style.StrokeWidth > 0)
            {
                paint.Style = SKPaintStyle.Stroke;
                paint.StrokeWidth = style.StrokeWidth;
                paint.Color = stroke.WithAlpha((byte)(stroke.Alpha * style.Opacity));
                canvas.DrawPath(path, paint);
            }
        }

        static SKPath Shape(XElement e)
        {
            float A(string name) => Length(e.Attribute(name)?.Value);
            var path = new SKPath();
            switch (e.Name.LocalName)
            {
                case "path":
                    path.Dispose();
                    return SKPath.ParseSvgPathData(e.Attribute("d")?.Value ?? "");
                case "rect":
                    float rx = A("rx"), ry = A("ry");
                    path.AddRoundRect(SKRect.Create(A("x"), A("y"), A("width"), A("height")), rx > 0 ? rx : ry, ry > 0 ? ry : rx);
                    return path;
                case "circle":
                    path.AddCircle(A("cx"), A("cy"), A("r"));
                    return path;
                case "ellipse":
                    path.AddOval(new SKRect(A("cx") - A("rx"), A("cy") - A("ry"), A("cx") + A("rx"), A("cy") + A("ry")));
                    return path;
                case "line":
                    path.MoveTo(A("x1"), A("y1"));
                    path.LineTo(A("x2"), A("y2"));
                    return path;
                case "polygon":
                case "polyline":
                    var n = Numbers(e.Attribute("points")?.Value);
                    var points = Enumerable.Range(0, n.Length / 2).Select(i => new SKPoint(n[2 * i], n[2 * i + 1])).ToArray();
                    path.AddPoly(points, e.Name.LocalName == "polygon");
                    return path;
                // In this stub, any other element, such as text, image, use or defs, draws
                // nothing, and gradient fills reach Color as url(...) and paint black. The library
                // also renders text, images, use references and gradients.
                default:
                    path.Dispose();
                    return null;
            }
        }

        static SKMatrix Transform(string text)
        {
            var result = SKMatrix.Identity;
            foreach (var part in text.Split(')', StringSplitOptions.RemoveEmptyEntries))
            {
                var pieces = part.Split('(');
                if (pieces.Length != 2) continue;
                var v = Numbers(pieces[1]);
                // This stub treats other functions, such as skewX and skewY, as identity, while
                // the library applies them.
                var m = pieces[0].Trim().TrimStart(',').Trim() switch
                {
                    "translate" when v.Length > 0 => SKMatrix.CreateTranslation(v[0], v.Length > 1 ? v[1] : 0),
                    "scale" when v.Length > 0 => SKMatrix.CreateScale(v[0], v.Length > 1 ? v[1] : v[0]),
                    "rotate" when v.Length == 1 => SKMatrix.CreateRotationDegrees(v[0]),
                    "rotate" when v.Length == 3 => SKMatrix.CreateRotationDegrees(v[0], v[1], v[2]),
                    "matrix" when v.Length == 6 => new SKMatrix(v[0], v[2], v[4], v[1], v[3], v[5], 0, 0, 1),
                    _ => SKMatrix.Identity,
                };
                result = result.PreConcat(m);
            }
            return result;
        }

        static SKColor? Color(string text)
        {
            text = text.Trim();
            if (text == "none" || text == "transparent") return null;
            if (text.StartsWith("rgb(", StringComparison.Ordinal))
            {
                var v = Numbers(text.Substring(4).TrimEnd(')'));
                return v.Length >= 3 ? new SKColor((byte)v[0], (byte)v[1], (byte)v[2]) : SKColors.Black;
            }
            if (text.StartsWith("#", StringComparison.Ordinal) && text.Length == 4)
                text = "#" + string.Concat(text.Skip(1).Select(c => new string(c, 2)));
            if (SKColor.TryParse(text, out var color)) return color;
            var named = typeof(SKColors).GetField(text, System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.IgnoreCase);
            return named != null ? (SKColor)named.GetValue(null) : SKColors.Black;
        }

        static float Length(string text)
        {
            if (string.IsNullOrWhiteSpace(text)) return 0;
            text = text.Trim();
            var percent = text.EndsWith("%", StringComparison.Ordinal);
            text = text.TrimEnd('%').Replace("px", "").Replace("pt", "");
            return float.TryParse(text, NumberStyles.Float, Inv, out var value) ? (percent ? value / 100 : value) : 0;
        }

        static float[] Numbers(string text) => string.IsNullOrWhiteSpace(text) ? Array.Empty<float>()
            : text.Split(new[] { ' ', ',', '\t', '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries).Select(s => float.Parse(s, Inv)).ToArray();
    }
}

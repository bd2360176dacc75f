/*
 * Shows an SVG embedded as a manifest resource inside a WebView, sized from the SVG's own width
 * and height. Setting ImageName loads the resource text, parses its pixel size and requests a new
 * measure. OnMeasure then picks a size from the constraints, the layout options and the aspect
 * ratio, and hands it to SetContentSize. SetContentSize rewrites the SVG's width and height to
 * that size and sets the wrapping HTML page as Source, so each measure pass rebuilds the page.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using TelnoZa.Extentions;
using Xamarin.Forms;

namespace TelnoZa.Views.Controls
{
    public class SvgImage : WebView
    {
        public static readonly BindableProperty ImageNameProperty = BindableProperty.Create(nameof(ImageName), typeof(string), typeof(SvgImage), string.Empty,
            propertyChanged: OnImageNameChanged);

        public string ImageName
        {
            get => (string)GetValue(ImageNameProperty);
            set => SetValue(ImageNameProperty, value);
        }

        protected string _originalContent;

        private string _contentStr;

        protected double _svgHeight;

        protected double _svgWidth;

        private int _contentHeight;

        private int _contentWidth;

        /// <summary>
        /// Aspect ratio of width to height from the parsed SVG size, so 48x24 gives 2; if either
        /// parsed size is zero it falls back to the view's current Width / Height.
        /// </summary>
        private double _ratio => _svgHeight.Equal(0) || _svgWidth.Equal(0) ? Width / Height : _svgWidth / _svgHeight;

        public SvgImage()
        {
            // Disabled so that the web page does not take user interaction.
            IsEnabled = false;
        }

        private void SetImage(string imageName)
        {
            if (string.IsNullOrWhiteSpace(imageName))
            {
                Source = null;
                return;
            }

            // Resources are searched in the assembly of the runtime type, so a subclass in another
            // assembly looks in its own assembly.
            var assembly = this.GetType()?.Assembly;
            string res = FindResource(assembly, imageName);
            if (res == null)
            {
                Source = null;
                return;
            }

            var stream = assembly?.GetManifestResourceStream(res);
            if (stream == null)
            {
                Source = null;
                return;
            }

            using (var reader = new StreamReader(stream))
                _originalContent = reader.ReadToEnd();
            // The measure is invalidated only after parsing, so OnMeasure sees the new size and
            // ratio.
            TryParseImageSize(_originalContent);
            this.InvalidateMeasure();
        }

        protected string FindResource(Assembly assembly, string imageName)
        {
            // Any extension or folder in the name is dropped: "icons/arrow.png" looks for a
            // resource ending in ".arrow.svg", and the first match wins when several do.
            var pattern = Path.GetFileNameWithoutExtension(imageName) + ".svg";
            if (assembly == null)
                return null;

            var res = assembly.GetManifestResourceNames().FirstOrDefault(x => x.EndsWith("." + pattern));

            return res;
        }

        protected string CreateHtml(string svgContent)
        {
            // Transparent background with no padding or margin, so the SVG fills the page and
            // whatever is behind the view shows through.
            return "<html xmlns=\"http://www.w3.org/1999/xhtml\" style=\"background-color:transparent;\">" +
                 "<body id=\"body\" style=\"background-color:transparent;  padding: 0 !important; margin: 0 !important;\"; >" +
                 svgContent +
                 "</body></html>";
        }

        protected void TryParseImageSize(string svgContent)
        {
            var elem = XDocument.Parse(svgContent).Root;
            // A "px" suffix is stripped; a missing attribute or any other unit fails to parse and
            // leaves the size at 0, which sends _ratio to its fallback.
            double.TryParse(elem.Attribute("height")?.Value.Replace("px", string.Empty), NumberStyles.Float, CultureInfo.InvariantCulture, out _svgHeight);
            double.TryParse(elem.Attribute("width")?.Value.Replace("px", string.Empty), NumberStyles.Float, CultureInfo.InvariantCulture, out _svgWidth);

        }

        protected override Xamarin.Forms.SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
        {
            SizeRequest measureResult = base.OnMeasure(widthConstraint, heightConstraint);
            var size = Size.Zero;
            // With no constraints at all, only the explicit requests are used, and unset
            // (negative) requests become 0.
            if (double.IsInfinity(widthConstraint) && double.IsInfinity(heightConstraint))
            {
                size.Width = Math.Max(WidthRequest, 0);
                size.Height = Math.Max(HeightRequest, 0);
                measureResult.Request = size;
                return measureResult;
            }

            // A missing dimension is derived from the other through the ratio: width 300,
            // unbounded height and ratio 2 give an available height of 150.
            var availableWidth = double.IsInfinity(widthConstraint) ? heightConstraint * _ratio : widthConstraint;
            var availableHeight = double.IsInfinity(heightConstraint) ? widthConstraint / _ratio : heightConstraint;
            bool horizontalFillFlag = HorizontalOptions.Alignment == LayoutAlignment.Fill;
            bool verticalFillFlag = VerticalOptions.Alignment == LayoutAlignment.Fill;
            if (horizontalFillFlag && verticalFillFlag)
            {
                // Filling both ways fits the largest box of the right ratio into the available
                // space: 300x300 with ratio 2 gives 300 wide by 150 high.
                size.Width = Math.Min(availableHeight * (_ratio), availableWidth);
                size.Height = Math.Min(availableWidth / (_ratio), availableHeight);
            }
            else if (verticalFillFlag)
            {
                size.Height = availableHeight;
                size.Width = size.Height * _ratio;
            }
            else if (horizontalFillFlag)
            {
                size.Width = availableWidth;
                size.Height = size.Width / _ratio;
            }
            else
            {
                // Without fill, explicit requests win, with the missing one derived through the
                // ratio; otherwise the SVG's own size is used.
                size.Height = HeightRequest > 0 ? HeightRequest :
                                   WidthRequest > 0 ? WidthRequest / _ratio :
                                    _svgHeight;
                size.Width = WidthRequest > 0 ? WidthRequest :
                                   HeightRequest > 0 ? HeightRequest * _ratio :
                                    _svgWidth;
            }

            measureResult.Request = size;
            SetContentSize(size);
            return measureResult;
        }

        private double GetHeight(double heightConstrain)
        {
            if (this.HeightRequest > 0)
                return Math.Min(heightConstrain, this.HeightRequest);

            if (this.VerticalOptions.Alignment == LayoutAlignment.Fill)
                return heightConstrain;

            return Math.Min(heightConstrain, _svgHeight);
        }

        private double GetWidth(double widthConstrain)
        {
            if (this.WidthRequest > 0)
                return Math.Min(widthConstrain, this.WidthRequest);

            if (this.HorizontalOptions.Alignment == LayoutAlignment.Fill)
                return widthConstrain;

            return Math.Min(widthConstrain, _svgWidth);
        }

        private void SetContentSize(Size request)
        {
            // Sizes are truncated to whole units before being written into the SVG.
            var width = (int)request.Width;
            var height = (int)request.Height;

            _contentWidth = width;
            _contentHeight = height;

            if (string.IsNullOrWhiteSpace(_originalContent))
            {
                this.Source = null;
                return;
            }

            var document = XDocument.Parse(_originalContent);
            var root = document.Root;
            var heightP = root.Attribute("height");
            // Only attributes already present are replaced, so an SVG without width or height
            // keeps its own sizing.
            if (heightP != null)
            {
                heightP.Value = string.Format("{0}", height);
            }

            var widthP = root.Attribute("width");
            if (widthP != null)
            {
                widthP.Value = string.Format("{0}", width);
            }

            _contentStr = document.ToString();
            this.Source = new HtmlWebViewSource() { Html = CreateHtml(_contentStr) };
        }

        private static void OnImageNameChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // An unchanged name skips reloading; a null name reaches SetImage as null and clears
            // Source.
            if (Equals(oldValue, newValue))
                return;
            ((bindable as SvgImage))?.SetImage(newValue?.ToString());
        }
    }
}

using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TelnoZa.Extentions
{
    /// <summary>
    /// {ext:SVGName Error}: the file name "Error.svg" that SvgImage.ImageName looks up among the embedded resources
    /// (as ConnectionErrorPopUp does for "NoConnection.svg").
    /// </summary>
    [ContentProperty(nameof(ImageName))]
    public class SVGNameExtension : IMarkupExtension
    {
        private const string Extension = ".svg";

        public string ImageName { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            if (string.IsNullOrWhiteSpace(ImageName))
                return string.Empty;

            return ImageName.EndsWith(Extension, StringComparison.OrdinalIgnoreCase) ? ImageName : ImageName + Extension;
        }
    }
}

// Stand-in for FFImageLoading.Svg.Forms: SvgCachedImage, a CachedImage for SVG sources (nothing is drawn).
namespace FFImageLoading.Svg.Forms
{
    public class SvgCachedImage : FFImageLoading.Forms.CachedImage
    {
    }
}

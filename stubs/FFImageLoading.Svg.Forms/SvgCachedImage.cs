// Stand-in for the FFImageLoading SVG image view: a Xamarin.Forms Image holding Source and Aspect
// (a bound string becomes an ImageSource). Nothing is loaded or drawn.
using Xamarin.Forms;

namespace FFImageLoading.Svg.Forms
{
    public class SvgCachedImage : Image
    {
    }
}

// Namespaces the app imports without using anything from them.
namespace FFImageLoading
{
    internal static class NamespaceAnchor
    {
    }
}

namespace FFImageLoading.Forms
{
    internal static class NamespaceAnchor
    {
    }
}

namespace FFImageLoading.Forms.Args
{
    internal static class NamespaceAnchor
    {
    }
}

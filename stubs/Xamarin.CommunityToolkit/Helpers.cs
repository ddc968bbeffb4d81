// Stand-in for Xamarin.CommunityToolkit helpers: XCT.Init and the localization resource manager.
// Nothing is drawn.
using System.Globalization;
using System.Resources;

namespace Xamarin.CommunityToolkit.Helpers
{
    public static class XCT
    {
        /// <summary>The toolkit needs no platform set-up here.</summary>
        public static void Init()
        {
        }
    }

    public class LocalizationResourceManager
    {
        private ResourceManager resourceManager;

        public static LocalizationResourceManager Current { get; } = new LocalizationResourceManager();

        /// <summary>The UI culture the resources are read in.</summary>
        public CultureInfo CurrentCulture => CultureInfo.CurrentUICulture;

        public void Init(ResourceManager resource)
        {
            resourceManager = resource;
        }
    }
}

// Namespaces the app imports without using anything from them.
namespace Xamarin.CommunityToolkit
{
    internal static class NamespaceAnchor
    {
    }
}

namespace Xamarin.CommunityToolkit.Extensions
{
    internal static class NamespaceAnchor
    {
    }
}

namespace Xamarin.CommunityToolkit.UI.Views
{
    internal static class NamespaceAnchor
    {
    }
}

namespace Xamarin.CommunityToolkit.UI.Views.Options
{
    internal static class NamespaceAnchor
    {
    }
}

namespace Xamarin.CommunityToolkit.ObjectModel
{
    internal static class NamespaceAnchor
    {
    }
}

using Xamarin.CommunityToolkit.Helpers;

namespace Xamarin.CommunityToolkit.Initializer
{
    /// <summary>
    /// Xamarin Community Toolkit initializer
    /// </summary>
    internal sealed class XCTInitCaller
    {
        /// <summary>
        /// Method to call to initialize all the Xamarin Community Toolkit rendering customizations
        /// </summary>
        public void CallInit()
        {
            // Must run before any page uses the toolkit's renderers or effects, so platform
            // start-up calls this once before pages load.
            XCT.Init();
        }
    }
}

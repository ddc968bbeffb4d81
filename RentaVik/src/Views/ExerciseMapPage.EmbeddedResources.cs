using System.Collections.Generic;
using System.Reflection;
using System.Linq;
using Xamarin.Forms;

namespace RentaVik.Views
{
    public partial class ExerciseMapPage : ContentPage
    {
        /// <summary>
        /// Resolves files compiled into this assembly as manifest resources; names are cached once
        /// per process, so resources are looked up only in the assembly holding this type.
        /// </summary>
        internal static class Embedded
        {
            static readonly Assembly Assembly;
            static readonly string[] Resources;

            static Embedded()
            {
                Assembly = typeof(Embedded).GetTypeInfo().Assembly;
                // Taken once in the static constructor, so every lookup scans this fixed array.
                Resources = Assembly.GetManifestResourceNames();
            }

            /// <summary>
            /// Attempts to load an embedded file whose name ends with the supplied name.
            /// </summary>
            /// <returns>The loaded <see cref="System.IO.Stream"/> or null if the specified file could not be found.</returns>
            /// <param name="name">The file name of the resource to load.</param>
            public static System.IO.Stream Load(string name)
            {
                // First match wins: a short name like "map.json" also matches "worldmap.json", so
                // pass enough of the name to be unique. The default culture-sensitive comparison
                // applies.
                name = Resources.FirstOrDefault(n => n.EndsWith(name));

                System.IO.Stream stream = null;

                if (name != null)
                    stream = Assembly.GetManifestResourceStream(name);

                return stream;
            }

            /// <summary>
            /// Loads an embedded file by its full name, as returned by GetManifestResourceNames().
            /// </summary>
            /// <returns>The <see cref="System.IO.Stream"/> resource based on its name.</returns>
            /// <param name="resourceFullName">The full file name of the resource to load.</param>
            public static System.IO.Stream LoadWithFullName(string resourceFullName)
            {
                // No suffix search here; the name must match exactly.
                return Assembly.GetManifestResourceStream(resourceFullName);
            }

            /// <summary>
            /// Lists the names of all embedded files that contain "Domain.Resources", in order.
            /// </summary>
            /// <returns>An IEnumerable collection of resource names.</returns>
            public static IEnumerable<string> GetAllDomainResources()
            {
                // Sorting by full name gives callers a stable order across runs.
                return
                    from n in Resources
                    where n.Contains(@"Domain.Resources")
                    orderby n
                    select n;
            }

            /// <summary>
            /// Test to see if a file exists.
            /// </summary>
            /// <returns>True if the supplied name was found in the embedded resources</returns>
            /// <param name="name">The complete resource filename to test for.</param>
            public static bool Exists(string name)
            {
                // Requiring the ".Resources." prefix means a bare file name only matches files
                // directly inside a Resources folder.
                name = ".Resources." + name;
                name = Resources.FirstOrDefault(n => n.EndsWith(name));
                return name != null;
            }
        }
    }
}

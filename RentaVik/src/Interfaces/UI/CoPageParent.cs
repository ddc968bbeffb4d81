using Telerik.XamarinForms.DataControls;
using Xamarin.Forms;

namespace RentaVik.Interfaces.UI
{
    /// <summary>
    /// The parts of a code-built page that its sub-modules work on: the content, the main
    /// layout (the info frame) and the list.
    /// </summary>
    public class IGenericInitKit
    {
        public ContentView Content { get; set; }
        public Frame MainLayout { get; set; }
        public RadListView List { get; set; }
    }

    /// <summary>
    /// Holds a page's init kit for its sub-modules; the page's parts are built by the page
    /// itself, so there is nothing further to set up.
    /// </summary>
    public class CoPageParent
    {
        public IGenericInitKit Kit { get; }

        public CoPageParent(IGenericInitKit kit)
        {
            Kit = kit;
        }

        public void InitSubModules()
        {
        }
    }
}

// Stand-in helper for the Telerik gauge and chart: their non-visual parts (series, axes, ranges)
// take the owner's BindingContext, as the real controls do, so bindings set on them resolve.
using System.Collections;
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace Telerik.XamarinForms.DataVisualization
{
    internal static class BoundChildren
    {
        /// <summary>A collection whose added items take the owner's BindingContext.</summary>
        public static ObservableCollection<T> Collection<T>(BindableObject owner) where T : class
        {
            var items = new ObservableCollection<T>();
            items.CollectionChanged += (s, e) => Share(owner, e.NewItems);
            return items;
        }

        public static T Adopt<T>(BindableObject owner, T child) where T : class
        {
            if (child is BindableObject bindable)
            {
                BindableObject.SetInheritedBindingContext(bindable, owner.BindingContext);
            }
            return child;
        }

        public static void Share(BindableObject owner, IEnumerable children)
        {
            foreach (object child in children ?? new object[0])
            {
                Adopt(owner, child);
            }
        }
    }
}

// Namespaces the app imports without using anything from them.
namespace Telerik.XamarinForms.DataVisualization.Chart
{
    internal static class NamespaceAnchor
    {
    }
}

namespace Telerik.XamarinForms.ChartView
{
    internal static class NamespaceAnchor
    {
    }
}

namespace Telerik.XamarinForms.ChartEngine
{
    internal static class NamespaceAnchor
    {
    }
}

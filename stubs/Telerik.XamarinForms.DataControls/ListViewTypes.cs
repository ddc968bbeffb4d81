// Stand-in for the Telerik list view's helper types: cells, layout definition, enums and event args.
// Nothing is drawn.
using System;
using Xamarin.Forms;

namespace Telerik.XamarinForms.DataControls.ListView
{
    public enum SelectionMode
    {
        None,
        Single
    }

    /// <summary>Template root whose View the list shows for one item.</summary>
    [ContentProperty(nameof(View))]
    public class ListViewTemplateCell : BindableObject
    {
        public View View { get; set; }
    }

    /// <summary>Grid layout settings; held only, the stand-in list stacks its items.</summary>
    public class ListViewGridLayout
    {
        public int SpanCount { get; set; }

        public double HorizontalItemSpacing { get; set; }

        public double VerticalItemSpacing { get; set; }

        public double ItemLength { get; set; }
    }

    public class ItemTapEventArgs : EventArgs
    {
        public ItemTapEventArgs(object item)
        {
            Item = item;
        }

        public object Item { get; }
    }

    public class ReorderEndedEventArgs : EventArgs
    {
        public ReorderEndedEventArgs(object item, object destinationItem)
        {
            Item = item;
            DestinationItem = destinationItem;
        }

        public object Item { get; }

        public object DestinationItem { get; }
    }

    public class PullToRefreshRequestedEventArgs : EventArgs
    {
    }
}

// Namespaces the app imports without using anything from them.
namespace Telerik.XamarinForms.DataControls.ListView.Commands
{
    internal static class NamespaceAnchor
    {
    }
}

namespace Telerik.XamarinForms.DataGrid
{
    internal static class NamespaceAnchor
    {
    }
}

// Stand-in for the Telerik common assembly: only the types RentaVik refers to. Nothing is drawn.
using System;

namespace Telerik.XamarinForms.Common
{
    /// <summary>Carries the old and new value of a changed property (e.g. a calendar selection).</summary>
    public class ValueChangedEventArgs<T> : EventArgs
    {
        public ValueChangedEventArgs(T oldValue, T newValue)
        {
            OldValue = oldValue;
            NewValue = newValue;
        }

        public T OldValue { get; }

        public T NewValue { get; }
    }
}

// Namespaces the app imports without using anything from them.
namespace Telerik.XamarinForms.Common.Data
{
    internal static class NamespaceAnchor
    {
    }
}

namespace Telerik.XamarinForms.Common.Model
{
    internal static class NamespaceAnchor
    {
    }
}

namespace Telerik.Data.Core
{
    /// <summary>Target of the app's <c>using static Telerik.Data.Core.ChartData;</c>; no member is used.</summary>
    public static class ChartData
    {
    }
}

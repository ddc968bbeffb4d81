using System;

namespace RentaVik.Views
{
    /// <summary>
    /// Debug checks that a layout's binding target is in place.
    /// </summary>
    public static class DragTargetExtensions
    {
        public static T ThrowIfDraginTargetNull<T>(this T target)
        {
            if (target == null)
            {
                throw new ArgumentNullException(nameof(target));
            }
            return target;
        }
    }
}

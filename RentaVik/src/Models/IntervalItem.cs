/*
 * Named, colored numeric value whose auto-properties raise no change notifications.
 */
using Prism.Mvvm;
using Xamarin.Forms;

namespace RentaVik.Models
{
    public class IntervalItem : BindableBase
    {
        public string Name { get; set; }
        public Color Color { get; set; }
        public double Value { get; set; }
    }
}

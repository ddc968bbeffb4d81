/*
 * Category and value pair using plain auto-properties that raise no change notification.
 */
using Prism.Mvvm;

namespace RentaVik.Models.ExerciseLog
{
    public class CategoricalData : BindableBase
    {
        public object Category { get; set; }

        public double Value { get; set; }
    }
}

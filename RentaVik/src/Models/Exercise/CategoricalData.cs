/*
 * A bindable category and value pair; Category is typed object, so any value can act as the
 * category, and both setters raise change notifications.
 */
using Prism.Mvvm;

namespace RentaVik.Models.Exercise
{
    public class CategoricalData : BindableBase
    {
        private object _category;
        public object Category
        {
            get => _category;
            set => SetProperty(ref _category, value);
        }
        private int _value;
        public int Value
        {
            get => _value;
            set => SetProperty(ref _value, value);
        }
    }
}

/*
 * Binding converter that inverts a boolean for display. Only one-way binding is supported, because
 * converting back throws.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace RentaVik.Converters
{
    public class BooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null or non-bool value throws on this cast instead of producing a result.
            return !(bool)value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}

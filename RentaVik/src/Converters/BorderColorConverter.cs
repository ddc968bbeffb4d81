/*
 * Binding converter that picks a border color. The result is red when the bound integer equals the
 * integer passed as the converter parameter, and black otherwise.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace RentaVik.Converters
{
    public class BorderColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var current = (int)value;
            // The parameter must be non-null and parse as an int. For example, with parameter "2",
            // a bound value of 2 gives red and 3 gives black.
            var param = int.Parse(parameter.ToString());

            return current == param ? Color.Red : Color.Black;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}

/*
 * Binding converter that passes a bound integer through unchanged, except that 0 is replaced by 1.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace RentaVik.Converters
{
    public class HRZeroConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var current = (int)value;
            // For example, 0 becomes 1 and 5 stays 5. A null or non-int value throws on the cast
            // above.
            if (current == 0)
                current = 1;

            return current;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}

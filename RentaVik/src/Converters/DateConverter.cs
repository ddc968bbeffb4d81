/*
 * Binding converter that reformats a timestamp string into a date part and a time part joined by a
 * space.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace RentaVik.Converters
{
    public class DateConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var current = (string)value;
            // Keeps characters 0–9 and 11–18 and drops character 10. An input shaped like
            // yyyy-MM-ddTHH:mm:ss becomes yyyy-MM-dd HH:mm:ss, and a string shorter than 19
            // characters throws.
            return current.Substring(0, 10) + " " + current.Substring(11, 8);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}

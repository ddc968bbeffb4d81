/*
 * Binding converter that joins a list of strings with single spaces. An empty list gives an empty
 * string.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Xamarin.Forms;

namespace RentaVik.Converters
{
    public class WeekConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            List<string> current = (List<string>)value;
            if (current.Count == 0)
                return "";

            string result = "";
            for (int i = 0; i < current.Count; i++)
            {
                result += $"{current[i]} ";
            }
            // Each item is appended with a trailing space, and the last space is cut here. For
            // example, ["Mon","Wed"] builds "Mon Wed " and returns "Mon Wed".
            return result.Substring(0, result.Length - 1);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}

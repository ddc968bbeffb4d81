/*
 * Multi-binding converter that shows two bound DateTime values as a yyyy-MM-dd range joined by " ~
 * ". When either date is missing, it returns the fixed placeholder text instead.
 */
using System;
using System.Globalization;
using Xamarin.Forms;
namespace RentaVik.Converters
{
    public class MultiDateConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values.Length < 1)
                return "無";
            if (values[0] == null || values[1] == null)
                return "無";

            var start = (DateTime)values[0];
            var end = (DateTime)values[1];
            // DateTime.MinValue counts as unset, so a default start or end also gives the
            // placeholder instead of a range.
            if (start == DateTime.MinValue || end == DateTime.MinValue)
                return "無";
            return $"{start:yyyy-MM-dd} ~ {end:yyyy-MM-dd}";

        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}

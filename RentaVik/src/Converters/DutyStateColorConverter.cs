/*
 * Binding converter that maps an integer duty state to a display color. States 0 and 1 get fixed
 * hex colors, and state 2 gets light gray.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace RentaVik.Converters
{
    public class DutyStateColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Transparent is the fallback for any other integer and for a value that is not an
            // int, including null. Those inputs give an invisible color instead of an exception.
            Color result = Color.Transparent;

            if (value is int intValue)
            {
                switch (intValue)
                {
                    case 0:
                        result = Color.FromHex("3E53A1");
                        break;
                    case 1:
                        result = Color.FromHex("4CBB17");
                        break;
                    case 2:
                        result = Color.LightGray;
                        break;
                }
            }

            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}

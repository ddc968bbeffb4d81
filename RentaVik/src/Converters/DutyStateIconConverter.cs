/*
 * Binding converter that maps an integer duty state of 0, 1 or 2 to a one-character string. Each
 * character is built from a fixed code point and is meant to be shown as an icon.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace RentaVik.Converters
{
    public class DutyStateIconConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Any other integer, a non-int or null yields an empty string, so nothing is drawn.
            string result = string.Empty;

            if (value is int intValue)
            {
                switch (intValue)
                {
                    case 0:
                        result = '\uF64A'.ToString();
                        break;
                    case 1:
                        result = '\uF70C'.ToString();
                        break;
                    case 2:
                        result = '\uF128'.ToString();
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

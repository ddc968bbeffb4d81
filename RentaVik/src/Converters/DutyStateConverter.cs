/*
 * Binding converter that maps an integer duty state to localized text from the app resources.
 * State 0 gives the ClockIn string, 1 gives ClockOut and 2 gives Unknown.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace RentaVik.Converters
{
    public class DutyStateConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // An empty string is returned for any other integer and for a non-int or null value.
            // The bound label then shows nothing instead of failing.
            string result = string.Empty;

            if (value is int intValue)
            {
                switch (intValue)
                {
                    case 0:
                        result = Resources.AppResources.ClockIn;
                        break;
                    case 1:
                        result = Resources.AppResources.ClockOut;
                        break;
                    case 2:
                        result = Resources.AppResources.Unknown;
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

/*
 * Binding converter that formats an integer count of seconds as a clock string: mm:ss under an
 * hour and hh:mm:ss from an hour up.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace RentaVik.Converters
{
    public class MinuteConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A non-int or null value skips the formatting and returns this empty string.
            string result = string.Empty;

            if (value is int)
            {
                double seconds = (int)value;
                TimeSpan t = TimeSpan.FromSeconds(seconds);
                // For example, 125 gives 02:05 and 3725 gives 01:02:05. t.Hours excludes whole
                // days, so 90000 seconds shows 01:00:00.
                if (seconds >= 3600)
                {
                    result = string.Format("{0:D2}:{1:D2}:{2:D2}", t.Hours, t.Minutes, t.Seconds);
                }
                else
                {
                    result = string.Format("{0:D2}:{1:D2}", t.Minutes, t.Seconds);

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

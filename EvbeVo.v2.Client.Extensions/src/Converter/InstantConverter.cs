/*
 * Formats a NodaTime Instant as a DateTime string, using the converter parameter as the format,
 * and shows any other value as DateTime.MinValue in that format. The value last given to Convert
 * is stored in OriginalValue, and ConvertBack returns it, ignoring the edited text.
 */
using System;
using System.Globalization;
using Xamarin.Forms;
using NodaTime;
using EvbeVo.v2.Client.Extensions.Helper;

namespace EvbeVo.v2.Client.Extensions.Converter
{
    public class InstantConverter : IValueConverter
    {
        public object OriginalValue;

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            OriginalValue = value;

            switch (OriginalValue)
            {
                case Instant instant:
                    {
                        // Shown as the clock time in Amsterdam (Functions.GetTimeZone), with
                        // Kind Unspecified.
                        var dateTime = instant.ToUnspecifiedDateTime();
                        // A null parameter here gives the default DateTime format.
                        return dateTime.ToString(parameter?.ToString());
                    }
                default:
                    return DateTime.MinValue.ToString(parameter.ToString());
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return OriginalValue;
        }
    }
}

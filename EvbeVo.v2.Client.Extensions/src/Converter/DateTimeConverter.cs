/*
 * Formats a bound DateTime with the format string passed as the converter parameter. Any other
 * value, null included, is shown as DateTime.MinValue in that format. The last value passed in is
 * kept in OriginalValue, and ConvertBack hands it back unchanged.
 */
using System;
using System.Globalization;
using Xamarin.Forms;
using NodaTime;
using EvbeVo.v2.Client.Extensions.Helper;

namespace EvbeVo.v2.Client.Extensions.Converter
{
    public class DateTimeConverter : IValueConverter
    {
        public object OriginalValue;

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            OriginalValue = value;

            switch (OriginalValue)
            {
                case DateTime dateTime:
                    {
                        return dateTime.ToString(parameter.ToString());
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

/*
 * Returns true when the value's text is not null, empty or whitespace, so a string of spaces gives
 * false and the number 0 gives true.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace EvbeVo.v2.Client.Extensions.Converter
{
    public class NotNullConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !string.IsNullOrWhiteSpace(value?.ToString());
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return new NotImplementedException();
        }
    }
}

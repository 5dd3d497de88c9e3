/*
 * Returns true only when the value is null or its ToString returns null. Unlike NotNullConverter,
 * an empty or whitespace string gives false here.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace EvbeVo.v2.Client.Extensions.Converter
{
    public class NullConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value?.ToString() == null) { return true; }
            return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return new NotImplementedException();
        }
    }
}

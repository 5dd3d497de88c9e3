/*
 * Inverts a bound bool in both directions, so it works in two-way bindings. A null value throws
 * when unboxed, and a non-bool value throws on the cast.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace EvbeVo.v2.Client.Extensions.Converter
{
    public class NegateBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(bool)value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(bool)value;
        }
    }
}

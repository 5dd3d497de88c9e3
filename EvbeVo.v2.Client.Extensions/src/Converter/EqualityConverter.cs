/*
 * Compares a bound value's text with the Text of a Label passed as the converter parameter and
 * returns the string "1" on a match or "0" otherwise. Conversion back is not supported.
 */
using System;
using System.Globalization;

namespace EvbeVo.v2.Client.Extensions.Converter
{
    public class EqualityConverter : Xamarin.Forms.Element, Xamarin.Forms.IValueConverter, System.ComponentModel.INotifyPropertyChanged
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null value with a null or non-Label parameter compares null with null and gives
            // "1".
            if (value?.ToString() == (parameter as Xamarin.Forms.Label)?.Text)
            {
                return "1";
            }
            else
            {
                return "0";
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}

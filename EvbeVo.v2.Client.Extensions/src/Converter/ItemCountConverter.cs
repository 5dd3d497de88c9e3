/*
 * Shows the number of items in a bound list as text, and "0" for null or anything that is not an
 * IList of object.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Xamarin.Forms;

namespace EvbeVo.v2.Client.Extensions.Converter
{
    public class ItemCountConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // IList<T> is invariant, so a List<string> fails this test and also shows "0".
            if (value is IList<dynamic> asListObj)
            {
                return asListObj.Count.ToString();
            }
            return "0";
        }

        public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            return new NotImplementedException();
        }
    }
}

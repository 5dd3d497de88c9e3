using System;
using System.Collections.Generic;
using System.Globalization;
using Xamarin.Forms;

namespace EvbeVo.v2.Client.Extensions.Converter
{
    public class EnumToIntConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null value gives 0. An enum value is boxed as its enum type, so it is converted,
            // not unboxed as an int.
            return value == null ? 0 : System.Convert.ToInt32(value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Parses a member name or number into targetType. A null value throws.
            return Enum.Parse(targetType, value?.ToString());
        }
    }
}

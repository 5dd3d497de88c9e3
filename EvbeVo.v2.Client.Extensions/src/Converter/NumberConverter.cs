/*
 * Shows a bound number as text and null as "0", and parses edited text back into the binding's
 * numeric type, treating Nullable types as their underlying type.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace EvbeVo.v2.Client.Extensions.Converter
{
    public class NumberConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null)
            {
                return value.ToString();
            }
            return 0.ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                var text = value as string;
                // Empty text converts back as zero rather than null, even for a Nullable target.
                if (string.IsNullOrEmpty(text))
                {
                    text = 0.ToString();
                }
                Type type = Nullable.GetUnderlyingType(targetType) ?? targetType;

                return System.Convert.ChangeType(text, type);
            }
            catch (Exception ex)
            {
                // Text that does not parse, such as "12a" for an int, also falls back to zero of
                // the target type.
                Type type = Nullable.GetUnderlyingType(targetType) ?? targetType;
                return System.Convert.ChangeType(0.ToString(), type);
            }
        }
    }
}

/*
 * Shows a bound value as text, using the parameter's text when the value is null, and parses
 * edited text back into the binding's target type, treating Nullable types as their underlying
 * type.
 */
using System;
using System.Globalization;
using System.Reflection;
using Xamarin.Forms;

namespace EvbeVo.v2.Client.Extensions.Converter
{
    public class GenericConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null)
            {
                return value.ToString();
            }
            return parameter.ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string text = value as string;
            if (string.IsNullOrEmpty(text))
            {
                // For empty text, a non-nullable value type such as int gets the parameter back,
                // while reference and Nullable types get null.
                return targetType.GetTypeInfo().IsValueType && Nullable.GetUnderlyingType(targetType) == (Type)null ? parameter : (object)null;
            }
            Type type = Nullable.GetUnderlyingType(targetType) ?? targetType;

            return System.Convert.ChangeType(text, type);
        }
    }
}

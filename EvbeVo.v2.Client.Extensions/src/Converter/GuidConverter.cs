/*
 * Shows a value as its string and null as empty text, and parses text back into a Guid. Null
 * converts back to a null Guid?.
 */
using System;
using System.Globalization;
using Xamarin.Forms;
using EvbeVo.v2.Shared.Common.Models;
using Newtonsoft.Json;

namespace EvbeVo.v2.Client.Extensions.Converter
{
    public class GuidConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (value ?? "").ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value != null ? new Guid(value.ToString()) : (Guid?)null;
        }
    }
}

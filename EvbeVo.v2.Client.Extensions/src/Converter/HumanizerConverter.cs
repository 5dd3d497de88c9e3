/*
 * Turns bound text into readable words with Humanizer and reverses that with Dehumanize, so
 * "SomePropertyName" shows as "Some property name". Null is treated as empty text in both
 * directions.
 */
using Syncfusion.Data;
using System;
using System.Globalization;
using Xamarin.Forms;
using NodaTime;
using Humanizer;

namespace EvbeVo.v2.Client.Extensions.Converter
{
    public class HumanizerConverter : IValueConverter
    {
        public object OriginalValue;

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var valToHumanize = value?.ToString() ?? "";
            return valToHumanize.Humanize();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var valToHumanize = value?.ToString() ?? "";
            return valToHumanize.Dehumanize();
        }
    }
}

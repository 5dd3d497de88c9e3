using System;
using System.Globalization;
using Xamarin.Forms;

namespace EvbeVo.v2.Client.Extensions.Converter
{
    /// <summary>
    /// Cuts a text to the number of characters given as parameter and marks the cut with "...";
    /// without a usable parameter the text stays whole.
    /// </summary>
    public class ShorteningConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var text = value?.ToString();
            if (text == null || !int.TryParse(parameter?.ToString(), out var length) || length < 0 || text.Length <= length)
                return text;

            return text.Substring(0, length) + "...";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}

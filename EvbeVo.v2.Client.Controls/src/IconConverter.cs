using System;
using System.Globalization;
using EvbeVo.v2.Client.Extensions.Icons;
using Xamarin.Forms;

namespace EvbeVo.v2.Client.Controls
{
    /// <summary>
    /// Binds an icon code (e.g. "fas-folder") to the glyph text of the icon font.
    /// </summary>
    public class IconConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var icon = value as string;
            return string.IsNullOrEmpty(icon) ? string.Empty : IconFunctions.GetFontIcon(icon);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}

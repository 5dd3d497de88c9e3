using System;
using System.Globalization;
using Xamarin.Forms;

namespace EvbeVo.v2.Client.ViewModels.Helpers
{
    public partial class CustomConverter : IValueConverter
    {
        // Nothing binds through this converter; it hands values on unchanged both ways.
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => value;
    }
}

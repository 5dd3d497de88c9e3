using System;
using System.Globalization;
using EvbeVo.v2.Client.Localization;
using Xamarin.Forms;

namespace EvbeVo.v2.Client.Extensions.Converter
{
    /// <summary>
    /// Titles the plan-list groups, whose keys are the day buckets of an appointment's SortOrder:
    /// 99 past, 0 today, 1 tomorrow, 5 the coming five days, 10 later.
    /// </summary>
    public class SortOrderTitleConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            switch (value is IConvertible ? System.Convert.ToInt32(value, CultureInfo.InvariantCulture) : -1)
            {
                case 99:
                    return AppResources.Past;
                case 0:
                    return AppResources.Today;
                case 1:
                    return AppResources.Tomorrow;
                case 5:
                    return AppResources.CommingFiveDays;
                case 10:
                    return AppResources.MoreThanFiveDays;
                default:
                    return value?.ToString();
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}

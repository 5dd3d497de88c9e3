/*
 * Builds the caption text of an SfDataGrid group row from the group's summary details, using the
 * view of the grid passed as the converter parameter. Values that are not groups give null, and
 * ConvertBack also gives null.
 */
using System;
using System.Globalization;
using Syncfusion.Data;
using Syncfusion.SfDataGrid.XForms;

namespace EvbeVo.v2.Client.Extensions.Converter
{
    public class GroupCaptionConverter : Xamarin.Forms.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if ((value as Group) != null)
            {
                SfDataGrid grid = (SfDataGrid)parameter;

                return Syncfusion.Data.SummaryCreator.GetSummaryDisplayTextForRow(
                    (value as Group).SummaryDetails,
                    grid.View,
                    null);
            }

            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}

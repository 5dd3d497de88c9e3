// Stand-in for Syncfusion.SfPicker.XForms: a Forms date picker holding Date, shown in Format; the
// header texts only show when ShowHeader is set.
using System;
using Xamarin.Forms;

namespace Syncfusion.XForms.Pickers
{
    public enum DateFormat
    {
        dd_MM_yyyy,
        MM_dd_yyyy,
        yyyy_MM_dd
    }

    public class SfDatePicker : ContentView
    {
        public static readonly BindableProperty DateProperty =
            BindableProperty.Create(nameof(Date), typeof(DateTime), typeof(SfDatePicker), DateTime.Today, BindingMode.TwoWay,
                propertyChanged: (b, o, n) => ((SfDatePicker)b).mPicker.Date = (DateTime)n);

        public static readonly BindableProperty FormatProperty =
            BindableProperty.Create(nameof(Format), typeof(DateFormat), typeof(SfDatePicker), DateFormat.dd_MM_yyyy,
                propertyChanged: (b, o, n) => ((SfDatePicker)b).mPicker.Format = ((DateFormat)n).ToString().Replace('_', '-'));

        public static readonly BindableProperty ShowHeaderProperty =
            BindableProperty.Create(nameof(ShowHeader), typeof(bool), typeof(SfDatePicker), true, propertyChanged: (b, o, n) => ((SfDatePicker)b).ShowHeaders());

        public static readonly BindableProperty DayHeaderTextProperty =
            BindableProperty.Create(nameof(DayHeaderText), typeof(string), typeof(SfDatePicker), "Day", propertyChanged: (b, o, n) => ((SfDatePicker)b).ShowHeaders());

        public static readonly BindableProperty MonthHeaderTextProperty =
            BindableProperty.Create(nameof(MonthHeaderText), typeof(string), typeof(SfDatePicker), "Month", propertyChanged: (b, o, n) => ((SfDatePicker)b).ShowHeaders());

        public static readonly BindableProperty YearHeaderTextProperty =
            BindableProperty.Create(nameof(YearHeaderText), typeof(string), typeof(SfDatePicker), "Year", propertyChanged: (b, o, n) => ((SfDatePicker)b).ShowHeaders());

        private readonly DatePicker mPicker = new DatePicker { Format = "dd-MM-yyyy" };
        private readonly Label mHeader = new Label();

        public SfDatePicker()
        {
            mPicker.DateSelected += (s, e) => Date = e.NewDate;
            var layout = new StackLayout();
            layout.Children.Add(mHeader);
            layout.Children.Add(mPicker);
            Content = layout;
            ShowHeaders();
        }

        public DateTime Date
        {
            get => (DateTime)GetValue(DateProperty);
            set => SetValue(DateProperty, value);
        }

        public DateFormat Format
        {
            get => (DateFormat)GetValue(FormatProperty);
            set => SetValue(FormatProperty, value);
        }

        public bool ShowHeader
        {
            get => (bool)GetValue(ShowHeaderProperty);
            set => SetValue(ShowHeaderProperty, value);
        }

        public string DayHeaderText
        {
            get => (string)GetValue(DayHeaderTextProperty);
            set => SetValue(DayHeaderTextProperty, value);
        }

        public string MonthHeaderText
        {
            get => (string)GetValue(MonthHeaderTextProperty);
            set => SetValue(MonthHeaderTextProperty, value);
        }

        public string YearHeaderText
        {
            get => (string)GetValue(YearHeaderTextProperty);
            set => SetValue(YearHeaderTextProperty, value);
        }

        private void ShowHeaders()
        {
            mHeader.IsVisible = ShowHeader;
            // The three header texts are joined into one label above the platform date picker,
            // while the library control shows each text above its own day, month or year column.
            mHeader.Text = string.Join(" / ", DayHeaderText, MonthHeaderText, YearHeaderText);
        }
    }
}

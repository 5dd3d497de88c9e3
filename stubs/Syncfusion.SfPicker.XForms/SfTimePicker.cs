// Stand-in for Syncfusion.SfPicker.XForms: a Forms time picker holding Time, shown in Format. A
// picked time is rounded to the nearest MinuteInterval; with EnableLooping a time rounded past
// midnight wraps to the start of the day, else it stays at the last interval of the day.
using System;
using Xamarin.Forms;

namespace Syncfusion.XForms.Pickers
{
    public enum TimeFormat
    {
        HH_mm,
        HH_mm_ss,
        h_mm_tt,
        h_mm_ss_tt
    }

    public class SfTimePicker : ContentView
    {
        public static readonly BindableProperty TimeProperty =
            BindableProperty.Create(nameof(Time), typeof(TimeSpan), typeof(SfTimePicker), TimeSpan.Zero, BindingMode.TwoWay,
                propertyChanged: (b, o, n) => ((SfTimePicker)b).ShowTime((TimeSpan)n));

        public static readonly BindableProperty FormatProperty =
            BindableProperty.Create(nameof(Format), typeof(TimeFormat), typeof(SfTimePicker), TimeFormat.HH_mm,
                propertyChanged: (b, o, n) => ((SfTimePicker)b).mPicker.Format = FormatString((TimeFormat)n));

        public static readonly BindableProperty MinuteIntervalProperty =
            BindableProperty.Create(nameof(MinuteInterval), typeof(int), typeof(SfTimePicker), 1);

        public static readonly BindableProperty EnableLoopingProperty =
            BindableProperty.Create(nameof(EnableLooping), typeof(bool), typeof(SfTimePicker), false);

        public static readonly BindableProperty ShowHeaderProperty =
            BindableProperty.Create(nameof(ShowHeader), typeof(bool), typeof(SfTimePicker), true, propertyChanged: (b, o, n) => ((SfTimePicker)b).ShowHeaders());

        public static readonly BindableProperty HourHeaderTextProperty =
            BindableProperty.Create(nameof(HourHeaderText), typeof(string), typeof(SfTimePicker), "Hour", propertyChanged: (b, o, n) => ((SfTimePicker)b).ShowHeaders());

        public static readonly BindableProperty MinutesHeaderTextProperty =
            BindableProperty.Create(nameof(MinutesHeaderText), typeof(string), typeof(SfTimePicker), "Minutes", propertyChanged: (b, o, n) => ((SfTimePicker)b).ShowHeaders());

        public static readonly BindableProperty SelectedItemTextColorProperty =
            BindableProperty.Create(nameof(SelectedItemTextColor), typeof(Color), typeof(SfTimePicker), Color.Default, propertyChanged: (b, o, n) => ((SfTimePicker)b).mPicker.TextColor = (Color)n);

        private readonly TimePicker mPicker = new TimePicker { Format = FormatString(TimeFormat.HH_mm) };
        private readonly Label mHeader = new Label();
        private bool mShowingTime;

        public SfTimePicker()
        {
            mPicker.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == TimePicker.TimeProperty.PropertyName && !mShowingTime)
                    Time = Round(mPicker.Time);
            };
            var layout = new StackLayout();
            layout.Children.Add(mHeader);
            layout.Children.Add(mPicker);
            Content = layout;
            ShowHeaders();
        }

        public TimeSpan Time
        {
            get => (TimeSpan)GetValue(TimeProperty);
            set => SetValue(TimeProperty, value);
        }

        public TimeFormat Format
        {
            get => (TimeFormat)GetValue(FormatProperty);
            set => SetValue(FormatProperty, value);
        }

        public int MinuteInterval
        {
            get => (int)GetValue(MinuteIntervalProperty);
            set => SetValue(MinuteIntervalProperty, value);
        }

        public bool EnableLooping
        {
            get => (bool)GetValue(EnableLoopingProperty);
            set => SetValue(EnableLoopingProperty, value);
        }

        public bool ShowHeader
        {
            get => (bool)GetValue(ShowHeaderProperty);
            set => SetValue(ShowHeaderProperty, value);
        }

        public string HourHeaderText
        {
            get => (string)GetValue(HourHeaderTextProperty);
            set => SetValue(HourHeaderTextProperty, value);
        }

        public string MinutesHeaderText
        {
            get => (string)GetValue(MinutesHeaderTextProperty);
            set => SetValue(MinutesHeaderTextProperty, value);
        }

        public Color SelectedItemTextColor
        {
            get => (Color)GetValue(SelectedItemTextColorProperty);
            set => SetValue(SelectedItemTextColorProperty, value);
        }

        private static string FormatString(TimeFormat format)
        {
            switch (format)
            {
                case TimeFormat.HH_mm_ss: return "HH:mm:ss";
                case TimeFormat.h_mm_tt: return "h:mm tt";
                case TimeFormat.h_mm_ss_tt: return "h:mm:ss tt";
                default: return "HH:mm";
            }
        }

        /// <summary>A time set from outside stays as it is and shows its time of day (24:00 shows as 00:00); only a picked time is rounded.</summary>
        private void ShowTime(TimeSpan time)
        {
            mShowingTime = true;
            mPicker.Time = TimeSpan.FromTicks(time.Ticks % TimeSpan.TicksPerDay);
            mShowingTime = false;
        }

        private TimeSpan Round(TimeSpan time)
        {
            var interval = Math.Max(1, MinuteInterval);
            var minutes = (int)Math.Round(time.TotalMinutes / interval) * interval;
            if (minutes >= 24 * 60)
                minutes = EnableLooping ? minutes - 24 * 60 : 24 * 60 - interval;
            return TimeSpan.FromMinutes(minutes);
        }

        private void ShowHeaders()
        {
            mHeader.IsVisible = ShowHeader;
            // Both header texts are joined into one label above the platform time picker, while
            // the library control shows each text above its own column.
            mHeader.Text = string.Join(" : ", HourHeaderText, MinutesHeaderText);
        }
    }
}

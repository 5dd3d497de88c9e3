// Stand-in for Syncfusion.SfSchedule.XForms: the settings, mapping and style objects the schedule's
// XAML and the calendar view model set.
using Xamarin.Forms;

namespace Syncfusion.SfSchedule.XForms
{
    public enum ScheduleView
    {
        DayView,
        WeekView,
        WorkWeekView,
        MonthView,
        TimelineView
    }

    public enum ViewLayoutOptions
    {
        Overlay,
        Hybrid
    }

    /// <summary>Names the properties of the DataSource items that hold an appointment's parts.</summary>
    public class ScheduleAppointmentMapping
    {
        public string SubjectMapping { get; set; }

        public string StartTimeMapping { get; set; }

        public string EndTimeMapping { get; set; }

        public string StartTimeZoneMapping { get; set; }

        public string EndTimeZoneMapping { get; set; }

        public string ColorMapping { get; set; }
    }

    public class AppointmentStyle
    {
        public Color TextColor { get; set; } = Color.Default;

        public Color BorderColor { get; set; } = Color.Default;

        public double BorderCornerRadius { get; set; }

        public double BorderWidth { get; set; }
    }

    public class DayLabelSettings
    {
        public string TimeFormat { get; set; } = "HH:mm";
    }

    public class WeekLabelSettings
    {
        public string TimeFormat { get; set; } = "HH:mm";
    }

    public class WorkWeekLabelSettings
    {
        public string TimeFormat { get; set; } = "HH:mm";
    }

    public class DayViewSettings
    {
        public double WorkStartHour { get; set; } = 9;

        /// <summary>
        /// WorkEndHour is never read in this stub; Syncfusion's schedule marks the end of working
        /// hours with it.
        /// </summary>
        public double WorkEndHour { get; set; } = 18;

        public DayLabelSettings DayLabelSettings { get; set; } = new DayLabelSettings();
    }

    public class WeekViewSettings
    {
        public double WorkStartHour { get; set; } = 9;

        public double WorkEndHour { get; set; } = 18;

        public WeekLabelSettings WeekLabelSettings { get; set; } = new WeekLabelSettings();
    }

    public class WorkWeekViewSettings
    {
        public double WorkStartHour { get; set; } = 9;

        public double WorkEndHour { get; set; } = 18;

        public WorkWeekLabelSettings WorkWeekLabelSettings { get; set; } = new WorkWeekLabelSettings();
    }

    public class MonthViewSettings
    {
        public bool ShowWeekNumber { get; set; }
    }
}

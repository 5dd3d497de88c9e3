// Stand-in for Syncfusion.SfSchedule.XForms: a plain agenda of the visible dates of ScheduleView
// (a day, a week, the work week, a month; the timeline shows a week). Appointments are the DataSource
// items read through AppointmentMapping, their times moved from their own time zone into TimeZone.
// Each day shows as a tappable cell with its appointments below it; each appointment raises
// OnAppointmentLoadedEvent before it shows, so its style can be set. A tapped cell raises CellTapped;
// a tapped appointment raises CellTapped with it (MonthInlineAppointmentTapped in the month view).
// With EnableNavigation, buttons move to the previous and next range.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;

namespace Syncfusion.SfSchedule.XForms
{
    public class CellTappedEventArgs : EventArgs
    {
        public DateTime Datetime { get; set; }

        public object Appointment { get; set; }
    }

    public class MonthInlineAppointmentTappedEventArgs : EventArgs
    {
        public object Appointment { get; set; }
    }

    public class AppointmentLoadedEventArgs : EventArgs
    {
        public object appointment { get; set; }

        public AppointmentStyle appointmentStyle { get; set; }
    }

    public class SfSchedule : ContentView
    {
        public static readonly BindableProperty DataSourceProperty =
            BindableProperty.Create(nameof(DataSource), typeof(IEnumerable), typeof(SfSchedule), null, propertyChanged: OnDataSourceChanged);

        public static readonly BindableProperty ScheduleViewProperty =
            BindableProperty.Create(nameof(ScheduleView), typeof(ScheduleView), typeof(SfSchedule), ScheduleView.DayView, propertyChanged: (b, o, n) => ((SfSchedule)b).Refresh());

        /// <summary>
        /// Here it only adds the previous and next buttons to the header; in the Syncfusion control
        /// it allows moving between date ranges by swiping.
        /// </summary>
        public static readonly BindableProperty EnableNavigationProperty =
            BindableProperty.Create(nameof(EnableNavigation), typeof(bool), typeof(SfSchedule), true, propertyChanged: (b, o, n) => ((SfSchedule)b).Refresh());

        public static readonly BindableProperty TimeZoneProperty =
            BindableProperty.Create(nameof(TimeZone), typeof(string), typeof(SfSchedule), null, propertyChanged: (b, o, n) => ((SfSchedule)b).Refresh());

        private readonly StackLayout mLayout = new StackLayout();
        private DateTime mDisplayDate = DateTime.Today;

        public SfSchedule()
        {
            Content = new ScrollView { Content = mLayout };
        }

        public IEnumerable DataSource
        {
            get => (IEnumerable)GetValue(DataSourceProperty);
            set => SetValue(DataSourceProperty, value);
        }

        public ScheduleView ScheduleView
        {
            get => (ScheduleView)GetValue(ScheduleViewProperty);
            set => SetValue(ScheduleViewProperty, value);
        }

        public bool EnableNavigation
        {
            get => (bool)GetValue(EnableNavigationProperty);
            set => SetValue(EnableNavigationProperty, value);
        }

        /// <summary>The time zone (Windows id) appointments show in; unset or unknown: as stored.</summary>
        public string TimeZone
        {
            get => (string)GetValue(TimeZoneProperty);
            set => SetValue(TimeZoneProperty, value);
        }

        public ViewLayoutOptions AppointmentViewLayout { get; set; }

        public bool ShowAppointmentsInline { get; set; }

        public ScheduleAppointmentMapping AppointmentMapping { get; set; } = new ScheduleAppointmentMapping();

        public AppointmentStyle AppointmentStyle { get; set; } = new AppointmentStyle();

        public DayViewSettings DayViewSettings { get; set; } = new DayViewSettings();

        public WeekViewSettings WeekViewSettings { get; set; } = new WeekViewSettings();

        public WorkWeekViewSettings WorkWeekViewSettings { get; set; } = new WorkWeekViewSettings();

        public MonthViewSettings MonthViewSettings { get; set; } = new MonthViewSettings();

        public event EventHandler<CellTappedEventArgs> CellTapped;

        public event EventHandler<MonthInlineAppointmentTappedEventArgs> MonthInlineAppointmentTapped;

        public event EventHandler<AppointmentLoadedEventArgs> OnAppointmentLoadedEvent;

        private static void OnDataSourceChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var schedule = (SfSchedule)bindable;
            if (oldValue is INotifyCollectionChanged oldCollection)
                oldCollection.CollectionChanged -= schedule.OnCollectionChanged;
            if (newValue is INotifyCollectionChanged newCollection)
                newCollection.CollectionChanged += schedule.OnCollectionChanged;
            schedule.Refresh();
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Refresh();
        }

        private List<DateTime> VisibleDates()
        {
            switch (ScheduleView)
            {
                case ScheduleView.DayView:
                    return new List<DateTime> { mDisplayDate.Date };
                case ScheduleView.MonthView:
                    var first = new DateTime(mDisplayDate.Year, mDisplayDate.Month, 1);
                    return Enumerable.Range(0, DateTime.DaysInMonth(first.Year, first.Month)).Select(d => first.AddDays(d)).ToList();
                default:
                    var monday = mDisplayDate.Date.AddDays(-(((int)mDisplayDate.DayOfWeek + 6) % 7));
                    var days = Enumerable.Range(0, 7).Select(d => monday.AddDays(d));
                    if (ScheduleView == ScheduleView.WorkWeekView)
                        days = days.Where(d => d.DayOfWeek != DayOfWeek.Saturday && d.DayOfWeek != DayOfWeek.Sunday);
                    return days.ToList();
            }
        }

        private void Navigate(int direction)
        {
            switch (ScheduleView)
            {
                case ScheduleView.DayView:
                    mDisplayDate = mDisplayDate.AddDays(direction);
                    break;
                case ScheduleView.MonthView:
                    mDisplayDate = mDisplayDate.AddMonths(direction);
                    break;
                default:
                    mDisplayDate = mDisplayDate.AddDays(7 * direction);
                    break;
            }
            Refresh();
        }

        private double WorkStartHour
        {
            get
            {
                switch (ScheduleView)
                {
                    case ScheduleView.DayView: return DayViewSettings.WorkStartHour;
                    case ScheduleView.WorkWeekView: return WorkWeekViewSettings.WorkStartHour;
                    default: return WeekViewSettings.WorkStartHour;
                }
            }
        }

        private string TimeFormat
        {
            get
            {
                switch (ScheduleView)
                {
                    case ScheduleView.DayView: return DayViewSettings.DayLabelSettings?.TimeFormat ?? "HH:mm";
                    case ScheduleView.WorkWeekView: return WorkWeekViewSettings.WorkWeekLabelSettings?.TimeFormat ?? "HH:mm";
                    default: return WeekViewSettings.WeekLabelSettings?.TimeFormat ?? "HH:mm";
                }
            }
        }

        private void Refresh()
        {
            mLayout.Children.Clear();
            var dates = VisibleDates();

            var header = new StackLayout { Orientation = StackOrientation.Horizontal };
            if (EnableNavigation)
            {
                var previous = new Button { Text = "<" };
                previous.Clicked += (s, e) => Navigate(-1);
                header.Children.Add(previous);
            }
            header.Children.Add(new Label
            {
                Text = dates.Count == 1 ? dates[0].ToString("D", CultureInfo.CurrentCulture) : dates[0].ToString("d", CultureInfo.CurrentCulture) + " - " + dates[dates.Count - 1].ToString("d", CultureInfo.CurrentCulture),
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalTextAlignment = TextAlignment.Center
            });
            if (EnableNavigation)
            {
                var next = new Button { Text = ">" };
                next.Clicked += (s, e) => Navigate(1);
                header.Children.Add(next);
            }
            mLayout.Children.Add(header);

            var appointments = (DataSource?.Cast<object>() ?? Enumerable.Empty<object>())
                .Select(item => (Item: item, Start: AppointmentTime(item, AppointmentMapping.StartTimeMapping, AppointmentMapping.StartTimeZoneMapping), End: AppointmentTime(item, AppointmentMapping.EndTimeMapping, AppointmentMapping.EndTimeZoneMapping)))
                .Where(a => a.Start.HasValue)
                .OrderBy(a => a.Start)
                .ToList();

            foreach (var date in dates)
            {
                var dayText = date.ToString("ddd d MMM", CultureInfo.CurrentCulture);
                if (ScheduleView == ScheduleView.MonthView && MonthViewSettings.ShowWeekNumber && (date.DayOfWeek == DayOfWeek.Monday || date.Day == 1))
                    dayText += "  (" + ISOWeek.GetWeekOfYear(date) + ")";
                var cell = new Label { Text = dayText, FontAttributes = FontAttributes.Bold, BackgroundColor = Color.LightGray };
                // With no time slots, a tap on a day cell reports that day at the work start hour,
                // or at midnight in the month view; the Syncfusion control reports the time of the
                // slot that was tapped.
                var cellTime = ScheduleView == ScheduleView.MonthView ? date : date.AddHours(WorkStartHour);
                AddTap(cell, () => CellTapped?.Invoke(this, new CellTappedEventArgs { Datetime = cellTime }));
                mLayout.Children.Add(cell);

                // In the month view this stub lists every visible day's appointments under their
                // cells when ShowAppointmentsInline is set, and none when it is not; the
                // Syncfusion control shows only a tapped day's appointments in an inline view.
                if (ScheduleView == ScheduleView.MonthView && !ShowAppointmentsInline)
                    continue;

                foreach (var appointment in appointments.Where(a => a.Start.Value.Date <= date && (a.End ?? a.Start).Value.Date >= date))
                    mLayout.Children.Add(CreateAppointmentView(appointment.Item, appointment.Start.Value, appointment.End));
            }
        }

        private View CreateAppointmentView(object item, DateTime start, DateTime? end)
        {
            var loaded = new AppointmentLoadedEventArgs { appointment = item, appointmentStyle = AppointmentStyle };
            OnAppointmentLoadedEvent?.Invoke(this, loaded);
            var style = loaded.appointmentStyle ?? AppointmentStyle;

            var text = start.ToString(TimeFormat, CultureInfo.CurrentCulture)
                + (end.HasValue ? " - " + end.Value.ToString(TimeFormat, CultureInfo.CurrentCulture) : string.Empty)
                + "  " + ReadMapped(item, AppointmentMapping.SubjectMapping);
            var label = new Label { Text = text, TextColor = style.TextColor, Margin = new Thickness(10, 0, 0, 0) };
            var frame = new Frame
            {
                Content = label,
                Padding = new Thickness(style.BorderWidth),
                CornerRadius = (float)style.BorderCornerRadius,
                BorderColor = style.BorderColor,
                BackgroundColor = ReadMapped(item, AppointmentMapping.ColorMapping) as Color? ?? Color.Default,
                HasShadow = false
            };

            if (ScheduleView == ScheduleView.MonthView)
                AddTap(frame, () => MonthInlineAppointmentTapped?.Invoke(this, new MonthInlineAppointmentTappedEventArgs { Appointment = item }));
            else
                AddTap(frame, () => CellTapped?.Invoke(this, new CellTappedEventArgs { Datetime = start, Appointment = item }));
            return frame;
        }

        private static void AddTap(View view, Action action)
        {
            var tap = new TapGestureRecognizer();
            tap.Tapped += (s, e) => action();
            view.GestureRecognizers.Add(tap);
        }

        private DateTime? AppointmentTime(object item, string timeMapping, string zoneMapping)
        {
            if (!(ReadMapped(item, timeMapping) is DateTime time))
                return null;
            var from = FindZone(ReadMapped(item, zoneMapping) as string);
            var to = FindZone(TimeZone);
            if (from == null || to == null || from.Id == to.Id)
                return time;
            return TimeZoneInfo.ConvertTime(DateTime.SpecifyKind(time, DateTimeKind.Unspecified), from, to);
        }

        private static TimeZoneInfo FindZone(string id)
        {
            if (string.IsNullOrEmpty(id))
                return null;
            try
            {
                return TimeZoneInfo.FindSystemTimeZoneById(id);
            }
            catch (TimeZoneNotFoundException)
            {
                return null;
            }
        }

        private static object ReadMapped(object item, string propertyName)
        {
            return string.IsNullOrEmpty(propertyName) ? null : item?.GetType().GetProperty(propertyName)?.GetValue(item);
        }
    }
}

/*
 * Backs a form for entering or editing one work-shift activity as a date plus start and stop times
 * of day, and checks the entry against activities the caller already holds. The caller passes its
 * activity list to the constructor and calls one SetDateAndTime overload to fill the form, either
 * from an existing activity or with a default one-hour slot. It then calls Validate, which sets
 * ValidationError and ValidationMessage from CheckForOverlap, and that method compares times of
 * day only. Changing Date clears both flags, while changing the start or stop time leaves them as
 * they are.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using EvbeVo.v2.Client.BusinessLogic;
using EvbeVo.v2.Client.BusinessLogic.Shared.Datamodels;
using EvbeVo.v2.Client.Extensions.Helper;

namespace EvbeVo.v2.Client.ViewModels.Project
{
    using System.Threading.Tasks;

    public class ProjectMainAddWorkShiftActivityViewModel : CYSANOScreen
    {
        private DateTime mDate;
        private bool mValidationError;
        private string mValidationMessage;
        private bool mEditMode;
        /// <summary>
        /// The caller's list reference is kept as is, so activities the caller adds or removes
        /// later are seen by Validate.
        /// </summary>
        private readonly List<WorkshiftActivityListModel> mWorkshiftActivityListModels;
        /// <summary>
        /// Holds the activity being edited, or null for a new entry; CheckForOverlap leaves this
        /// entry out of its comparison.
        /// </summary>
        private WorkshiftActivityListModel mCurrentActivity;

        private bool mIsEditMode
        {
            get => mEditMode;
            set
            {
                if (mEditMode == value)
                {
                    return;
                }

                mEditMode = value;
                OnPropertyChanged(nameof(mIsEditMode));
            }
        }

        private WorkshiftActivityListModel mCurrentWorkshiftActivity
        {
            get => mCurrentActivity;
            set
            {
                if (Equals(mCurrentActivity, value))
                {
                    return;
                }

                mCurrentActivity = value;
                OnPropertyChanged(nameof(mCurrentWorkshiftActivity));
            }
        }

        public ProjectMainAddWorkShiftActivityViewModel()
        {
        }


        public ProjectMainAddWorkShiftActivityViewModel(List<WorkshiftActivityListModel> workshiftActivityListModels)
        {
            mWorkshiftActivityListModels = workshiftActivityListModels;
        }

        public override string Title => "";
        
        public DateTime Date
        {
            get => mDate;
            set
            {
                if (DateTime.Equals(mDate, value))
                {
                    return;
                }

                mDate = value;
                OnPropertyChanged(nameof(Date));
                // Activities on the new date may differ, so an earlier warning is dropped until
                // Validate runs again.
                ValidationError = false;
                ValidationMessage = "";
            }
        }

        private TimeSpan mStartTime;

        public TimeSpan StartTime
        {
            get => mStartTime;
            set
            {
                if (TimeSpan.Equals(mStartTime, value))
                {
                    return;
                }

                mStartTime = value;
                OnPropertyChanged(nameof(StartTime));

            }
        }

        private TimeSpan mStopTime;

        public TimeSpan StopTime
        {
            get => mStopTime;
            set
            {
                if (TimeSpan.Equals(mStopTime, value))
                {
                    return;
                }

                mStopTime = value;
                OnPropertyChanged(nameof(StopTime));
            }
        }

        public bool ValidationError
        {
            get => mValidationError;
            set
            {
                if (mValidationError == value)
                {
                    return;
                }

                mValidationError = value;
                OnPropertyChanged(nameof(ValidationError));
            }
        }

        public string ValidationMessage
        {
            get => mValidationMessage;
            set
            {
                if (string.Equals(mValidationMessage, value, StringComparison.Ordinal))
                {
                    return;
                }

                mValidationMessage = value;
                OnPropertyChanged(nameof(ValidationMessage));
            }
        }

        protected override async Task OnInitializeAsync(CancellationToken cancellationToken)
        {
            await base.OnInitializeAsync(cancellationToken);
        }

        public void SetDateAndTime(WorkshiftActivityListModel workshiftActivity)
        {
            mCurrentWorkshiftActivity = workshiftActivity;
            // The edited activity stays in the list; the overlap check skips it.
            mIsEditMode = true;
            // Date keeps the activity's full start timestamp, time of day included; the checks use
            // only its Date part.
            Date = workshiftActivity.StartTime;
            StartTime = workshiftActivity.StartTime.TimeOfDay;
            // The activity must already have a stop time, since Value on a null StopTime throws
            // InvalidOperationException.
            StopTime = workshiftActivity.StopTime.Value.TimeOfDay;
        }

        public void SetDateAndTime()
        {
            mCurrentWorkshiftActivity = null;
            Date = DateTime.Today;
            // Rounds the current time to the nearest quarter hour, e.g. 10:52 gives 10:45 and
            // 10:53 gives 11:00.
            var newTimeSpan = DateTime.Now.TimeOfDay.RoundToNearestMinutes(15);
            StartTime = newTimeSpan;
            // No wrap at midnight: a start of 23:30 gives a stop of 1.00:30:00, a span longer than
            // one day.
            StopTime = newTimeSpan + TimeSpan.FromHours(1);

        }

        public void Validate()
        {
            var activityList =  mWorkshiftActivityListModels.Where(w => w.StartTime.Date == Date.Date).ToList();

            // With no activity on the date nothing is checked and ValidationError keeps its value;
            // the Date setter has already cleared it when the date changed.
            if (activityList.Any())
            {
                // A running activity, without a stop time, counts as ending now, the stop time it
                // gets when it is stopped.
                var totalToTime = activityList.Max(w => w.StopTime ?? Functions.GetCurrentDateTimeIsh().ToUnspecifiedDateTime()).TimeOfDay;
                // The earliest start and the latest stop set the window quoted in the message,
                // e.g. activities 08:00–10:00 and 13:00–15:00 quote 08:00 and 15:00.
                var totalFromTime = activityList.Min(w => w.StartTime).TimeOfDay;

                if (CheckForOverlap(StartTime, StopTime))
                {
                    ValidationError = true;
                    ValidationMessage = "Starttijd moet voor " + totalFromTime.ToString(@"hh\:mm") + " zijn of na " +
                                        totalToTime.ToString(@"hh\:mm") + " zijn!";
                    return;
                }

                // Times without overlap clear an earlier warning, so the corrected entry is saved.
                ValidationError = false;
                ValidationMessage = "";
            }
        }

        private bool CheckForOverlap(TimeSpan start, TimeSpan stop)
        {
            // Only activities whose start falls on the chosen date are compared, so one that began
            // the day before is ignored, and never the activity being edited.
            var activityList = mWorkshiftActivityListModels.Where(w => w.StartTime.Date == Date.Date && w != mCurrentWorkshiftActivity).ToList();

            if (activityList.Any())
            {


                foreach (var workshiftActivity in activityList)
                {
                    // Half-open interval test: the entry overlaps when it starts before the other
                    // stops and the other starts before the entry stops. With an existing
                    // 09:00–10:00, an entry of 10:00–11:00 passes because 10:00 < 10:00 is false,
                    // while 09:30–10:30 overlaps.
                    if (start < (workshiftActivity.StopTime ?? Functions.GetCurrentDateTimeIsh().ToUnspecifiedDateTime()).TimeOfDay)
                    {
                        if (workshiftActivity.StartTime.TimeOfDay < stop)
                        {
                            // Returns at the first overlap found, so later activities are not
                            // checked.
                            return true;
                        }
                    }
                }


            }

            // An empty list, or one with no overlapping activity, gives false.
            return false;
        }
        
    }

    public static class TimeSpanExtensions
    {
        public static TimeSpan RoundToNearestMinutes(this TimeSpan input, int minutes)
        {
            // Adds half the step before truncating so the result rounds to nearest, e.g. 09:08
            // with 15 gives 555 whole minutes, so 09:15; 09:07 gives 554, 554 - 14 = 540, so 09:00.
            int minutesValue = (int)(input + new TimeSpan(0, minutes / 2, 0)).TotalMinutes;
            // Subtracting the remainder truncates down to a multiple of the step. Seconds were
            // already dropped by the int cast, and a step of zero throws DivideByZeroException.
            return new TimeSpan(0, minutesValue - (minutesValue % minutes), 0);
        }
    }
}

/*
 * Represents one row of a timetable overview: the activity, its booking type, and its start and
 * stop instants. Each setter raises PropertyChanged only when it stores a different value.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using EvbeVo.v2.Client.Domain.Entities;
using NodaTime;

namespace EvbeVo.v2.Client.ViewModels.Timetable
{
    public class TimeTableOverviewViewModelItem
        : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private WorkShiftActivity _activity;
        public WorkShiftActivity Activity
        {
            get => _activity;
            set
            {
                // Static object.Equals handles null and otherwise uses WorkShiftActivity's own
                // Equals, so what counts as "unchanged" follows that type's equality.
                if (Equals(_activity, value)) return;
                _activity = value;
                OnPropertyChanged();
            }
        }

        private Instant _startTime;
        public Instant StartTime
        {
            get => _startTime;
            set
            {
                if (_startTime == value) return;
                _startTime = value;
                OnPropertyChanged();
            }
        }

        private string _bookingType;
        public string BookingType
        {
            get => _bookingType;
            set
            {
                if (string.Equals(_bookingType , value)) return;
                _bookingType = value;
                OnPropertyChanged();
            }
        }

        private Instant? _stopTime;
        public Instant? StopTime
        {
            get => _stopTime;
            set
            {
                // This calls the static object.Equals through Instant and boxes both nullables.
                // Null versus null counts as equal and returns early, while null versus a value
                // does not.
                if (Instant.Equals(_stopTime, value)) return;
                _stopTime = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Each setter calls this, and CallerMemberName supplies that setter's property name.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}

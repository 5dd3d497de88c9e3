/*
 * Holds one activity name for a timetable and raises PropertyChanged only when Activiteit or
 * IsNotifying is set to a different value.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Runtime.CompilerServices;
using EvbeVo.v2.Client.Extensions.Annotations;

namespace EvbeVo.v2.Client.ViewModels.Timetable
{
    public class TimeTableActivity :INotifyPropertyChanged
    {
        [UsedImplicitly]
        public event PropertyChangedEventHandler PropertyChanged;

        private string _activiteit;
        public string Activiteit
        {
            get => _activiteit;
            set
            {
                // Ordinal, null-safe comparison, so setting the same text, or null over null,
                // raises no event.
                if (string.Equals(_activiteit , value)) return;
                _activiteit = value;
                OnPropertyChanged();
            }
        }

        private bool _isNotifying;
        /// <summary>
        /// Tells DataAnnotations-aware UI generators not to create a field for this property.
        /// </summary>
        [Display(AutoGenerateField = false)]
        public bool IsNotifying
        {
            get => _isNotifying;
            set
            {
                if (_isNotifying == value) return;
                _isNotifying = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// CallerMemberName fills in the calling property's name, so setters can call this without
        /// arguments.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}

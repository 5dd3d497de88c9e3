/*
 * Backs a screen where the user repeats an appointment on chosen weekdays between a start and an
 * end date. CurrentAfspraak must be set before initialization for its stored repeat dates to load.
 * OnInitializeAsync then fixes the date bounds, creates both commands and fills HerhaalAfspraken.
 * The delete command asks for confirmation, deletes one repeat date through the data service and
 * drops it from the bound list. The save command asks for confirmation, turns the seven day
 * checkboxes and the date range into a pattern string and a day count, passes them to the
 * appointment service and closes the modal page.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;

using Acr.UserDialogs;

using EvbeVo.v2.Client.BusinessLogic;
using EvbeVo.v2.Client.BusinessLogic.Interfaces;
using EvbeVo.v2.Client.Domain.Entities;
using EvbeVo.v2.Client.Domain.Services.Interfaces;
using EvbeVo.v2.Client.Extensions;
using EvbeVo.v2.Client.Extensions.Helper;
using EvbeVo.v2.Client.Localization;

using Xamarin.Forms;

namespace EvbeVo.v2.Client.ViewModels.Planning
{
    public class RepeatAppointmentViewModel : CYSANOScreen, IIsSingleton
    {
        private readonly IGenericDataService<AfspraakDatum> mAfspraakDatumService;
        private readonly IAppointmentService mAfspraakService;
        private readonly IModalNavigationService mNavigator;

        private Afspraak _currentAfspraak;
        private bool _hasHerhaalAfspraken;
        private bool _isEveryOtherWeekChecked;
        private bool _isSundayChecked;
        /// <summary>
        /// Monday starts checked, so an untouched form saves the pattern 1000000.
        /// </summary>
        private bool _isMondayChecked = true;
        private bool _isTuesdayChecked;
        private bool _isWednesdayChecked;
        private bool _isThursdayChecked;
        private bool _isFridayChecked;
        private bool _isSaturdayChecked;
        /// <summary>
        /// Both dates stay at default(DateTime) until the view sets them, and SaveAsync uses them
        /// as given.
        /// </summary>
        private DateTime mEndDate;
        private DateTime mStartDate;
        /// <summary>
        /// These initial bounds are computed at construction and replaced in OnInitializeAsync.
        /// </summary>
        private DateTime _maxEndDate = DateTime.Today.AddMonths(1);
        private DateTime _minStartDate = DateTime.Today;
        private ICommand _saveCommand;
        private ICommand _deleteAfspraakDatumCommand;
        private ObservableCollection<AfspraakDatum> _herhaalAfspraken;

        public RepeatAppointmentViewModel(
            IModalNavigationService navigator,
            IAppointmentService appointmentService,
            IGenericDataService<AfspraakDatum> afspraakDatumService)
        {
            // Only the data service is null-checked; the navigator and the appointment service are
            // stored as passed in.
            mNavigator = navigator;
            mAfspraakService = appointmentService;
            mAfspraakDatumService =
                afspraakDatumService ?? throw new ArgumentNullException(nameof(afspraakDatumService));
        }

        public override string Title => "Repeat Appointment ViewModel";

        public Afspraak CurrentAfspraak
        {
            get => _currentAfspraak;
            set
            {
                if (Equals(_currentAfspraak, value)) return;
                _currentAfspraak = value;
                // AppointmentCreatedOnMobile is derived from CurrentAfspraak, so its change is
                // raised here too, or bindings to it would keep the old value.
                OnPropertyChanged(nameof(AppointmentCreatedOnMobile));
                OnPropertyChanged(nameof(CurrentAfspraak));
            }
        }

        /// <summary>
        /// With no appointment set, the null-conditional yields null, and null == true is false.
        /// </summary>
        public bool AppointmentCreatedOnMobile => CurrentAfspraak?.CreateOnMobile == true;

        public bool HasHerhaalAfspraken
        {
            get => _hasHerhaalAfspraken;
            set
            {
                if (_hasHerhaalAfspraken == value) return;
                _hasHerhaalAfspraken = value;
                OnPropertyChanged(nameof(HasHerhaalAfspraken));
            }
        }

        public bool IsEveryOtherWeekChecked
        {
            get => _isEveryOtherWeekChecked;
            set
            {
                if (_isEveryOtherWeekChecked == value) return;
                _isEveryOtherWeekChecked = value;
                OnPropertyChanged(nameof(IsEveryOtherWeekChecked));
            }
        }

        public bool IsSundayChecked
        {
            get => _isSundayChecked;
            set
            {
                if (_isSundayChecked == value) return;
                _isSundayChecked = value;
                OnPropertyChanged(nameof(IsSundayChecked));
            }
        }

        public bool IsMondayChecked
        {
            get => _isMondayChecked;
            set
            {
                if (_isMondayChecked == value) return;
                _isMondayChecked = value;
                OnPropertyChanged(nameof(IsMondayChecked));
            }
        }

        public bool IsTuesdayChecked
        {
            get => _isTuesdayChecked;
            set
            {
                if (_isTuesdayChecked == value) return;
                _isTuesdayChecked = value;
                OnPropertyChanged(nameof(IsTuesdayChecked));
            }
        }

        public bool IsWednesdayChecked
        {
            get => _isWednesdayChecked;
            set
            {
                if (_isWednesdayChecked == value) return;
                _isWednesdayChecked = value;
                OnPropertyChanged(nameof(IsWednesdayChecked));
            }
        }

        public bool IsThursdayChecked
        {
            get => _isThursdayChecked;
            set
            {
                if (_isThursdayChecked == value) return;
                _isThursdayChecked = value;
                OnPropertyChanged(nameof(IsThursdayChecked));
            }
        }

        public bool IsFridayChecked
        {
            get => _isFridayChecked;
            set
            {
                if (_isFridayChecked == value) return;
                _isFridayChecked = value;
                OnPropertyChanged(nameof(IsFridayChecked));
            }
        }

        public bool IsSaturdayChecked
        {
            get => _isSaturdayChecked;
            set
            {
                if (_isSaturdayChecked == value) return;
                _isSaturdayChecked = value;
                OnPropertyChanged(nameof(IsSaturdayChecked));
            }
        }

        public DateTime StartDate
        {
            get => mStartDate;
            set
            {
                if (Equals(mStartDate, value)) return;
                mStartDate = value;
                OnPropertyChanged(nameof(StartDate));
            }
        }

        public DateTime EndDate
        {
            get => mEndDate;
            set
            {
                if (Equals(mEndDate, value)) return;
                mEndDate = value;
                OnPropertyChanged(nameof(EndDate));
            }
        }

        public DateTime MaxEndDate
        {
            get => _maxEndDate;
            set
            {
                if (Equals(_maxEndDate, value)) return;
                _maxEndDate = value;
                OnPropertyChanged(nameof(MaxEndDate));
            }
        }

        public DateTime MinStartDate
        {
            get => _minStartDate;
            set
            {
                if (Equals(_minStartDate, value)) return;
                _minStartDate = value;
                OnPropertyChanged(nameof(MinStartDate));
            }
        }

        public ICommand SaveCommand
        {
            get => _saveCommand;
            set
            {
                if (Equals(_saveCommand, value)) return;
                _saveCommand = value;
                OnPropertyChanged(nameof(SaveCommand));
            }
        }

        public ICommand DeleteAfspraakDatumCommand
        {
            get => _deleteAfspraakDatumCommand;
            set
            {
                if (Equals(_deleteAfspraakDatumCommand, value)) return;
                _deleteAfspraakDatumCommand = value;
                OnPropertyChanged(nameof(DeleteAfspraakDatumCommand));
            }
        }

        /// <summary>
        /// Only OnInitializeAsync replaces the collection; deletes change it in place, so the list
        /// raises its own removal notifications.
        /// </summary>
        public ObservableCollection<AfspraakDatum> HerhaalAfspraken
        {
            get => _herhaalAfspraken;
            private set
            {
                if (Equals(_herhaalAfspraken, value)) return;
                _herhaalAfspraken = value;
                OnPropertyChanged(nameof(HerhaalAfspraken));
            }
        }

        protected override async Task OnInitializeAsync(CancellationToken cancellationToken)
        {
            // The bounds are reset on each initialization so they follow the current date rather
            // than the date the instance was built.
            MinStartDate = DateTime.Today;
            MaxEndDate = DateTime.Today.AddMonths(1);

            // The commands are created before any awaited loading, so they exist even while repeat
            // dates are still being fetched.
            SaveCommand = new AsyncCommand(SaveAsync, null, Logger);

            DeleteAfspraakDatumCommand = new Command(async a => await DeleteAfspraakDatumAsync(a));

            // Guid.Empty marks an appointment without an id, which has no stored repeat dates to
            // look up.
            if (CurrentAfspraak != null && CurrentAfspraak.AfspraakId != Guid.Empty)
            {
                // For a saved appointment the window runs from its DatumVan to one month later; if
                // DatumVan is null it falls back on StartDate, which is default(DateTime) unless
                // already set.
                MinStartDate = CurrentAfspraak.DatumVan ?? StartDate;
                MaxEndDate = CurrentAfspraak.DatumVan?.AddMonths(1) ?? StartDate.AddMonths(1);

                // The predicate is passed as an expression, and it keeps only repeat dates whose
                // AfspraakId matches the current appointment.
                var afspraakDatums = await mAfspraakDatumService.GetAllAsync(x =>
                    x.AfspraakId == CurrentAfspraak.AfspraakId);
                HerhaalAfspraken = new ObservableCollection<AfspraakDatum>(afspraakDatums);

                // This flag is set here for an existing appointment. For any other appointment
                // the list and flag are cleared below.
                HasHerhaalAfspraken = HerhaalAfspraken.Any();
            }
            else
            {
                HerhaalAfspraken = new ObservableCollection<AfspraakDatum>();
                HasHerhaalAfspraken = false;
            }

            await base.OnInitializeAsync(cancellationToken);
        }

        protected override async Task OnActivateAsync(CancellationToken cancellationToken)
        {
            await base.OnActivateAsync(cancellationToken);
        }

        private async Task DeleteAfspraakDatumAsync(object e)
        {
            // The command parameter arrives as object; anything that is not an AfspraakDatum is
            // ignored.
            if (!(e is AfspraakDatum selectedAfspraakDatum)) return;

            // Declining the dialog leaves both the store and the list untouched.
            if (!await UserDialogs.ConfirmAsync(AppResources.AreYouSureYouWantToDeleteCurrentRepeatAppointment, null,
                    AppResources.Yes, AppResources.No))
                return;

            // The store is deleted by Id, while the local list below is matched by
            // AfspraakDatumId.
            await mAfspraakDatumService.DeleteAsync(selectedAfspraakDatum?.Id);

            // If nothing matches, FirstOrDefault gives null and Remove(null) returns false, so the
            // list stays as it was.
            var itemToRemove =
                HerhaalAfspraken.FirstOrDefault(x => x.AfspraakDatumId == selectedAfspraakDatum.AfspraakDatumId);
            HerhaalAfspraken.Remove(itemToRemove);
            // The flag is recomputed so that removing the last repeat date turns it off.
            HasHerhaalAfspraken = HerhaalAfspraken.Any();
        }

        private async Task SaveAsync()
        {
            if (!await UserDialogs.ConfirmAsync(AppResources.AreYouSureYouWantToAddRepeatingAppointsments, null,
                    AppResources.Yes, AppResources.No)) return;

            // The pattern has seven characters, Monday first and Sunday last, with 1 for a checked
            // day; for example, Monday and Thursday checked gives 1001000.
            var patternString = string.Empty;

            if (IsMondayChecked)
                patternString += "1";
            else
                patternString += "0";

            if (IsTuesdayChecked)
                patternString += "1";
            else
                patternString += "0";

            if (IsWednesdayChecked)
                patternString += "1";
            else
                patternString += "0";

            if (IsThursdayChecked)
                patternString += "1";
            else
                patternString += "0";

            if (IsFridayChecked)
                patternString += "1";
            else
                patternString += "0";

            if (IsSaturdayChecked)
                patternString += "1";
            else
                patternString += "0";

            if (IsSundayChecked)
                patternString += "1";
            else
                patternString += "0";

            var difference = EndDate - StartDate;
            // Adding 0.5 and rounding away from zero counts both end days: StartDate 1 January and
            // EndDate 8 January give 7 days, 7.5, then 8. If both are default, 0 becomes 0.5 and
            // then 1. If EndDate is 2 days before StartDate, -1.5 becomes -2. Convert.ToInt16
            // throws OverflowException above 32767.
            var numberOfDays = Convert.ToInt16(Math.Round(difference.TotalDays + 0.5, MidpointRounding.AwayFromZero));

            // EndDate is passed before StartDate in this call.
            await mAfspraakService.CreateRepeatingAppointment(CurrentAfspraak, numberOfDays, patternString,
                IsEveryOtherWeekChecked, EndDate, StartDate);
            // The page closes only after the service call completes; if that call throws, PopAsync
            // is not reached.
            await mNavigator.PopAsync();
        }
    }
}

/*
 * Runs the time-registration screen for the current serviceman. It loads that serviceman's current
 * work shift and its activities into a display list, and lets the user start and stop the shift
 * and start and stop activities within it. Initialization builds the commands and loads the
 * booking types once. Each activation reloads the shift and its activities, and each change made
 * through a command is saved through the injected services and followed by a reload. The display
 * list wraps the stored activities and adds a start-of-shift row, plus an end-of-shift row once
 * the shift is stopped; neither row has an underlying activity. Stopping a shift may add a booking
 * type 30 activity for the time after the last activity, ask for an odometer reading and trigger a
 * direct sync.
 */
using EvbeVo.v2.Client.BusinessLogic;
using EvbeVo.v2.Client.Domain.Entities;
using System;
using System.Collections.ObjectModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Caliburn.Micro.Xamarin.Forms;
using EvbeVo.v2.Client.Domain.Services.Interfaces;
using Nito.AsyncEx;
using EvbeVo.v2.Client.ViewModels.Generic;
using Rg.Plugins.Popup.Pages;
using EvbeVo.v2.Client.Extensions.Collections;
using System.Collections.Generic;
using EvbeVo.v2.Client.Extensions.Helper;
using System.ComponentModel;
using System.Linq;
using System.Reactive.Linq;
using EvbeVo.v2.Client.Domain.Services.Helpers;
using EvbeVo.v2.Client.Interfaces;
using EvbeVo.v2.Client.Localization;
using EvbeVo.v2.Client.ViewModels.Misc;
using EvbeVo.v2.Client.ViewModels.ServiceOrder;
using static EvbeVo.v2.Shared.Common.Constantes;
using NodaTime;
using Syncfusion.Data.Extensions;
using Xamarin.Forms;
using Globals = EvbeVo.v2.Client.Domain.Services.Helpers.Globals;
using Command = Xamarin.Forms.Command;

namespace EvbeVo.v2.Client.ViewModels.Timetable
{
    /// <summary>
    /// Screen state centres on CurrentWorkShift: null or a shift with a StopTime means no shift is
    /// running, and WorkShiftStarted, DienstText and StartStopDienstCommand all branch on that.
    /// </summary>
    public class TimetableOverviewViewModel : CYSANOScreen
    {
        /// <summary>
        /// Data services set once in the constructor; each is rejected there if null, so the
        /// methods below use them without null checks.
        /// </summary>
        private readonly IWorkShiftService mWorkshiftService;
        private readonly IDriveRegistrationService mDriveRegistrationService;
        private readonly IGenericDataService<WorkshiftBookingType> mWorkshiftBookingService;
        private readonly IGenericDataService<Domain.Entities.ServiceOrder> mServiceOrderService;
        private readonly IGenericDataService<PdaInstellingenGebr_device> mPdaSettingsService;
        private readonly IGenericDataService<WorkShiftActivity> mWorkshiftActivityService;
        /// <summary>
        /// Set by the first Dispose call so that later calls return at once and base.Dispose runs
        /// only once.
        /// </summary>
        private bool _disposed;

        private ICommand _startDienstCommand;
        public override string Title => AppResources.TimetableOverviewViewModel_Title_Tijdregistratie;

        public ICommand StartDienstCommand
        {
            get => _startDienstCommand;
            set
            {
                if (Equals(_startDienstCommand, value)) return;

                _startDienstCommand = value;
                OnPropertyChanged(nameof(StartDienstCommand));
            }
        }

        private ICommand _stopDienstCommand;
        public ICommand StopDienstCommand
        {
            get => _stopDienstCommand;
            set
            {
                if (Equals(_stopDienstCommand, value)) return;

                _stopDienstCommand = value;
                OnPropertyChanged(nameof(StopDienstCommand));
            }
        }

        private ICommand _startActivityCommand;
        public ICommand StartActivityCommand
        {
            get => _startActivityCommand;
            set
            {
                if (Equals(_startActivityCommand, value)) return;

                _startActivityCommand = value;
                OnPropertyChanged(nameof(StartActivityCommand));
            }
        }

        private ICommand _startStopDienstCommand;
        public ICommand StartStopDienstCommand
        {
            get => _startStopDienstCommand;
            set
            {
                if (Equals(_startStopDienstCommand, value)) return;

                _startStopDienstCommand = value;
                OnPropertyChanged(nameof(StartStopDienstCommand));
            }
        }

        private ICommand _openCurrentServiceOrderCommand;
        public ICommand OpenCurrentServiceOrderCommand
        {
            get => _openCurrentServiceOrderCommand;
            set
            {
                if (Equals(_openCurrentServiceOrderCommand, value)) return;

                _openCurrentServiceOrderCommand = value;
                OnPropertyChanged(nameof(OpenCurrentServiceOrderCommand));
            }
        }

        /// <summary>
        /// Unlike the other commands, this one takes the clicked row as its parameter, so the
        /// activity to stop comes from the row rather than from view-model state.
        /// </summary>
        private Command<TimeTableOverviewViewModelItem> _stopActivity;
       

        public Command<TimeTableOverviewViewModelItem> StopActivityCommand
        {
            get => _stopActivity;
            set
            {
                if (Equals(_stopActivity, value)) return;

                _stopActivity = value;
                OnPropertyChanged(nameof(StopActivityCommand));
            }
        }

        /// <summary>
        /// Loaded once in PreLoadAsync and used to turn BookingTypeId values into display text, so
        /// it must be filled before LoadWorkShiftActivity runs.
        /// </summary>
        private EntityObservableCollection<WorkshiftBookingType> _workshiftBookingTypes = new EntityObservableCollection<WorkshiftBookingType>();
        public EntityObservableCollection<WorkshiftBookingType> WorkshiftBookingTypes
        {
            get => _workshiftBookingTypes;
            set
            {
                if (Equals(_workshiftBookingTypes, value)) return;

                _workshiftBookingTypes = value;
                OnPropertyChanged(nameof(WorkshiftBookingTypes));
            }
        }

        private ObservableCollection<TimeTableOverviewViewModelItem> _workShiftActivities = new ObservableCollection<TimeTableOverviewViewModelItem>();
        public ObservableCollection<TimeTableOverviewViewModelItem> WorkShiftActivities
        {
            get => _workShiftActivities;
            set
            {
                if (Equals(_workShiftActivities, value)) return;

                // OpenCurrentServiceOrderVisible depends on the last row, so it is re-notified
                // when the collection is replaced; Insert, Add or Clear on the existing collection
                // do not reach this setter.
                _workShiftActivities = value;
                OnPropertyChanged(nameof(OpenCurrentServiceOrderVisible));
                OnPropertyChanged(nameof(WorkShiftActivities));
            }
        }


        private WorkshiftBookingType _selectedBookingType;
        public WorkshiftBookingType SelectedBookingType
        {
            get => _selectedBookingType;
            set
            {
                if (Equals(_selectedBookingType, value)) return;

                _selectedBookingType = value;
                OnPropertyChanged(nameof(SelectedBookingType));
            }
        }

        private bool _showBookingType;

        public bool ShowBookingType
        {
            get => _showBookingType;
            set
            {
                if (_showBookingType == value) return;

                _showBookingType = value;
                OnPropertyChanged(nameof(ShowBookingType));
            }
        }

        private bool _showSoortUren;
        public bool ShowSoortUren
        {
            get => _showSoortUren;
            set
            {
                if (_showSoortUren == value) return;

                _showSoortUren = value;
                OnPropertyChanged(nameof(ShowSoortUren));
            }
        }

        /// <summary>
        /// True only when the last row wraps a real activity with BookingTypeId 10 that has no
        /// StopTime. The synthetic start and end rows have a null Activity, so a list ending in
        /// either of them gives false.
        /// </summary>
        public bool OpenCurrentServiceOrderVisible => WorkShiftActivities?.Any() == true &&
                                                      WorkShiftActivities.Last().Activity?.BookingTypeId == 10 &&
                                                      WorkShiftActivities.Last().Activity!=null &&
                                                      (!WorkShiftActivities.Last().Activity?.StopTime.HasValue ?? false);

        private WorkShift _currentWorkShift;
        public WorkShift CurrentWorkShift
        {
            get => _currentWorkShift;
            set
            {
                if (Equals(_currentWorkShift, value)) return;

                // WorkShiftStarted and DienstText are computed from this value, so their change
                // notifications are raised here as well as this property's own.
                _currentWorkShift = value;
                OnPropertyChanged(nameof(WorkShiftStarted));
                OnPropertyChanged(nameof(DienstText));
                OnPropertyChanged(nameof(CurrentWorkShift));
            }
        }

        private TimeTableOverviewViewModelItem _currentWorkShiftActivity;
        public TimeTableOverviewViewModelItem CurrentWorkShiftActivity
        {
            get => _currentWorkShiftActivity;
            set
            {
                if (Equals(_currentWorkShiftActivity, value)) return;

                _currentWorkShiftActivity = value;
                OnPropertyChanged(nameof(CurrentWorkShiftActivity));
            }
        }

        /// <summary>
        /// Stopping a shift sets StopTime on the same object, which does not go through the setter
        /// above; callers therefore raise the WorkShiftStarted notification themselves.
        /// </summary>
        public bool WorkShiftStarted => CurrentWorkShift != null && CurrentWorkShift.StopTime == null;

        public string DienstText
        {
            get
            {
                string output;

                if (WorkShiftStarted)
                {
                    // Shows the time elapsed since the shift started, e.g. a start of 08:15 and a
                    // current time of 10:47 gives "02:32". The "hh" format shows only the hours
                    // component (0 to 23), so a duration of a day or more has its days left out.
                    output = string.Format(AppResources.StopServiceInfo,Functions.GetCurrentDateTimeIsh().ToUnspecifiedDateTime().Subtract(CurrentWorkShift.StartTime).ToString(@"hh\:mm"));
                }
                else
                {
                    output = AppResources.StartService;
                }

                return output;
            }
        }


        protected override void Dispose(bool disposing)
        {
            if (_disposed) return;

            _disposed = true;

            base.Dispose(disposing);
        }

        /// <summary>
        /// Throws an exception if the client code tries to use this object after it's been disposed.
        /// </summary>
        protected virtual void ThrowIfDisposed()
        {
            if (_disposed) throw new ObjectDisposedException(GetType().FullName);
        }

        

        /// <summary>
        /// Resolved with its data services; each one is required and a null argument throws
        /// ArgumentNullException.
        /// </summary>
        public TimetableOverviewViewModel(IWorkShiftService workShiftService,
            IDriveRegistrationService driveRegistrationService,
            IGenericDataService<WorkshiftBookingType> workShiftBookingService,
            IGenericDataService<Domain.Entities.ServiceOrder> serviceOrderService,
            IGenericDataService<WorkShiftActivity> workShiftActivityService,
            IGenericDataService<PdaInstellingenGebr_device> pdaSettingsService
            )
        {
            mWorkshiftService = workShiftService ?? throw new ArgumentNullException(nameof(workShiftService));
            mDriveRegistrationService = driveRegistrationService ?? throw new ArgumentNullException(nameof(driveRegistrationService));
            mWorkshiftBookingService = workShiftBookingService ?? throw new ArgumentNullException(nameof(workShiftBookingService));
            mServiceOrderService = serviceOrderService ?? throw new ArgumentNullException(nameof(serviceOrderService));
            mWorkshiftActivityService = workShiftActivityService ?? throw new ArgumentNullException(nameof(workShiftActivityService));
            mPdaSettingsService = pdaSettingsService ?? throw new ArgumentNullException(nameof(pdaSettingsService));
        }

        public async Task LoadWorkShiftActivity()
        {
            // With no shift, the existing list is emptied in place and CurrentWorkShiftActivity
            // keeps its previous value.
            if (CurrentWorkShift == null)
            {
                WorkShiftActivities.Clear();
                return;
            }

            var output = await mWorkshiftService.ListByWorkShift(CurrentWorkShift.WorkShiftId);
            WorkShiftActivities = output.Select(y =>
            {
                // Fills each activity's BookingType text from the loaded booking types in the
                // active language, using description or third-language description.
                // SingleOrDefault throws if two loaded types share a BookingTypeId, and gives null
                // text when none matches.
                y.BookingType = !Globals.UseThirdLanguage
                    ? WorkshiftBookingTypes.SingleOrDefault(x => x.BookingTypeId == y.BookingTypeId)?.Description
                    : WorkshiftBookingTypes.SingleOrDefault(x => x.BookingTypeId == y.BookingTypeId)?.ThirdLanguageDescription;

                return y;
            }).Select(c => new TimeTableOverviewViewModelItem
            {
                Activity = c,
                BookingType = c.BookingType,
                StartTime = c.StartTime.LocalToInstant(),
                StopTime = c.StopTime?.LocalToInstant()
            }).ToObservableCollection();
            // Adds a start-of-shift row at index 0 with no Activity and start equal to stop.
            // Stopping that row through StopActivityCommand therefore only shows the no-activity
            // alert.
            WorkShiftActivities.Insert(0, new TimeTableOverviewViewModelItem()
            {
                Activity = null,
                BookingType = AppResources.TimetableOverviewViewModel__start_dienst,
                StartTime = CurrentWorkShift.StartTime.LocalToInstant(),
                StopTime = CurrentWorkShift.StartTime.LocalToInstant()
            });
            // The end-of-shift row is added only for a stopped shift. Because the `?? new
            // DateTime()` fallbacks sit inside this check, they are never used.
            if (CurrentWorkShift.StopTime != null)
            {
                WorkShiftActivities.Add(new TimeTableOverviewViewModelItem()
                {
                    Activity = null,
                    BookingType = AppResources.TimetableOverviewViewModel__einde_dienst,
                    StartTime = (CurrentWorkShift.StopTime ?? new DateTime()).LocalToInstant(),
                    StopTime = (CurrentWorkShift.StopTime ?? new DateTime()).LocalToInstant()
                });
            }


            // The last row becomes the current one: the end row for a stopped shift, otherwise the
            // latest activity or the start row.
            CurrentWorkShiftActivity = WorkShiftActivities.LastOrDefault();

        }

        private async Task LoadCboBookingType()
        {
            // Only booking types whose NoPDA is null or false are offered; the result feeds both
            // the lookups in LoadWorkShiftActivity and the drop-down in StartActivityAsync.
            var workshiftOutput = await  mWorkshiftBookingService.GetAllAsync(x => x.NoPDA == null || x.NoPDA == false);
            WorkshiftBookingTypes = new EntityObservableCollection<WorkshiftBookingType>(workshiftOutput);
        }

        /// <summary>
        /// Called from OnInitializeAsync before the first activation, so the commands and booking
        /// types exist before LoadAsync builds the list.
        /// </summary>
        public async Task PreLoadAsync()
        {
            StartDienstCommand = new AsyncCommand(StartDienstAsync, null, Logger);
            StopDienstCommand = new AsyncCommand(WorkshiftUpdate, null, Logger);
            StartActivityCommand = new AsyncCommand(StartActivityAsync, null, Logger);
            OpenCurrentServiceOrderCommand = new AsyncCommand(OpenServiceOrder, null, Logger);
            StopActivityCommand = new Command<TimeTableOverviewViewModelItem>(async w => await WorkshiftActivityUpdate(w));
            // A single toggle button routes here: with no running shift it starts one, otherwise
            // it runs the stop flow in WorkshiftUpdate.
            StartStopDienstCommand = new Command(() =>
            {
                if (!WorkShiftStarted)
                {
                    StartDienstCommand.Execute(null);
                }
                else
                {
                    StopDienstCommand.Execute(null);
                }
            });

            ShowBookingType = true;
            ShowSoortUren = false;

            await LoadCboBookingType();
        }

        private async Task LoadAsync()
        {
            var userId = CurrentServiceman.MedewerkerId;
            // Replaces the shift via the setter, which refreshes WorkShiftStarted and DienstText,
            // then rebuilds the row list for it.
            CurrentWorkShift = await mWorkshiftService.GetCurrentWorkshift(userId);
            await LoadWorkShiftActivity();
        }

        protected override async Task OnInitializeAsync(CancellationToken cancellationToken)
        {
            // Fires once immediately and then every second, so the elapsed-time text in DienstText
            // keeps counting while the screen is shown.
            Observable.Timer(TimeSpan.Zero, TimeSpan.FromSeconds(1)).Subscribe(c => NotifyOfPropertyChange(() => DienstText));

            await PreLoadAsync();
            await base.OnInitializeAsync(cancellationToken);
        }

        protected override async Task OnActivateAsync(CancellationToken cancellationToken)
        {
            // Reloading on every activation picks up changes made on other screens before
            // returning here.
            await LoadAsync();

            await base.OnActivateAsync(cancellationToken);
        }

        public async Task StartDienstAsync()
        {
           // Only a shift that exists and is already stopped triggers the confirmation; declining
           // leaves the current state untouched. A running shift is not checked here; the toggle
           // command sends that case to WorkshiftUpdate instead.
           if(CurrentWorkShift != null && CurrentWorkShift.StopTime != null)
            {
                var dialogbuttons = await UserDialogs.ConfirmAsync(AppResources.TimetableOverviewViewModel_DienstAlGestopt, null, AppResources.Yes, AppResources.No);

                if (!dialogbuttons)
                    return;
            }
            // Both branches reload the list after the new shift has been inserted.
            if (!ActiveModules.Contains(TornevelModules.Beheergroepen))
            {
                await WorkshiftInsert();
                await LoadAsync();
            }
            else
            {
                // With the Beheergroepen module active, the user may first register a drive
                // (odometer) in a popup; cancelling this prompt skips the popup but still starts
                // the shift.
                var confirm = await UserDialogs.ConfirmAsync(AppResources.RegisterOdo, AppResources.KILOMETERREGISTRATIE + "?", AppResources.OK, AppResources.CANCEL);
                if(confirm)
                    await DriveRegistrationEditViewModel.DriveToPopup(Logger, PopupNavigation, "", mDriveRegistrationService, CurrentServiceman);

                await WorkshiftInsert();
                await LoadAsync();
            }
        }

        public async Task StartActivityAsync()
        {
            // Holds the form value edited in the popup. SelectedBookingType is cleared so that an
            // earlier choice cannot be used by StartActivityTask.
            var activity = new TimeTableActivity();
            SelectedBookingType = null;

            var dataGridViewModel = new DataGridViewModel<TimeTableActivity>(activity, false)
            {
                UpdateEditor = (s, u) => { },
                SourceProvider = new ItemSourceProvider
                {
                    Sources = new Dictionary<string, List<string>>
                    {
                        { "Activiteit", WorkshiftBookingTypes.Select(x => !Globals.UseThirdLanguage ? x.Description : x.ThirdLanguageDescription).ToList() }
                    }
                },
                EditorMappings = new Dictionary<string, string> { { "Activiteit", "DropDown" } }
            };

            // Maps the chosen text to the first booking type whose description in the active
            // language matches. It is attached to both the grid's Updated event and the activity's
            // PropertyChanged, so either kind of change updates SelectedBookingType.
            void OnActivityChanged(object sender, PropertyChangedEventArgs args)
            {
                if (args.PropertyName == "Activiteit")
                {
                    var predicate = !Globals.UseThirdLanguage
                        ? new Func<WorkshiftBookingType, bool>(x => x.Description == activity.Activiteit)
                        : new Func<WorkshiftBookingType, bool>(x => x.ThirdLanguageDescription == activity.Activiteit);

                    SelectedBookingType = WorkshiftBookingTypes.FirstOrDefault(predicate);
                }
            }

            dataGridViewModel.Updated += OnActivityChanged;
            activity.PropertyChanged += OnActivityChanged;

            // The popup's OK button runs StartActivityTask; the popup view model is disposed when
            // this block exits after the push has been awaited.
            using (var popupViewModel = new PopupPageViewModel(dataGridViewModel)
            {
                OkButtonCommand = new AsyncCommand(StartActivityTask, null, Logger)
            })
            {
                // The page is looked up from the popup view model and given a fixed 400 by 500
                // size before it is shown.
                var page = Navigator.GetPageForViewModel(popupViewModel, null) as PopupPage;
                page.WidthRequest = 400;
                page.MinimumWidthRequest = 400;
                page.MinimumHeightRequest = 500;
                page.HeightRequest = 500;

                await PopupNavigation.PushAsync(page);
            }
        }

        /// <summary>
        /// Runs from the popup OK button. It uses SelectedBookingType as set by the drop-down in
        /// this popup, and does nothing until a type has been chosen.
        /// </summary>
        private async Task StartActivityTask()
        {
            if (SelectedBookingType == null)
                return;
            // Creates the activity under the current shift for the current serviceman with the
            // chosen booking type; the two null arguments are passed through unchanged.
            var activity = await mWorkshiftService.WorkshiftActivityAanmaken(CurrentWorkShift.WorkShiftId, 
                null, CurrentServiceman.MedewerkerId, 
                SelectedBookingType, null);

            activity.BookingType = WorkshiftBookingTypes.SingleOrDefault(x => x.BookingTypeId == activity.BookingTypeId)?.Description;

            // The list is rebuilt from storage before the popup closes, so the new activity shows
            // up as the last row.
            await LoadWorkShiftActivity();

            await PopupNavigation.PopAsync();

            // With the Beheergroepen module active, a drive registration popup follows each new
            // activity.
            if (ActiveModules.Contains(TornevelModules.Beheergroepen))
                await DriveRegistrationEditViewModel.DriveToPopup(Logger, PopupNavigation, "", mDriveRegistrationService, CurrentServiceman);
        }

        private async Task WorkshiftInsert()
        {
            // One Guid serves as both the string Id and the WorkShiftId of the new shift.
            var guid =  Guid.NewGuid();

            var ws = new WorkShift
            {
                Id = guid.ToString(), 
                WorkShiftId = guid, 
                StartTime = Functions.GetCurrentDateTimeIsh().ToUnspecifiedDateTime(), 
                UserId = CurrentServiceman.MedewerkerId
            };
            await mWorkshiftService.CreateAsync(ws);

            // Assigned only after CreateAsync completes, so a failed save leaves the previous
            // shift in place; the setter refreshes WorkShiftStarted and DienstText.
            CurrentWorkShift = ws;
        }

        private async Task WorkshiftActivityUpdate(TimeTableOverviewViewModelItem w)
        {
            // Rows without an Activity, i.e. the synthetic start and end rows, cannot be stopped
            // and get an alert instead.
            if (w?.Activity != null)
            {
                // The same current time goes to the display row and, converted to an unspecified
                // DateTime, to the stored activity.
                w.StopTime = Functions.GetCurrentDateTimeIsh();
                w.Activity.StopTime = w.StopTime?.ToUnspecifiedDateTime();

                await mWorkshiftActivityService.UpdateAsync(w.Activity);
                
                // Runs after the stop time has been saved, so the travel time calculation sees the
                // finished activity.
                await mWorkshiftService.CalculatieTravelTime(w.Activity);
                
                await LoadWorkShiftActivity();
            }
            else
            {
                await UserDialogs.AlertAsync(AppResources.TimetableOverviewViewModel_WorkshiftActivityUpdate_No_Activity);
            }
        }

        private async Task WorkshiftUpdate()
        {
            if (CurrentWorkShift != null)
            {
                //Final check - only update if dienst was not already stopt (shouldnt be posible, but has happened)
                if (CurrentWorkShift.StopTime!= null)
                {
                    var dialogbuttons = await UserDialogs.ConfirmAsync(AppResources.TimetableOverviewViewModel_DienstAlGestopt, null, AppResources.Yes, AppResources.No);

                    if (!dialogbuttons)
                        return;

                    CurrentWorkShift = null;
                    await WorkshiftInsert();
                    await LoadAsync();
                }
                else
                {
                    // Stopping is refused while the shift still has an activity with no stop time.
                    if(await mWorkshiftService.GetByLastActivityWithoutStoptime(CurrentWorkShift.WorkShiftId)!=null)
                    {
                        await UserDialogs.AlertAsync(AppResources.TimetableOverviewViewModel_Eerst_activeiten_afronden_);
                        return;
                    }

                    if (!await UserDialogs.ConfirmAsync(AppResources.TimetableOverviewViewModel_Weet_u_zeker_dat_u_de_dienst_wilt_beeindigen_, null, AppResources.Yes, AppResources.No))
                        return;


                    // StopTime must be set before UpdateWorkHomeTrip, which reads StopTime.Value.
                    // The list is reloaded only afterwards, so UpdateWorkHomeTrip still sees the
                    // rows from the running shift, without an end row.
                    CurrentWorkShift.StopTime = Functions.GetCurrentDateTimeIsh().ToUnspecifiedDateTime();
                    await mWorkshiftService.UpdateAsync(CurrentWorkShift);

                    await UpdateWorkHomeTrip();


                    if (ActiveModules.Contains(TornevelModules.Beheergroepen))
                    {
                        await UpdateOdo();
                    }

                    // After reloading, navigation goes to SyncViewModel with DirectSync set to
                    // true.
                    await LoadAsync();
                    Navigator.For<SyncViewModel>().WithParam(q => q.DirectSync, true).Navigate(true);
                   
                }

            }
            else
            {
                await UserDialogs.AlertAsync(AppResources.TimetableOverviewViewModel_Kan_dienst_niet_updaten__Geen_dienst_aanwezig_);
            }

            // Raised on every path because stopping changes StopTime on the existing shift object
            // without calling the CurrentWorkShift setter.
            NotifyOfPropertyChange(() => WorkShiftStarted);
        }

        private async Task UpdateOdo()
        {
            //Get KilometerStand
            var odo = await mDriveRegistrationService.MaxOdometer(CurrentServiceman.MedewerkerId);
            
            // The event starts unset and is set by either the save callback or the cancel command
            // of the drive popup. Awaiting it keeps this method, and so WorkshiftUpdate, from
            // continuing until the popup reports back.
            var e = new AsyncManualResetEvent(false);

            int KilometerStand = odo;

            void cbkEvent(DriveRegistration ws)
            {
                // Takes the StopOdometer of the saved registration, falling back to the highest
                // odometer already recorded when it is null.
                KilometerStand = (int)(ws.StopOdometer ?? KilometerStand);
                e.Set();
            }
            await DriveRegistrationEditViewModel.DriveToPopup(Logger, PopupNavigation, CurrentServiceman.NawDriveReg, mDriveRegistrationService, CurrentServiceman,
new Command<DriveRegistration>(cbkEvent),
new Command(()=> e.Set()));
            await e.WaitAsync();
        }

        private async Task UpdateWorkHomeTrip()
        {
            //Create Home ride
            if (WorkShiftActivities.Count > 0)
            {
                TimeTableOverviewViewModelItem lastWs = WorkShiftActivities[WorkShiftActivities.Count - 1];
                // More than one row means at least one real activity follows the synthetic start
                // row, so the last row wraps an activity.
                if (WorkShiftActivities.Count > 1)
                {
                    // Nothing is added when the last activity already has booking type 30 or has
                    // no stop time yet.
                    if (lastWs?.Activity.BookingTypeId != 30)
                    {
                        if (lastWs.StopTime != null)
                        {
                            // Minutes between the last activity's stop and the shift's stop. For
                            // example, 16:10 and 16:40 give 30; with a setting value of "20", 30
                            // >= 20 and a booking type 30 activity from 16:10 to 16:40 is created.
                            decimal end = (decimal)(CurrentWorkShift.StopTime.Value.Subtract(lastWs.StopTime.Value.ToUnspecifiedDateTime()).TotalMinutes);
                            // The threshold is the Value of the device setting with Settingkey 21,
                            // parsed as a decimal number of minutes.
                            PdaInstellingenGebr_device amount =
                                await mPdaSettingsService.GetAsync(x => x.Settingkey == 21);
                            if (end >= decimal.Parse(amount.Value))
                            {
                                var ws = new WorkShiftActivity()
                                {
                                    WorkShiftActivityId = Guid.NewGuid(),
                                    BookingTypeId = 30,
                                    WorkshiftId = CurrentWorkShift.WorkShiftId,
                                    MainMechanicId = CurrentWorkShift.UserId,
                                    StartTime = lastWs.StopTime.Value.ToUnspecifiedDateTime(),
                                    StopTime = CurrentWorkShift.StopTime.Value
                                };
                                // As with shifts, the string Id repeats the generated
                                // WorkShiftActivityId.
                                ws.Id = ws.WorkShiftActivityId.ToString();
                                await mWorkshiftActivityService.CreateAsync(ws);
                            }
                        }
                    }
                }
            }
        }

        private async Task OpenServiceOrder()
        {
            if (WorkShiftStarted)
            {
                // Only the last activity without a stop time is checked; its ServiceOrderId picks
                // the order to open.
                var w = await mWorkshiftService.GetByLastActivityWithoutStoptime(CurrentWorkShift.WorkShiftId);

                if (w != null && w.StopTime == null)
                {
                    var CurrentWorkshiftServiceOrder = w.ServiceOrderId;

                    var output = await mServiceOrderService.GetAsync(q => q.ServiceOrderId == CurrentWorkshiftServiceOrder);
                    // If no service order matches, nothing happens. Otherwise the order and its
                    // relation are stored in StateManager before navigating, so the service order
                    // screen can read them.
                    if (output == null)
                        return;
                    StateManager.CurrentServiceOrder = output.ServiceOrderId;
                    StateManager.CurrentRelatie = output?.RelatieId;
                    await Navigator.NavigateToViewModelAsync<ServiceOrderViewModel>();
                }
            }
        }
    }
}

/*
 * Reads every non-deleted appointment and each of its extra dates from the local database with one
 * SQL query on activation, and turns each row into a CalendarItem with colours and a multi-line
 * description for the schedule control. Cell taps and month inline taps lead to AppointmentTapped.
 * For an appointment without a service order, that method opens the appointment editor or shows an
 * alert for a repeat date. For a service order, it stores the order and relation in StateManager
 * and shows an action sheet whose options read those values. OpenDetail and StartServiceOrder
 * check the current workshift's open activity before starting time registration and opening the
 * service order screen. In DateSelectionMode, tapping an empty cell passes its date to the
 * OnSelectedDateTime callback instead.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using EvbeVo.v2.Client.BusinessLogic;
using EvbeVo.v2.Client.BusinessLogic.Dialogs;
using EvbeVo.v2.Client.BusinessLogic.Interfaces;
using EvbeVo.v2.Client.Domain.Entities;
using EvbeVo.v2.Client.Domain.Services.Interfaces;
using EvbeVo.v2.Client.Extensions.Helper;
using EvbeVo.v2.Client.Localization;
using EvbeVo.v2.Client.ViewModels.ServiceOrder;
using EvbeVo.v2.Client.ViewModels.Static;
using EvbeVo.v2.Client.ViewModels.Timetable;
using static EvbeVo.v2.Shared.Common.Constantes;
using Xamarin.Forms;
using Xamarin.Essentials;
using Color = Xamarin.Forms.Color;
using Caliburn.Micro.Xamarin.Forms;
using Caliburn.Micro;
using EvbeVo.v2.Client.ViewModels.Contact;
using Newtonsoft.Json.Linq;
using Acr.UserDialogs;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace EvbeVo.v2.Client.ViewModels.Planning
{
	/// <summary>
	/// AppointmentSource is rebuilt from the database on every activation.
	/// StateManager.CurrentServiceOrder and CurrentRelatie are set by the action sheet flow and
	/// later read by OpenNavigation, OpenCallContactList and StartServiceOrder.
	/// </summary>
	public class CalendarViewModel : CYSANOScreen, IIsSingleton
	{
		/// <summary>
		/// The first branch yields one row per non-deleted afspraak, with ItemID equal to
		/// afspraakId and IsHerhaling 0. The second branch adds one row per non-deleted
		/// afspraakDatum, using that row's dates and falling back to the afspraak dates when they
		/// are null, with IsHerhaling 1. An afspraak with two afspraakDatum rows therefore yields
		/// three rows. Dates are stored as unix seconds and are turned into text by datetime(...,
		/// 'unixepoch'). Without a service order, Adres is empty and Plaats shows the activity
		/// description.
		/// </summary>
		private const string AppointmentQuery = @"SELECT
    afspraak.afspraakId AS ItemID,
	afspraak.afspraakId,
    datetime(afspraak.datumVan, 'unixepoch') as datumVan,
    datetime(afspraak.datumTot, 'unixepoch') as datumTot,
    afspraak.geheleDag,
    afspraak.opmerking AS Opmerking,
    CASE WHEN relatie.klantType IS NULL THEN relatie.naam ELSE relatie.klantType || ': ' || relatie.naam END  AS Relatie,
    CASE WHEN afspraak.serviceOrderId IS NULL THEN '' ELSE relatie.bezoekadres END AS Adres,
    relatie.bezoekpostcode AS Postcode,
    CASE WHEN afspraak.serviceOrderId IS NULL THEN afspraakActiviteit.omschrijving ELSE relatie.bezoekplaats END AS Plaats,
    afspraakActiviteit.omschrijving AS Activiteit,
    afspraakActiviteit.color AS ActiviteitKleur,
    afspraakStatus.omschrijving AS Status,
    afspraakStatus.color AS Statuskleur,
    serviceOrder.nummer AS OrderNr,
	0 as IsHerhaling
FROM afspraak
LEFT OUTER JOIN relatie ON afspraak.relatieId = relatie.relatieId
LEFT OUTER JOIN serviceOrder ON afspraak.serviceOrderId = serviceOrder.serviceOrderId
LEFT OUTER JOIN afspraakStatus ON afspraak.statusId = afspraakStatus.afspraakStatusId
LEFT OUTER JOIN afspraakActiviteit ON afspraak.activiteitId = afspraakActiviteit.afspraakActiviteitId
WHERE afspraak.Deleted = 0
UNION ALL
SELECT
    CASE WHEN afspraakDatum.AfspraakDatumId IS NULL THEN afspraak.afspraakId ELSE afspraakDatum.AfspraakDatumId END AS ItemId,
	afspraak.afspraakId,
    datetime((CASE WHEN afspraakDatum.datumVan IS NULL THEN afspraak.datumVan ELSE afspraakDatum.datumVan END), 'unixepoch') AS datumVan,
    datetime((CASE WHEN afspraakDatum.datumTot IS NULL THEN afspraak.datumTot ELSE afspraakDatum.datumTot END), 'unixepoch') AS datumTot,
    afspraak.geheleDag,
    afspraak.opmerking AS Opmerking,
    CASE WHEN relatie.klantType IS NULL THEN relatie.naam ELSE relatie.klantType || ': ' || relatie.naam END AS Relatie,
    CASE WHEN afspraak.serviceOrderId IS NULL THEN '' ELSE relatie.bezoekadres END AS Adres,
    relatie.bezoekpostcode AS Postcode,
    CASE WHEN afspraak.serviceOrderId IS NULL THEN afspraakActiviteit.omschrijving ELSE relatie.bezoekplaats END AS Plaats,
    afspraakActiviteit.omschrijving AS Activiteit,
    afspraakActiviteit.color AS ActiviteitKleur,
    afspraakStatus.omschrijving AS Status,
    afspraakStatus.color AS Statuskleur,
    serviceOrder.nummer AS OrderNr,
	CASE WHEN afspraakDatum.AfspraakDatumId IS NULL THEN 0 ELSE 1 END AS IsHerhaling
FROM afspraak
INNER JOIN afspraakDatum ON afspraak.afspraakId = afspraakDatum.afspraakId
LEFT OUTER JOIN relatie ON afspraak.relatieId = relatie.relatieId
LEFT OUTER JOIN serviceOrder ON afspraak.serviceOrderId = serviceOrder.serviceOrderId
LEFT OUTER JOIN afspraakStatus ON afspraak.statusId = afspraakStatus.afspraakStatusId
LEFT OUTER JOIN afspraakActiviteit ON afspraak.activiteitId = afspraakActiviteit.afspraakActiviteitId
WHERE afspraak.Deleted = 0 AND afspraakDatum.Deleted = 0";

		private readonly IDevice mDevice;
		private readonly IGenericDataService<Relatie> mRelationService;
		private readonly IGenericDataService<WorkShiftActivity> mWorkshiftActivityService;
		private readonly IGenericDataService<ContactPersoon> mContactService;
		private readonly IServiceOrderService mServiceOrderService;
		private readonly IWorkShiftService mWorkshiftService;
		private readonly IDriveRegistrationService mDriveRegistrationService;
		
		public CalendarViewModel(
			IDevice device,
			IGenericDataService<Relatie> relationService,
			IGenericDataService<ContactPersoon> contactService,
			IServiceOrderService serviceOrderService,
			IWorkShiftService workShiftService,
			IDriveRegistrationService driveRegistrationService,
			IGenericDataService<WorkShiftActivity> workShiftActivityService)
			 
		{
			ShowLoader = true;
			mDevice = device;
			mRelationService = relationService;
			mContactService = contactService;
			mServiceOrderService = serviceOrderService;
			// Only these last three dependencies are checked for null; the first four are stored
			// as given.
			mWorkshiftService = workShiftService ?? throw new ArgumentException(nameof(workShiftService));
			mDriveRegistrationService = driveRegistrationService ?? throw new ArgumentException(nameof(driveRegistrationService));
			mWorkshiftActivityService = workShiftActivityService ?? throw new ArgumentException(nameof(workShiftActivityService));
			
			// The schedule control's events are bound to these commands, and each generic Command
			// receives the matching Syncfusion event args as its parameter.
			MonthInlineAppointmentTappedCommand = new Command<Syncfusion.SfSchedule.XForms.MonthInlineAppointmentTappedEventArgs>(MonthInlineAppointmentTapped);
			OnAppointmentLoadedEventCommand = new Command<Syncfusion.SfSchedule.XForms.AppointmentLoadedEventArgs>(OnAppointmentLoadedEvent);
			OnCellTappedCommand = new Command<Syncfusion.SfSchedule.XForms.CellTappedEventArgs>(OnCellTapped);
			// Starts with an empty collection, so the binding has a source before the first
			// activation fills it.
			AppointmentSource = new ObservableCollection<CalendarItem>();
		}

		protected override Task OnActivateAsync(CancellationToken cancellationToken)
		{
			// The query runs synchronously before base activation. Each returned JSON row is
			// deserialized into a dbCalendarItem and then mapped by TransformCalendarItem.
			var jSelectView = DataService.ExecuteQuery(AppointmentQuery);
			var selectedView = jSelectView.Select(c => c.ToObject<dbCalendarItem>());
			var items = selectedView.Select(TransformCalendarItem).ToList();

			// The collection is replaced on the main thread because the view is bound to it. The
			// setter raises PropertyChanged so the schedule picks up the new instance, and Clear
			// first empties the old instance for anything still holding it.
			MainThread.BeginInvokeOnMainThread(() =>
			{
				AppointmentSource.Clear();
				AppointmentSource = new ObservableCollection<CalendarItem>(items);
			});
			
			// Base activation is returned without waiting for the main-thread update, so
			// AppointmentSource can change just after activation completes.
			return base.OnActivateAsync(cancellationToken);
		}


		public override string Title => AppResources.CalendarViewModel__Calender;
		public ICommand MonthInlineAppointmentTappedCommand { get; }

		public ICommand OnAppointmentLoadedEventCommand { get; }
		public ICommand OnCellTappedCommand { get; }

		/// <summary>
		/// Each property read builds a new Command. Setting Currentview raises PropertyChanged,
		/// which switches the bound schedule view.
		/// </summary>
		public Xamarin.Forms.Command DayCommand => new(() => { Currentview = Syncfusion.SfSchedule.XForms.ScheduleView.DayView; });
		public Xamarin.Forms.Command WeekCommand => new(() => { Currentview = Syncfusion.SfSchedule.XForms.ScheduleView.WeekView; });
		public Xamarin.Forms.Command MonthCommand => new(() => { Currentview = Syncfusion.SfSchedule.XForms.ScheduleView.MonthView; });
		public Xamarin.Forms.Command TimelineCommand => new(() => { Currentview = Syncfusion.SfSchedule.XForms.ScheduleView.TimelineView; });
		/// <summary>
		/// The SelectedDateTime setter raises PropertyChanged for this name, so bindings fetch a
		/// fresh command after each cell tap.
		/// </summary>
		public Xamarin.Forms.Command AddCommand => new(AddApointment);


		/// <summary>
		/// When true, tapping a cell without an appointment hands its date to OnSelectedDateTime
		/// and opens nothing.
		/// </summary>
		private bool _dateSelectionMode;
		[Reactive]
		public bool DateSelectionMode
		{
			get => _dateSelectionMode;
			set
			{
				if (_dateSelectionMode == value) return;
				_dateSelectionMode = value;
				OnPropertyChanged(new PropertyChangedEventArgs(nameof(DateSelectionMode)));
			}
		}
		/// <summary>
		/// Set on every cell tap, and null when the tap carried no args. AddApointment passes it to
		/// the editor as the starting date.
		/// </summary>
		private DateTime? _selectedDateTime;
		[Reactive]
		public DateTime? SelectedDateTime
		{
			get => _selectedDateTime;
			set
			{
				if (Nullable.Equals(_selectedDateTime, value)) return;
				_selectedDateTime = value;
				OnPropertyChanged(new PropertyChangedEventArgs(nameof(AddCommand)));
				OnPropertyChanged(new PropertyChangedEventArgs(nameof(SelectedDateTime)));
			}
		}

		private Action<DateTime>? _onSelectedDateTime;
		[Reactive]
		public Action<DateTime>? OnSelectedDateTime
		{
			get => _onSelectedDateTime;
			set
			{
				if (Equals(_onSelectedDateTime, value)) return;
				_onSelectedDateTime = value;
				OnPropertyChanged(new PropertyChangedEventArgs(nameof(OnSelectedDateTime)));
			}
		}

		/// <summary>
		/// The calendar opens in the week view until one of the view commands changes it.
		/// </summary>
		private Syncfusion.SfSchedule.XForms.ScheduleView _currentView = Syncfusion.SfSchedule.XForms.ScheduleView.WeekView;
		[Reactive]
		public Syncfusion.SfSchedule.XForms.ScheduleView Currentview
		{
			get => _currentView;
			set
			{
				if (_currentView == value) return;
				_currentView = value;
				OnPropertyChanged(new PropertyChangedEventArgs(nameof(Currentview)));
			}
		}



		private ObservableCollection<CalendarItem>? _appointmentSource;
		public ObservableCollection<CalendarItem>? AppointmentSource
		{
			get => _appointmentSource;
			private set
			{
				if (Equals(_appointmentSource, value)) return;
				_appointmentSource = value;
				OnPropertyChanged(new PropertyChangedEventArgs(nameof(AppointmentSource)));
			}
		}


		/// <summary>
		/// An empty cell in selection mode invokes the callback and stops. In every other case the
		/// tapped appointment is cast to CalendarItem, and an empty cell outside selection mode
		/// gives null, which makes AppointmentTapped return at once.
		/// </summary>
		public async Task CellIsTapped(Syncfusion.SfSchedule.XForms.CellTappedEventArgs? cargs)
		{
			SelectedDateTime = cargs?.Datetime;
			if (cargs?.Appointment == null && DateSelectionMode) { if (SelectedDateTime != null) OnSelectedDateTime?.Invoke(SelectedDateTime.Value); return; }
			var appointment = cargs?.Appointment as CalendarItem;
			await AppointmentTapped(appointment);
		}

		/// <summary>
		/// An appointment without OrderNr and with IsHerhaling false opens the editor. A repeat row
		/// without an order shows an alert. An appointment whose order is found shows the action
		/// sheet for that order.
		/// </summary>
		public async Task AppointmentTapped(CalendarItem? appointment)
		{
			try
			{
				// Returning here still runs the finally block, so HideLoading is called even
				// though ShowLoading was not.
				if (appointment is null) return;
				UserDialogs.ShowLoading();
				var apmtId = appointment.Afspraak.afspraakId;

				if (apmtId != null)
				{
					var currentAfspraak = await DataService.Get<Afspraak>(apmtId.Value);
					// Builds a suffix such as ": " plus the short date, a space and the short
					// time. It is appended to the plan date option label.
					var apmttimestring = ": " + appointment?.Afspraak.datumVan?.ToShortDateString() + " " + appointment.Afspraak?.datumVan?.ToShortTimeString();
					if (string.IsNullOrWhiteSpace(apmttimestring)) { apmttimestring = ": 'Geen' "; }

					var soid = appointment.Afspraak.OrderNr;
					// The service order is looked up by its number, which must equal the row's
					// OrderNr.
					var currentServiceOrder = soid != null ? await mServiceOrderService.GetAsync(x => x.Nummer == soid) : null;

					var currentRelation = await mRelationService.GetByIdAsync(currentServiceOrder?.RelatieId);

					// Rows from the query's second branch never open the editor, so only the main
					// date can be edited there.
					if (currentServiceOrder == null && appointment.Afspraak.IsHerhaling == false)
					{
						Navigator.For<AddCalendarItemViewModel>()
						.WithParam(x => x.CurrentAfspraak, currentAfspraak)
						.Navigate(true);
					}
					else
					{
						if (currentServiceOrder == null)
						{
							UserDialogs.Alert("_Dit is een herhaaldatum, alleen de hoofddatum kan ingezien worden.");
						}
						else
						{
							//Die in krijgen
							StateManager.CurrentServiceOrder = currentServiceOrder.ServiceOrderId;
							StateManager.CurrentRelatie = currentServiceOrder.RelatieId;

							// The options below run after StateManager has been set above.
							// OpenNavigation reads CurrentRelatie, and OpenCallContactList
							// receives StateManager.
							var vis = new List<CustomActionSheetOption>
						{
							new(AppResources.DetailLabel, ReactiveCommand.CreateFromTask(async () => await OpenDetail(currentServiceOrder)), icon: "fas-wrench"),
							new(AppResources.ContactLabel, ViewModels.Static.Commands.NavigateToContactInfoCommand, icon: "fas-users"),
							new(AppResources.CountLabel, ViewModels.Static.Commands.NavigateToServiceOrderCountCommand, icon: "fas-chart-bar"), 
							new(AppResources.EmailRapportage, ViewModels.Static.Commands.NavigateToSendEmailCommand, icon: "far-envelope"), 
							new(AppResources.NAVIGATE_TO, new AsyncCommand(OpenNavigation), icon: "fas-car"), 
							new(AppResources.CALL_CONTACT, new AsyncCommand(OpenCallContactList), icon: "fas-phone"), 
							new(AppResources.PlanDateLabel + apmttimestring, new Command(() => Navigator.For<AddCalendarItemViewModel>().WithParam(x => x.CurrentAfspraak, currentAfspraak).Navigate(true)), icon: "fas-calendar-alt")
						};

							// Cancelling clears both StateManager values set above; choosing an
							// option leaves them set for the chosen action.
							UserDialogs.ActionSheet(new TALNOFENActionSheetConfig
							{
								Title = currentServiceOrder?.Nummer + ": " + currentRelation.Naam,
								Options = vis,
								OnCancel = new Command(() => { StateManager.CurrentServiceOrder = null; StateManager.CurrentRelatie = null; }),
							});
						}
					}
				}
			}
			catch (Exception exception)
			{
				// Errors are only logged. The finally block hides the loader on every path.
				Logger.WriteError(exception);
			}
			finally
			{
				UserDialogs.HideLoading();
			}
		}

		/// <summary>
		/// Uses the relation's coordinates only when both latitude and longitude are present.
		/// Otherwise it passes "address, postcode, place" as text to Functions.OpenMaps.
		/// </summary>
		protected async Task OpenNavigation()
		{
			var currentRelation = await mRelationService.GetByIdAsync(StateManager.CurrentRelatie);
			if (currentRelation.Latitude.HasValue && currentRelation.Longitude.HasValue)
				await Map.OpenAsync((double)currentRelation.Latitude, (double)currentRelation.Longitude);
			else
				Functions.OpenMaps(currentRelation.Bezoekadres + ", " + currentRelation.Bezoekpostcode + ", " + currentRelation.Bezoekplaats);
		}

		protected async Task OpenCallContactList()
		{
			await CallContactPopup.OpenCallContactList(StateManager, mRelationService, mContactService, Navigator, PopupNavigation);
		}


		/// <summary>
		/// With time registration active: if the open workshift's last activity without a stop time
		/// belongs to this order, the order opens editable right away; in every other case
		/// StartServiceOrder decides. Without the module, the service order screen opens with no
		/// parameters.
		/// </summary>
		protected async Task OpenDetail(Domain.Entities.ServiceOrder serviceOrder)
		{
			//Nu kun je ook in planning een stop scenario afringeleren, vandaar dat dit toch wat complexer is geworden
			if (ActiveModules.Contains(TornevelModules.TimeRegistration))
			{
				var currentWorkshift = await mWorkshiftService.GetCurrentWorkshift(CurrentServiceman.MedewerkerId);
				if (currentWorkshift != null && !currentWorkshift.StopTime.HasValue)
				{
					//Zit nog in het bestande werkshift
					//controleren
					var currentactivity = await mWorkshiftService.GetByLastActivityWithoutStoptime(currentWorkshift.WorkShiftId);
					if (currentactivity != null && currentactivity.ServiceOrderId == serviceOrder.ServiceOrderId)
					{
						Navigator.For<ServiceOrderViewModel>()
							.WithParam(c => c.ViewOnly, false)
							.WithParam(c => c.CurrentServiceOrderId, serviceOrder.ServiceOrderId)
							.Navigate(true);
						return;
					}
				}
				//optie eerste uitvoeren.
				await StartServiceOrder();
			}
			else
			{
				Navigator.For<ServiceOrderViewModel>().Navigate(true);
			}
		}

		public async Task StartServiceOrder()
		{
			try
			{
				// Relies on StateManager.CurrentServiceOrder having been set by AppointmentTapped
				// before this call.
				var serviceOrder = await DataService.Get<Domain.Entities.ServiceOrder>(StateManager.CurrentServiceOrder);
				bool uitvoeren;
				// A checked order that was updated before the last sync opens view-only without
				// asking. Otherwise the user picks execute (true) or view (false).
				if (serviceOrder.ControleVoltooid == true && LastSyncDate > serviceOrder.UpdatedAt)
				{
					//Alleen tonen
					uitvoeren = false;
				}
				else
				{
					uitvoeren = await UserDialogs.ConfirmAsync(new ConfirmConfig
					{
						OkText = AppResources.OptionExecute,
						CancelText = AppResources.OptionView,
						Title = AppResources.OptionViewOrExecute,
					});
				}
				if (uitvoeren)
				{
					//De activiteit voltooien. De gebruiker start nu iets anders
					
					var currentWorkshift = await mWorkshiftService.GetCurrentWorkshift(CurrentServiceman.MedewerkerId);
					// Stays null when there is no open workshift.
					WorkShiftActivity lastUnfinished = null;

					if (currentWorkshift != null && !currentWorkshift.StopTime.HasValue)
					{
						lastUnfinished = await mWorkshiftService.GetByLastActivityWithoutStoptime(currentWorkshift.WorkShiftId);
						// An open activity for a different order gets the current time as its stop
						// time and is saved before the new start. An open activity for the same
						// order, or without an order, is left open and still passed on.
						if (lastUnfinished?.ServiceOrderId != null && !(lastUnfinished.ServiceOrderId == StateManager.CurrentServiceOrder))
						{
							//vorige activiteit niet voltooid
							//voltooien
							lastUnfinished.StopTime = Functions.GetCurrentDateTimeIsh().ToUnspecifiedDateTime();
							await mWorkshiftActivityService.UpdateAsync(lastUnfinished);
						}
					}

					// Guid.Empty is passed when no order is current. A false result sends the user
					// to the timetable overview and skips the order screen.
					var result = await mWorkshiftService.TijdRegistratieStart(StateManager.CurrentServiceOrder ?? Guid.Empty, CurrentServiceman.MedewerkerId, currentWorkshift, lastUnfinished);
					if (result == false)
					{
						await Navigator.NavigateToViewModelAsync<TimetableOverviewViewModel>();
						return;
					}
					else
					{
						if (ActiveModules.Contains(TornevelModules.UseDriveRegistration))
						{
							var relation = await mRelationService.GetByIdAsync(StateManager.CurrentRelatie);
							// The drive popup receives the relation's visiting address and place,
							// joined by a space.
							await DriveRegistrationEditViewModel.DriveToPopup(Logger, PopupNavigation, relation.Bezoekadres + " " + relation.Bezoekplaats, mDriveRegistrationService, CurrentServiceman);
						}
						if (ActiveModules.Contains(TornevelModules.TimeRegistrationLocationUpdates))
						{
							// The GPS log update runs on the thread pool without being awaited,
							// keyed by an MD5 hash of the device id, with Logger passed along.
							TaskUtilities.FireAndForgetSafeAsync(Task.Run(() => GpsFunctions.UpdateGpsLog(DataService, Functions.CalculateMD5Hash(mDevice.DeviceId()))), Logger);
						}
					}
				}
				// Reached after choosing view, after an automatic view-only decision, or after
				// time registration started successfully; ViewOnly is the inverse of uitvoeren.
				Navigator.For<ServiceOrderViewModel>()
					.WithParam(c => c.ViewOnly, !uitvoeren)
					.Navigate(true);
			}
			catch (Exception exception)
			{
				// Logs through a logger resolved from IoC; nothing is navigated when an error
				// occurs.
				IoC.Get<IAPKLogger>().WriteError(exception);
			}
		}

		/// <summary>
		/// Stored colours are read as ARGB integers, so a missing colour becomes 0, which is fully
		/// transparent. For example, 0xFF00FF00 gives opaque green. If the colour conversion
		/// throws, both colours stay black. Null dates fall back to the current time. Empty text
		/// fields at the start or end of the description are removed by Trim. The border uses the
		/// status colour, and the text colour is derived from the activity colour. The method
		/// returns null when building the item throws.
		/// </summary>
		public CalendarItem? TransformCalendarItem(dbCalendarItem afspraak)
		{
			try
			{
				Color statusColor = Color.Black;
				Color activityColor = Color.Black;
				try
				{
					activityColor = System.Drawing.Color.FromArgb(afspraak.ActiviteitKleur.GetValueOrDefault());
					statusColor = System.Drawing.Color.FromArgb(afspraak.Statuskleur.GetValueOrDefault());

				}
				catch (Exception e)
				{
					Logger.WriteError(e);
				}

				return new CalendarItem
				{
					Afspraak = afspraak,
					From = afspraak.datumVan ?? DateTime.Now,
					To = afspraak.datumTot ?? DateTime.Now,
					Color = activityColor,
					EventDesc = $"{afspraak.OrderNr}\r\n{afspraak.Status}\r\n{afspraak.Relatie}\r\n{afspraak.Postcode} {afspraak.Adres}\r\n{afspraak.Plaats}\r\n{afspraak.Opmerking}".Trim(),
					Style = new (){ BorderColor = statusColor, BorderCornerRadius = 2, BorderWidth = 5, TextColor = Functions.IdealTextColor(activityColor) },
				};
			}
			catch (Exception e)
			{
				Logger.WriteError(e);
			}

			return null;
		}

		/// <summary>
		/// SelectedDateTime may be null when no cell has been tapped yet.
		/// </summary>
		private void AddApointment()
		{
			Navigator.For<AddCalendarItemViewModel>()
				.WithParam(x => x.NewDateTime, SelectedDateTime)
				.Navigate(true);
		}
		/// <summary>
		/// Applies the item's own style while the appointment is loaded. A non-CalendarItem or a
		/// null Style keeps the control's default style, and exceptions are swallowed.
		/// </summary>
		private void OnAppointmentLoadedEvent(Syncfusion.SfSchedule.XForms.AppointmentLoadedEventArgs eventArgs)
		{
			try
			{
				if (eventArgs.appointment != null)
				{
					var calendarItem = eventArgs.appointment as CalendarItem;
					if (calendarItem != null)
					{
						eventArgs.appointmentStyle = calendarItem.Style ?? eventArgs.appointmentStyle;
					}
				}
			}
			catch (Exception)
			{
				// ignored
			}
		}
		private void OnCellTapped(Syncfusion.SfSchedule.XForms.CellTappedEventArgs eventArgs)
		{
			// The task is started and not awaited, so the event handler returns at once.
			_ = CellIsTapped(eventArgs).ConfigureAwait(false);
		}

		private void MonthInlineAppointmentTapped(Syncfusion.SfSchedule.XForms.MonthInlineAppointmentTappedEventArgs eventArgs)
		{
			// Null args or a non-CalendarItem give null, which AppointmentTapped ignores.
			_ = AppointmentTapped(eventArgs?.Appointment as CalendarItem).ConfigureAwait(false);
		}
	}
}

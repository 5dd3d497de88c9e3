/*
 * Edits a single appointment (Afspraak) through a generated data grid bound to a NewCalendarItem,
 * and writes it back when the screen closes. On initialization LoadAsync fills the item from
 * CurrentAfspraak, or from PDA setting defaults for a new appointment, loads the activity and
 * status lists for the two dropdowns and works out whether the grid is read-only. A reused
 * calendar screen reports a picked date-time into NewDateTime, which OnActivateAsync copies into
 * the item once the user returns. CanCloseAsync calls SaveAsync, which maps the chosen
 * descriptions back to ids and creates or updates the appointment; cancel and delete set flags so
 * closing neither prompts nor saves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using EvbeVo.v2.Client.BusinessLogic;
using EvbeVo.v2.Client.BusinessLogic.Interfaces;
using EvbeVo.v2.Client.Domain.Entities;
using EvbeVo.v2.Client.Domain.Services.Helpers;
using EvbeVo.v2.Client.Domain.Services.Interfaces;
using EvbeVo.v2.Client.Extensions.Helper;
using EvbeVo.v2.Client.Localization;
using EvbeVo.v2.Client.ViewModels.Generic;
using Caliburn.Micro;
using Caliburn.Micro.Xamarin.Forms;

namespace EvbeVo.v2.Client.ViewModels.Planning
{
    public class AddCalendarItemViewModel : CYSANOValidatingScreen
    {
        /// <summary>
        /// Backs IsNotReadOnly, so true means the appointment may be edited; it starts true, which
        /// leaves a new appointment editable.
        /// </summary>
        private bool mReadOnly = true;
        /// <summary>
        /// Filled in LoadAsync; they supply the dropdown texts, and SaveAsync uses them to turn the
        /// chosen descriptions back into ids.
        /// </summary>
        private List<AfspraakActiviteit> mAfspraakActiviteits;
        private List<AfspraakStatus> mAfspraakStatusses;
        private readonly IPdaSettingsService mPdaSettingsService;
        private readonly IAppointmentService mAfspraakService;
        private readonly IGenericDataService<global::EvbeVo.v2.Client.Domain.Entities.ServiceOrder> mServiceOrderService;
        private readonly CalendarViewModel mCalendarViewModel;
        /// <summary>
        /// Set by CancelCommand so CanCloseAsync returns true at once, skipping the status prompt
        /// and the save.
        /// </summary>
        private bool mOverrideError;
        /// <summary>
        /// Set just before the delete call so that the save triggered by closing returns early
        /// instead of writing the deleted appointment back.
        /// </summary>
        private bool mDeleted;
        private bool mGekoppeldAanServiceOrder;
        private string mInfoLabel;
        /// <summary>
        /// Edit model shown in the grid; LoadAsync fills it from the appointment or defaults and
        /// SaveAsync copies it back.
        /// </summary>
        private NewCalendarItem mNci = new NewCalendarItem();
        private Afspraak mCurrentAfspraak;
        /// <summary>
        /// Date-time picked in the calendar screen; DateTime.MinValue means nothing is pending, and
        /// each consumer resets it to that after applying it.
        /// </summary>
        private DateTime mNewDateTime;
        private DataGridViewModel<NewCalendarItem> mDataGridModel;
        private ICommand mDeleteCommand;
        private ICommand mRepeatAppointmentCommand;
        private ICommand mCalendarCommand;

        public AddCalendarItemViewModel(IDevice device,
            IPdaSettingsService pdaSettingsService, IAppointmentService afspraakService,
            IGenericDataService<Relatie> relationService, IGenericDataService<ContactPersoon> contactService,
            IServiceOrderService serviceOrderService, IWorkShiftService workShiftService, IDriveRegistrationService driveRegistrationService,
            IGenericDataService<WorkShiftActivity> workShiftActivityService)
        {
            mPdaSettingsService = pdaSettingsService ?? throw new ArgumentException("pdaSettingsService");
            mAfspraakService = afspraakService ?? throw new ArgumentException("afspraakService");
            mServiceOrderService = serviceOrderService ?? throw new ArgumentException("serviceOrderService");
            
            // Created once and reused by every OpenCalendarAsync call; with DateSelectionMode set
            // it is used to pick a date-time, which it hands back through OnSelectedDateTime.
            mCalendarViewModel = new CalendarViewModel(device, relationService, contactService, serviceOrderService, workShiftService, driveRegistrationService, workShiftActivityService)
            {
                DateSelectionMode = true
            };
        }

        public bool GekoppeldAanServiceOrder
        {
            get => mGekoppeldAanServiceOrder;
            set
            {
                if (mGekoppeldAanServiceOrder == value) return;
                mGekoppeldAanServiceOrder = value;
                OnPropertyChanged(nameof(GekoppeldAanServiceOrder));
            }
        }

        public bool IsNotReadOnly
        {
            get => mReadOnly;
            set
            {
                if (mReadOnly == value) return;
                mReadOnly = value;
                OnPropertyChanged(nameof(IsNotReadOnly));
            }
        }

        public string InfoLabel
        {
            get => mInfoLabel;
            set
            {
                // The comparison ignores case, so a change in letter case alone keeps the old text
                // and raises no notification.
                if (string.Equals(mInfoLabel, value, StringComparison.InvariantCultureIgnoreCase)) return;
                mInfoLabel = value;
                OnPropertyChanged(nameof(InfoLabel));
            }
        }

        public NewCalendarItem Nci
        {
            get => mNci;
            set
            {
                if (Equals(mNci, value)) return;
                mNci = value;
                OnPropertyChanged(nameof(Nci));
            }
        }

        public Afspraak CurrentAfspraak
        {
            get => mCurrentAfspraak;
            set
            {
                if (Equals(mCurrentAfspraak, value)) return;
                mCurrentAfspraak = value;
                OnPropertyChanged(nameof(CurrentAfspraak));
            }
        }

        public DateTime NewDateTime
        {
            get => mNewDateTime;
            set
            {
                if (DateTime.Equals(mNewDateTime, value)) return;
                mNewDateTime = value;
                OnPropertyChanged(nameof(NewDateTime));
            }
        }
        public DataGridViewModel<NewCalendarItem> DataGridModel
        {
            get => mDataGridModel;
            private set
            {
                if (Equals(mDataGridModel, value)) return;
                mDataGridModel = value;
                OnPropertyChanged(nameof(DataGridModel));
            }
        }
        public ICommand DeleteCommand
        {
            get => mDeleteCommand;
            set
            {
                if (Equals(mDeleteCommand, value)) return;
                mDeleteCommand = value;
                OnPropertyChanged(nameof(DeleteCommand));
            }
        }

        public ICommand RepeatAppointmentCommand
        {
            get => mRepeatAppointmentCommand;
            set
            {
                if (Equals(mRepeatAppointmentCommand, value)) return;
                mRepeatAppointmentCommand = value;
                OnPropertyChanged(nameof(RepeatAppointmentCommand));
            }
        }

        public ICommand CalendarCommand
        {
            get => mCalendarCommand;
            set
            {
                if (Equals(mCalendarCommand, value)) return;
                mCalendarCommand = value;
                OnPropertyChanged(nameof(CalendarCommand));
            }
        }

        /// <summary>
        /// Returns a new command on every read. Setting mOverrideError before popping makes
        /// CanCloseAsync skip the save, so cancelling discards the edits.
        /// </summary>
        public ICommand CancelCommand => new AsyncCommand(async () =>
        {
            mOverrideError = true;
            await Navigator.PopAsync();
        });

        public override string Title => AppResources.AddCalendarItemViewModel__Add_calender;

        protected override Task OnActivateAsync(CancellationToken cancellationToken)
        {
            if (Nci != null)
            {
                if (DataGridModel?.DataObject != null)
                {
                    // A calendar pick is applied only once the grid exists, i.e. after LoadAsync;
                    // before that LoadAsync applies the pick itself.
                    if(NewDateTime != DateTime.MinValue)
                    {
                        Nci.Datum = NewDateTime.Date;
                        Nci.TimeFrom = NewDateTime.TimeOfDay;
                        // Picked times get a 30-minute slot here, e.g. 14:00 gives 14:00 to 14:30,
                        // while a pick consumed by LoadAsync gets 60 minutes.
                        Nci.TimeTill = NewDateTime.AddMinutes(30).TimeOfDay;
                        // Cleared so the same pick is not applied again on the next activation.
                        NewDateTime = DateTime.MinValue;

                        // The editors of the three changed fields are refreshed so the grid shows
                        // the new values.
                        DataGridModel.UpdateEditor?.Invoke("Datum", false);
                        DataGridModel.UpdateEditor?.Invoke("TimeFrom", false);
                        DataGridModel.UpdateEditor?.Invoke("TimeTill", true);
                    }
                }
            }

            return base.OnActivateAsync(cancellationToken);
        }

        public async Task OpenCalendarAsync()
        {
            // The callback only stores the pick; Nci is updated when this screen is activated
            // again. Reassigning it on each open keeps it pointing at this instance.
            mCalendarViewModel.OnSelectedDateTime = time =>
            {
                NewDateTime = time;
            };

            await Navigator.NavigateToViewModelAsync(mCalendarViewModel);
        }

        protected override async Task OnInitializeAsync(CancellationToken cancellationToken)
        {
            // Commands exist before LoadAsync runs; only the calendar command gets Logger as its
            // error handler.
            CalendarCommand = new AsyncCommand(OpenCalendarAsync, errorHandler: Logger);
            DeleteCommand = new AsyncCommand(DeleteAsync);
            RepeatAppointmentCommand = new AsyncCommand(RepeatAppointmentAsync);

            await LoadAsync();

            await base.OnInitializeAsync(cancellationToken);
        }

        private async Task LoadAsync()
        {
            // Blockades for AfspraakStatus map status id keys to a flag; a true flag for the
            // appointment's status makes it read-only.
            var blockades =
                ConfigFile.Blockades.GetValueOrDefault("AfspraakStatus");
            var isReadOnly = false;
            if (CurrentAfspraak != null)
            {
                var activiteit = await DataService.Get<AfspraakActiviteit>(CurrentAfspraak.ActiviteitId);

                var status = await DataService.Get<AfspraakStatus>(CurrentAfspraak.StatusId);
                Nci.Info = InfoLabel;
                Nci.Activiteit = Globals.UseThirdLanguage
                        ? activiteit?.ThirdLanguageDescription
                        : activiteit?.Omschrijving;
                // The date keeps only the day part, with kind Unspecified, and falls back to
                // today; missing times default to 08:00 and 09:00.
                Nci.Datum = new DateTime((CurrentAfspraak.DatumVan?.Date ?? DateTime.Today).Ticks, DateTimeKind.Unspecified);
                Nci.HeleDag = CurrentAfspraak.GeheleDag;
                Nci.Status = status?.Omschrijving;
                Nci.TimeFrom = CurrentAfspraak.DatumVan?.TimeOfDay ?? TimeSpan.FromHours(8);
                Nci.TimeTill = CurrentAfspraak.DatumTot?.TimeOfDay ?? TimeSpan.FromHours(9);
                Nci.Opmerking = CurrentAfspraak.Opmerking;

                GekoppeldAanServiceOrder = CurrentAfspraak?.ServiceOrderId != null;

                // When some key matches the status id, the flag of the key equal to it (ignoring
                // case) decides, and IsNotReadOnly becomes its inverse.
                if (blockades?.Any(i => i.Key.ToUpper().Contains(CurrentAfspraak.StatusId?.ToString().ToUpper() ?? "")) == true)
                {
                    var item = blockades.FirstOrDefault(i => string.Equals(i.Key,
                        CurrentAfspraak.StatusId?.ToString(), StringComparison.CurrentCultureIgnoreCase));
                    isReadOnly = item.Value;

                    IsNotReadOnly = !isReadOnly;
                }

                // Appointments created on the desktop or that are instances of a recurrence are
                // read-only whatever the blockades say; these steps can only turn editing off.
                IsNotReadOnly = IsNotReadOnly && !(CurrentAfspraak?.CreateOnDesktop ?? false);

                IsNotReadOnly = IsNotReadOnly && !(CurrentAfspraak?.AppointmentDateInstance ?? false);

                // Recomputed so the grid below receives the combined result of all three checks.
                isReadOnly = !IsNotReadOnly;
            }
            else
            {
                // A new appointment takes its status and activity from PDA settings; SaveAsync can
                // only map them to ids if these values equal a description in the loaded lists.
                var planningDefaultStatus = await mPdaSettingsService.GetSetting("agenda_standaard_status");
                var planningDefaultActiviteit = await mPdaSettingsService.GetSetting("agenda_standaard_activiteit");

                Nci.Status = planningDefaultStatus?.Value;
                Nci.Activiteit = planningDefaultActiviteit?.Value;
                Nci.Info = InfoLabel;

                // A pending calendar pick becomes a one-hour slot, e.g. 10:00 gives 10:00 to
                // 11:00, and is then cleared.
                if (NewDateTime != DateTime.MinValue)
                {
                    Nci.Datum = NewDateTime.Date;
                    Nci.TimeFrom = NewDateTime.TimeOfDay;
                    Nci.TimeTill = NewDateTime.TimeOfDay.Add(new TimeSpan(0, 60, 0));
                    NewDateTime = DateTime.MinValue;
                }
            }

            // Loaded in both branches, since both the dropdowns and the id lookup in SaveAsync
            // need them.
            mAfspraakActiviteits = await DataService.GetList<AfspraakActiviteit>();
            mAfspraakStatusses = await DataService.GetList<AfspraakStatus>();

            // Any previous grid model is disposed before it is replaced.
            DataGridModel?.Dispose();
            // Activiteit and Status are rendered as dropdowns fed by the description lists; the
            // activity list shows third-language texts when Globals.UseThirdLanguage is set,
            // matching how Nci.Activiteit was filled.
            DataGridModel = new DataGridViewModel<NewCalendarItem>(Nci, isReadOnly)
            {
                EditorMappings = new Dictionary<string, string>
                {
                    {"Activiteit", "DropDown"},
                    {"Status", "DropDown"}
                },
                SourceProvider = new ItemSourceProvider
                {
                    Sources = new Dictionary<string, List<string>>
                    {
                        {
                            "Activiteit",
                            mAfspraakActiviteits
                                .Select(x =>
                                    Globals.UseThirdLanguage ? x.ThirdLanguageDescription : x.Omschrijving)
                                .ToList()
                        },
                        {
                            "Status",
                            mAfspraakStatusses.Select(x => x.Omschrijving).ToList()
                        }
                    }
                }
            };                  

            // The grid model is built with new, so Caliburn's IoC.BuildUp injects its dependencies
            // afterwards.
            IoC.BuildUp(DataGridModel);

            DataGridModel.Updated += (sender, args) =>
            {
            };
        }

        /// <summary>
        /// Called from CanCloseAsync. A missing appointment is created here, taking service order
        /// and relation from StateManager when it is linked to a service order.
        /// </summary>
        private async Task SaveAsync()
        {
            try
            {
                // After a delete, closing must not recreate or update the appointment.
                if (mDeleted) return;

                var newItem = false;
                if (CurrentAfspraak == null)
                {
                    newItem = true;
                    
                    // One Guid serves as AfspraakId and, as a string, as Id.
                    var genId = Guid.NewGuid();
                   
                    CurrentAfspraak = new Afspraak
                    {
                        AfspraakId = genId,
                        Id = genId.ToString()
                    };

                    if (GekoppeldAanServiceOrder)
                    {
                        CurrentAfspraak.ServiceOrderId = StateManager.CurrentServiceOrder;
                        CurrentAfspraak.RelatieId = StateManager.CurrentRelatie;
                    }
                    else
                    {
                        CurrentAfspraak.RelatieId = null;
                        CurrentAfspraak.ServiceOrderId = null;
                    }
                }

                // With third language on, either text may match. SingleOrDefault gives a null id
                // when nothing matches and throws when two entries match; exceptions are logged
                // and rethrown to CanCloseAsync.
                CurrentAfspraak.ActiviteitId = mAfspraakActiviteits
                    ?.SingleOrDefault(x => Globals.UseThirdLanguage ? 
                                           x.ThirdLanguageDescription == Nci.Activiteit || x.Omschrijving == Nci.Activiteit
                        : x.Omschrijving == Nci.Activiteit)?.AfspraakActiviteitId;

                CurrentAfspraak.StatusId = mAfspraakStatusses
                    ?.SingleOrDefault(x => x.Omschrijving == Nci.Status)?.AfspraakStatusId;

                // Start and end are the picked day plus the times, e.g. TimeFrom 09:30 gives that
                // day at 09:30.
                CurrentAfspraak.DatumVan = Nci.Datum.Add(Nci.TimeFrom);

                CurrentAfspraak.DatumTot = Nci.Datum.Add(Nci.TimeTill);

                CurrentAfspraak.Opmerking = Nci.Opmerking;

                // The appointment is assigned to the current serviceman on every save.
                CurrentAfspraak.MedewerkerId = CurrentServiceman.MedewerkerId;

                CurrentAfspraak.GeheleDag = Nci.HeleDag;

                // Only when StateManager still holds a service order is the linked order, loaded
                // by the appointment's ServiceOrderId, given the start as its Planmaand.
                if (GekoppeldAanServiceOrder)
                {
                    if (StateManager.CurrentServiceOrder != null)
                    {
                        var serviceOrder = await mServiceOrderService.GetByIdAsync(CurrentAfspraak.ServiceOrderId.ToString());
                        serviceOrder.Planmaand = CurrentAfspraak.DatumVan;

                        await mServiceOrderService.UpdateAsync(serviceOrder);
                    }
                }
                else
                {
                    // An unlinked appointment is stored without relation or service order.
                    CurrentAfspraak.RelatieId = null;
                    CurrentAfspraak.ServiceOrderId = null;
                    CurrentAfspraak.ServiceOrderId = null;
                }

                // newItem decides between create and update.
                if (newItem)
                    await mAfspraakService.CreateAsync(CurrentAfspraak);
                else
                    await mAfspraakService.UpdateAsync(CurrentAfspraak);
            }
            catch (Exception e)
            {
                Logger.Error(e);
                throw;
            }
        }

        /// <summary>
        /// Opens the recurrence screen with this appointment and a default range of seven days from
        /// its start.
        /// </summary>
        private async Task RepeatAppointmentAsync()
        {
            Navigator.For<RepeatAppointmentViewModel>()
                .WithParam(x => x.CurrentAfspraak, CurrentAfspraak)
                .WithParam(x => x.StartDate, CurrentAfspraak?.DatumVan)
                .WithParam(x => x.EndDate, CurrentAfspraak?.DatumVan.Value.AddDays(7))
                .Navigate(true);
        }
        /// <summary>
        /// Asks for confirmation, then refuses with an alert when the appointment is linked to a
        /// service order but not created on mobile, or is a recurrence instance.
        /// </summary>
        private async Task DeleteAsync()
        {
            try
            {
                var confirmConfig = new Acr.UserDialogs.ConfirmConfig()
                {
                    Message = AppResources.CONFIRM_DELETE,
                    Title = AppResources.DeleteAppointment,
                    OkText = AppResources.DeleteButton,
                    CancelText = AppResources.CANCEL
                };
                var result = await UserDialogs.ConfirmAsync(confirmConfig);
                if (!result) return;

                if (CurrentAfspraak != null)
                {
                    if (CurrentAfspraak.ServiceOrderId.HasValue)
                    {
                        if (!CurrentAfspraak.CreateOnMobile.HasValue ||
                            !CurrentAfspraak.CreateOnMobile.Value)
                        {
                            await UserDialogs.AlertAsync(AppResources.CannotDeleteLinkedAppointment);
                            return;
                        }
                    }

                    if (CurrentAfspraak.AppointmentDateInstance)
                    {
                        await UserDialogs.AlertAsync(AppResources.CannotDeleteRecurrenceInstance);
                        return;
                    }

                    // Set before deleting and popping, so the save that closing triggers does
                    // nothing.
                    mDeleted = true;
                    await mAfspraakService.DeleteAsync(CurrentAfspraak);
                    await Navigator.PopAsync();
                }
            }
            catch (Exception e)
            {
                // Errors are logged and not rethrown, so the screen stays open.
                Logger.WriteError(e);
            }
        }

        public override async Task<bool> CanCloseAsync(CancellationToken cancellationToken)
        {
            if (mOverrideError) return true;

            // With no status the user is asked; confirming keeps the screen open, declining goes
            // on to save.
            if (string.IsNullOrWhiteSpace(Nci.Status))
                if (await UserDialogs.ConfirmAsync(
                    $"{AppResources.CANCEL}? Status is niet gevuld!"))
                    return false;

            // Recurrence instances are never saved from here.
            if(CurrentAfspraak?.AppointmentDateInstance != true)
                await SaveAsync();

            return true;
        }

        /// <summary>
        /// Clears the current relation and service order in StateManager, which SaveAsync reads
        /// when linking, and disposes the grid and calendar view models.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                StateManager.CurrentRelatie = null;
                StateManager.CurrentServiceOrder = null;
                DataGridModel?.Dispose();
                mCalendarViewModel?.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}

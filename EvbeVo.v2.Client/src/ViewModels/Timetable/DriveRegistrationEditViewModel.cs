/*
 * Drives a form for entering a drive registration: choosing a vehicle, picking or typing the start
 * and end addresses, and editing a Drive that is then saved through IDriveRegistrationService.
 * DriveToPopup is the entry point. It fills the form from the latest recent registration, shows it
 * as a popup and waits until the popup is deactivated. LoadAsync fills the vehicle and address
 * lists. The property setters and the On...Changed methods keep the bound fields and the Drive in
 * step in both directions, so the order in which Drive, ListCars and SelectCar are set decides
 * which values win.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using EvbeVo.v2.Client.BusinessLogic;
using EvbeVo.v2.Client.BusinessLogic.Datamodels;
using EvbeVo.v2.Client.BusinessLogic.Interfaces;
using EvbeVo.v2.Client.BusinessLogic.Navigation;
using EvbeVo.v2.Client.Domain.Entities;
using EvbeVo.v2.Client.Domain.Services.Interfaces;
using EvbeVo.v2.Client.Extensions.Helper;
using EvbeVo.v2.Client.Localization;
using EvbeVo.v2.Client.ViewModels.Generic;
using Xamarin.Essentials;
using Acr.UserDialogs;
using Caliburn.Micro;
using NodaTime;
using Nito.AsyncEx;
using Xamarin.Forms;

namespace EvbeVo.v2.Client.ViewModels.Timetable
{
    public class DriveRegistrationEditViewModel : CYSANOValidatingScreen
    {
        #region Private Members

        /// <summary>
        /// Source of vehicles, address suggestions and saved registrations; the constructor rejects
        /// null.
        /// </summary>
        private readonly IDriveRegistrationService mDriveRegistrationService;

        private List<Voertuig> mListCars;
        private Voertuig mSelectCar;
        private Drive mDrive;
        private List<string> mListAddress;
        private string mToAddress;
        private string mFromAddress;
        #endregion

        #region Public Properties

        public List<Voertuig> ListCars
        {
            get => mListCars;
            set
            {
                if (Equals(mListCars, value)) return;
                mListCars = value;
                OnPropertyChanged(nameof(ListCars));
            }
        }

        /// <summary>
        /// The setter calls OnSelectCarChanged before notifying, so Drive already holds the new car
        /// when bindings refresh.
        /// </summary>
        public Voertuig SelectCar
        {
            get => mSelectCar;
            set
            {
                if (Equals(mSelectCar, value)) return;
                mSelectCar = value;
                OnSelectCarChanged();
                OnPropertyChanged(nameof(SelectCar));
            }
        }

        /// <summary>
        /// Assigning a Drive calls OnDriveChanged, which copies its car and addresses into the
        /// bound fields once ListCars is loaded.
        /// </summary>
        public Drive Drive
        {
            get => mDrive;
            set
            {
                if (Equals(mDrive, value)) return;
                mDrive = value;
                OnDriveChanged();
                OnPropertyChanged(nameof(Drive));
            }
        }

        public List<string> ListAddress
        {
            get => mListAddress;
            set
            {
                if (Equals(mListAddress, value)) return;
                mListAddress = value;
                OnPropertyChanged(nameof(ListAddress));
            }
        }

        /// <summary>
        /// Ordinal comparison skips unchanged text, so Drive.To is only rewritten on a real change.
        /// </summary>
        public string ToAddress
        {
            get => mToAddress;
            set
            {
                if (string.Equals(mToAddress, value, StringComparison.Ordinal)) return;
                mToAddress = value;
                OnToAddressChanged();
                OnPropertyChanged(nameof(ToAddress));
            }
        }

        public string FromAddress
        {
            get => mFromAddress;
            set
            {
                if (string.Equals(mFromAddress, value, StringComparison.Ordinal)) return;
                mFromAddress = value;
                OnFromAddressChanged();
                OnPropertyChanged(nameof(FromAddress));
            }
        }

        public override string Title => AppResources.DriveRegistrationEditViewModel_Title_Ritregistratie_toevoegen;
        #endregion

        #region Commands

        /// <summary>
        /// A new Command is created on each read; its string parameter selects the target field in
        /// AddAddress.
        /// </summary>
        public Command<string> AddAddressCommand => new Command<string>(AddAddress);        
        #endregion  


        #region Construction

        public DriveRegistrationEditViewModel(IDriveRegistrationService driveRegistrationService)
        {
            // ListCars is still null here, so OnDriveChanged returns without touching the fields.
            this.Drive = new Drive();
            mDriveRegistrationService = driveRegistrationService ?? throw new ArgumentNullException(nameof(driveRegistrationService));
        }
        #endregion
        #region Lifecycle and additional methods

        public static async Task DriveToPopup(IAPKLogger logger, IAPKPopupNavigation PopupNavigation, string Address, IDriveRegistrationService driveRegistrationService, Medewerker currentServiceMan, Command<DriveRegistration> OnOkCommand = null, Command OnCancelCommand = null)
        {
            try
            {
                var ndr = new DriveRegistrationEditViewModel(driveRegistrationService);
                // Takes today's registrations ordered by DriveDate, and LastOrDefault picks the
                // latest one.
                var lastDriveRegistration = (await driveRegistrationService.GetAllOrderByAsync(x => x.DriveDate, x => x.DriveDate.Day == DateTime.Now.Day && x.DriveDate.Month == DateTime.Now.Month && x.DriveDate.Year == DateTime.Now.Year)).LastOrDefault();
                if(lastDriveRegistration is null)
                {
                    // With nothing today, the search widens to registrations dated on or after
                    // five days ago.
                    var checkDate = DateTime.Now.AddDays(-5);
                    lastDriveRegistration = (await driveRegistrationService.GetAllOrderByAsync(x => x.DriveDate, x => x.DriveDate >= checkDate)).LastOrDefault();
                }
                // A registration without a stop address is taken as an unfinished drive and loaded
                // whole, so the user can complete it.
                if (lastDriveRegistration is not null && string.IsNullOrWhiteSpace(lastDriveRegistration.StopAddress))
                {
                    ndr.Drive = new Drive(lastDriveRegistration);
                }
                else if(lastDriveRegistration is not null && !(ndr.Drive is null))
                {
                    // A finished registration starts the new drive where it ended. A null stop
                    // odometer becomes 0.
                    ndr.Drive.Start = lastDriveRegistration.StopOdometer.GetValueOrDefault();
                    ndr.Drive.From = !string.IsNullOrWhiteSpace(lastDriveRegistration.StopAddress) ? lastDriveRegistration.StopAddress : currentServiceMan?.NawDriveReg;
                }
                else if(ndr.Drive is not null && ndr.Drive.From is null)
                {
                    // With no recent registration, the start address falls back to the
                    // serviceman's NawDriveReg only if none is set yet.
                    ndr.Drive.From = currentServiceMan?.NawDriveReg;
                }
                if (ndr.Drive is not null)
                {
                    // The destination passed in always becomes the drive's end address.
                    ndr.Drive.To = Address;
                }
                // Released by the Deactivated handler, so the method's task ends only when the
                // popup goes away.
                var amrse = new AsyncManualResetEvent();

                using var dialog = new PopupPageViewModel(ndr)
                {
                    OkButtonCommand = new AsyncCommand(async () =>
                    {
                        var serviceManId = currentServiceMan.MedewerkerId;
                        var dr = ndr.Drive.GetDriveRegistration(serviceManId, true);
                        // A registration without an Id gets a fresh Guid, which serves both as
                        // DriveId and, as text, as Id.
                        if (dr.Id == null) 
                        {
                            dr.DriveId = Guid.NewGuid();
                            dr.Id = dr.DriveId.ToString(); 
                        }

                        // A missing start address shows an alert and returns, leaving the popup
                        // open for correction.
                        if (string.IsNullOrWhiteSpace(dr.StartAddress))
                        {
                             await ndr.UserDialogs.AlertAsync("Van adres niet ingevuld!");
                            return;
                        }

                        int MAX_VERSCHIL_KM = 500;
                        // A missing odometer gives a null difference, which counts as 0. For
                        // example, start 1000 and stop 1600 give 600, which is above 500, so the
                        // handler returns without saving and the popup stays open.
                        decimal verschilKm = (dr.StopOdometer - dr.StartOdometer) ?? 0;
                        if (verschilKm > MAX_VERSCHIL_KM)
                        {
                            return;
                        }

                        // The registration is saved before the popup is closed, so a failure in
                        // CreateAsync is logged by the command and the form stays open.
                        await driveRegistrationService.CreateAsync(dr);

                        // The popup is removed before OnOkCommand runs, and the callback receives
                        // the saved registration.
                        await PopupNavigation.PopAsync();

                        OnOkCommand?.Execute(dr);
                    }, null, logger),
                    CancelButtonCommand = OnCancelCommand == null ? null : new AsyncCommand(async () =>
                    {
                        OnCancelCommand?.Execute(null);
                        await PopupNavigation.PopAsync();
                    })
                };

                // Lists and the selected car are filled before the popup is shown.
                await ndr.LoadAsync();

                await PopupNavigation.NavigateToViewModelAsync(dialog);

                // Deactivation, whether from OK, cancel or any other close, releases the wait
                // below.
                dialog.Deactivated += async (s, e) =>
                {
                    amrse.Set();
                };

                await amrse.WaitAsync();
            }
            catch (Exception ex)
            {
                // Any failure while preparing or showing the popup is logged, not rethrown.
                logger.Error(ex);
            }
        }


        protected override async Task OnInitializeAsync(CancellationToken cancellationToken)
        {
            await base.OnInitializeAsync(cancellationToken);
            // When the screen is initialised by navigation, the same loading runs as in
            // DriveToPopup.
            await LoadAsync();
        }

        public async Task LoadAsync()
        {
            await Task.Yield();
            ListCars = await mDriveRegistrationService.GetCarsAsync();
            // The drive's own car is read first: the default below writes Drive.CarId through
            // OnSelectCarChanged.
            var driveCarId = Drive?.CarId;
            // The default vehicle is the one whose StandaardChauffeur matches the current
            // serviceman. Setting it writes Drive.CarId.
            SelectCar = ListCars.FirstOrDefault(x => x.StandaardChauffeur == CurrentServiceman.MedewerkerId);
            ListAddress = await mDriveRegistrationService.ListAddressWorkshiftAsync(CurrentServiceman.MedewerkerId);
            if (Drive != null)
            {
                // The drive's own vehicle overrides the default. If it is not in the list,
                // SelectCar becomes null and OnSelectCarChanged leaves Drive unchanged.
                if (driveCarId != null)
                    SelectCar = ListCars.FirstOrDefault(u => u.VoertuigId == driveCarId);
                // Copies Drive's addresses into the bound fields; their setters write the same
                // values back to Drive.
                ToAddress = Drive.To;
                FromAddress = Drive.From;
            }
        }

        public void OnDriveChanged()
        {
            // Returns until the vehicle list is loaded, for example during construction or when
            // DriveToPopup replaces the Drive before LoadAsync.
            if (Drive == null || ListCars == null) return;
            if (ListCars.Any(x => x?.VoertuigId == Drive.CarId))
            {
                SelectCar = ListCars.FirstOrDefault(x => x.VoertuigId == Drive.CarId);
            }
            // Null addresses on the new Drive do not clear what the fields already hold.
            if (Drive.From != null) FromAddress = Drive.From;                                                                                     
            if (Drive.To != null) ToAddress = Drive.To;
        }

        public void OnSelectCarChanged()
        {
            // A cleared selection leaves the drive's car untouched.
            if (SelectCar is null) return;
            Drive.CarId = SelectCar.VoertuigId;
            // Drive.Car is created on demand so its id and Kenteken can mirror the selected
            // vehicle.
            if (Drive.Car == null) Drive.Car = new Car();
            Drive.Car.CarId = SelectCar.VoertuigId;
            Drive.Car.Kenteken = SelectCar.Kenteken;
        }

        public void OnToAddressChanged()
        {
            Drive.To = ToAddress;
        }

        public void OnFromAddressChanged()
        {
            Drive.From = FromAddress; 
        }

        public async void AddAddress(string destination)
        {
            // On cancel, neither the list nor the addresses change.
            PromptResult result = await UserDialogs.PromptAsync(new PromptConfig() { InputType = InputType.Default, OkText = AppResources.OK, CancelText = AppResources.CANCEL, Title = AppResources.DriveRegistrationEditViewModel_AddAddress__ADDRESS }, CancellationToken.None);
            if (result.Ok == true)
            {
                // The new address is added to a copy of the list that is assigned through the
                // ListAddress setter, so a change notification is raised for it.
                ListAddress = new List<string>(ListAddress) { result.Text };
                // "FROM" and "TO" come from the command parameter. Any other value only adds the
                // address to the suggestions.
                if (destination == "FROM")
                {
                    FromAddress = result.Text;
                    Drive.From = result.Text;
                }
                else if (destination == "TO")
                {
                    ToAddress = result.Text;
                    Drive.To = result.Text;
                }
            }
        }
        #endregion
    }
}

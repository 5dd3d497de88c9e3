/*
 * Holds an editable drive log entry that maps to and from a DriveRegistration. The constructor
 * copies a registration's fields into the properties, LoadDependencies fills the licence plate
 * from the data service, and GetDriveRegistration writes the edited values back into the same
 * registration instance it started from.
 */
using EvbeVo.v2.Client.BusinessLogic.Interfaces;
using EvbeVo.v2.Client.Domain.Entities;
using EvbeVo.v2.Client.Extensions.Helper;
using static EvbeVo.v2.Shared.Common.Constantes;
using NodaTime;
using PropertyChanged;
using System;
using System.Threading.Tasks;

namespace EvbeVo.v2.Client.BusinessLogic.Datamodels
{
    [AddINotifyPropertyChangedInterface]
    public class Drive
    {
        /// <summary>
        /// The same registration object is reused; GetDriveRegistration mutates and returns it, so
        /// earlier callers see later edits.
        /// </summary>
        DriveRegistration _registration { get; set; } = new DriveRegistration();
        public Instant StartDate { get; set; } = Functions.GetCurrentDateTimeIsh();

        public string From { get; set; }

        public string To { get; set; }

        public bool Private { get; set; }

        public decimal Start { get; set; }

        decimal _stop;

        public decimal Stop
        {
            get
            {
                // The getter clamps and stores: with Start 1200 and a stored stop of 1150, it
                // returns 1200 and keeps 1200 from then on.
                if (_stop < Start)
                {
                    _stop = Start;
                }

                return _stop;
            }
            set { _stop = value; }
        }

        public Guid? CarId { get; set; }

        public Car Car { get; set; } = new Car();

        public string Opmerking { get; set; }

        public Drive()
        {

        }

        public Drive(DriveRegistration driveRegistration)
        {
            this._registration = driveRegistration;

            this.StartDate = driveRegistration.DriveDate.LocalToInstant();
            this.From = driveRegistration.StartAddress;
            this.To = driveRegistration.StopAddress;
            // The numeric DriveType is parsed through its string form; if parsing fails, type
            // stays at its default and Private is set only when it equals Privé.
            Enum.TryParse(driveRegistration.DriveType.ToString(), out DriveType type);
            this.Private = type == DriveType.Privé;
            this.Start = driveRegistration.StartOdometer.GetValueOrDefault();
            this.Stop = driveRegistration.StopOdometer.GetValueOrDefault();
            this.Opmerking = driveRegistration.Remarks;
            this.CarId = driveRegistration.VoertuigId;
        }

        public async Task LoadDependencies(IDataService dataService)
        {
            // Car is replaced even when no vehicle is found; Kenteken is then null.
            var voertuig = await dataService.Get<Voertuig>(CarId);
            this.Car = new Car
            {
                CarId = CarId,
                Kenteken = voertuig?.Kenteken
            };
        }

        public DriveRegistration GetNewDriveRegistration(Guid employeeId)
        {
            return GetDriveRegistration(employeeId, true);
        }

        public DriveRegistration GetDriveRegistration(Guid MedewerkerId, bool newRegistration = false)
        {
            _registration.DriveDate = StartDate.ToUnspecifiedDateTime();
            _registration.StartAddress = From;
            _registration.StopAddress = To;
            _registration.StartOdometer = Start;
            _registration.StopOdometer = Stop;
            _registration.DriveType = (int)(Private ? DriveType.Privé : DriveType.Zakelijk);
            _registration.Remarks = Opmerking;
            _registration.LicensePlate = Car.Kenteken;
            // The vehicle id comes from Car, not CarId, so it follows whatever LoadDependencies or
            // a caller put there.
            _registration.VoertuigId = Car.CarId;
            _registration.MechanicId = MedewerkerId;
            // An existing DriveId is kept unless it is empty or newRegistration asks for a fresh
            // one; Id mirrors it as a string.
            _registration.DriveId= (_registration.DriveId != Guid.Empty && !newRegistration) ? _registration.DriveId : Guid.NewGuid();
            _registration.Id = _registration.DriveId.ToString();

            return _registration;
        }
    }

    /// <summary>
    /// Plate and vehicle id pair, shown and edited in place of the full vehicle entity.
    /// </summary>
    [AddINotifyPropertyChangedInterface]
    public class Car
    {
        public Guid? CarId { get; set; }
        public string Kenteken { get; set; }
    }
}

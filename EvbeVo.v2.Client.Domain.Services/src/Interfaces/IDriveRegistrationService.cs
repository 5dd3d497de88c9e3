/*
 * Drive registration data service. It adds per-engineer lookups of the highest odometer reading
 * and of workshift addresses, plus the list of vehicles.
 */
using EvbeVo.v2.Client.Domain.Entities;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace EvbeVo.v2.Client.Domain.Services.Interfaces
{
    public interface IDriveRegistrationService : IGenericDataService<DriveRegistration>
    {
        Task<int> MaxOdometer(Guid engineerId);
        Task<List<string>> ListAddressWorkshiftAsync(Guid engineerId);
        Task<List<Voertuig>> GetCarsAsync();
    }
}

/*
 * Provides drive registration data for an engineer. Odometer lookups go through the generic base
 * service. Address and vehicle lookups open their own PdaContext inside the mobile client's
 * CollisionLock, so they run under that client's lock.
 */
using EvbeVo.v2.Client.Data;
using EvbeVo.v2.Client.Domain.Entities;
using EvbeVo.v2.Client.Domain.Services.Interfaces;
using EvbeVo.v2.Client.Interfaces.MobileService;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace EvbeVo.v2.Client.Domain.Services
{
    public class DriveRegistrationService : GenericDataService<DriveRegistration>, IDriveRegistrationService
    {
        private readonly IPdaMobileServiceClient mMobileServiceClient;

        public DriveRegistrationService(IPdaMobileServiceClient mobileServiceClient, IActivityTracker activityTracker) : base(mobileServiceClient, activityTracker)
        {
            mMobileServiceClient = mobileServiceClient;
        }

        public async Task<int> MaxOdometer(Guid engineerId)
        {
            // Takes the last of the engineer's registrations in DriveDate order; when there are
            // none, LastOrDefault yields null.
            var maxOdometerItem = (await GetAllOrderByAsync(x => x.DriveDate, x => x.MechanicId == engineerId)).LastOrDefault();

            // Returns the stop reading of that registration, or 0 when there is no registration or
            // no reading.
            return Convert.ToInt32(maxOdometerItem?.StopOdometer ?? 0);
        }

        public async Task<List<string>> ListAddressWorkshiftAsync(Guid engineerId)
        {
            return await mMobileServiceClient.CollisionLock.ExecuteLocked(async () =>
            {
                var list = new List<string>();
                using (var context = new PdaContext())
                {
                    // ophalen aanrijadressen
                    var minDate = DateTime.Today.AddDays(-1);

                    // The database filter only narrows to activities starting after midnight
                    // yesterday, and the in-memory filter after ToList keeps those starting today;
                    // for example, an activity at 23:00 yesterday passes the first filter but is
                    // dropped by the second. A null service order id becomes Guid.Empty, and
                    // duplicates are removed.
                    var serviceOrderIds =
                        context.WorkShiftActivity.Where(x => x.MainMechanicId == engineerId && x.StartTime > minDate).ToList().Where(x => x.StartTime.Date == DateTime.Now.Date)
                                            .Select(x => x.ServiceOrderId ?? Guid.Empty).Distinct().ToList();

                    var relationIds = await context.ServiceOrder
                                                   .Where(x => serviceOrderIds.Contains(x.ServiceOrderId) && x.RelatieId.HasValue)
                                                   .Select(x => x.RelatieId ?? Guid.Empty).ToListAsync();

                    var relations = await context.Relatie.Where(x => relationIds.Contains(x.RelatieId))
                                                  .Select(x => string.Format("{0} {1}", x.Bezoekadres, x.Bezoekplaats)).ToListAsync();

                    // The license's own address is appended after the relation addresses, so it is
                    // last whenever a license row exists.
                    list = relations;

                    var licentie = await context.Licentie.FirstOrDefaultAsync();
                    if (licentie != null)
                    {
                        list.Add($"{licentie.Adres} {licentie.Plaats}");
                    }
                }
                return list;
            });
        }

        public async Task<List<Voertuig>> GetCarsAsync()
        {
            return await this.mMobileServiceClient.CollisionLock.ExecuteLocked(async () =>
            {
                using (var context = new PdaContext())
                {
                    // Awaited inside the using block so the list is fully loaded before the
                    // context is disposed.
                    return await context.Voertuig.ToListAsync();
                }
            });
        }
    }
}

/*
 * Pulls contact persons, inspection-object locations, contracts and drive registrations into sync
 * tables, each scoped by a relation id or by the current mechanic. The per-order helpers filter on
 * the order's RelatieId and also pass the order Id to SyncTableAsync. Pull syncs contact persons
 * per service order, then once more for the distinct head-relation ids.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using EvbeVo.v2.Client.BusinessLogic.Interfaces;
using EvbeVo.v2.Client.Domain.Entities;
using Microsoft.WindowsAzure.MobileServices;
using Microsoft.WindowsAzure.MobileServices.Sync;
using EvbeVo.v2.Client.Extensions.Helper;

namespace EvbeVo.v2.Client.BusinessLogic.DataSync
{
    public partial class SyncService : ISyncService
    {
        private async Task SyncContactPersoonAsync(ServiceOrder serviceOrder)
        {
            await Client.GetSyncTable<ContactPersoon>().SyncTableAsync(x => x.RelatieId == serviceOrder.RelatieId, mCancellationToken, serviceOrder.Id);
        }

        public async Task Pull()
        {
            var serviceOrders = await GetServiceOrdersAsync(false);
            await serviceOrders.ForEachExAsync(SyncContactPersoonAsync);
            // Nulls are filtered before the cast, so (Guid) never sees a null HoofdRelatieId.
            var estimateRelIdList = await mRelatieTable.Where(so => so.HoofdRelatieId != null).Select(so => (Guid)so.HoofdRelatieId).ToListAsync();
            // Duplicates are dropped so each head relation is synced once: [A, A, B] becomes [A,
            // B].
            var relIdList = estimateRelIdList.Distinct().ToArray();

            await SyncContactPersoonAsync(relIdList);
        }

        private async Task SyncKeuringsObjectenContactPersoonAsync()
        {
            // Uses the same filter-then-cast pattern as Pull, here on the service orders'
            // RelatieId.
            var estimateRelIdList = await mServiceOrderTable.Where(so => so.RelatieId != null).Select(so => (Guid)so.RelatieId).ToListAsync();

            var relIdList = estimateRelIdList.Distinct().ToArray();

            await SyncKeuringsObjectenAsync(relIdList, false);
        }

        private async Task SyncDriveRegistrations()
        {
            // DateTime.Now is read when the query is built, so a run at noon on the 10th keeps
            // drives after noon on the 5th.
            await Client.GetSyncTable<DriveRegistration>().SyncTableAsync(x => x.MechanicId == UserConfig.MedewerkerGuid && x.DriveDate > DateTime.Now.AddDays(-5), mCancellationToken);
        }

        private async Task SyncLocatieAsync(ServiceOrder serviceOrder)
        {
            await Client.GetSyncTable<KeuringsObjectLokatie>().SyncTableAsync(x => x.RelatieId == serviceOrder.RelatieId, mCancellationToken, serviceOrder.Id);
        }

        private async Task SyncContractsAsync(ServiceOrder serviceOrder)
        {
            // Only active contracts of the order's relation are pulled.
            await Client.GetSyncTable<Contract>().SyncTableAsync(x => x.RelatieId == serviceOrder.RelatieId && x.Actief == true, mCancellationToken, serviceOrder.Id);
        }
    }
}

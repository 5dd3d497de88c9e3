/*
 * Pulls project, relation, contact, task and soortnummer records into the offline store through
 * Azure Mobile Services sync tables. SyncProjectMainAsync first syncs open project mains, then
 * reads ids from that local table and passes them on, in turn, to the relatie, contact person and
 * task sync helpers. The remaining methods sync per service order, filtering on the order's
 * RelatieId and passing the order's Id along.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Acr.UserDialogs;
using EvbeVo.v2.Client.BusinessLogic.Interfaces;
using EvbeVo.v2.Client.Data;
using EvbeVo.v2.Client.Domain.Entities;
using EvbeVo.v2.Client.Extensions.Helper;
using Microsoft.WindowsAzure.MobileServices;
using Microsoft.WindowsAzure.MobileServices.Sync;
using NLog;

namespace EvbeVo.v2.Client.BusinessLogic.DataSync
{
    public partial class SyncService : ISyncService
    {
        private async Task SyncProjectMainAsync()
        {
            var projectmainTable = Client.GetSyncTable<ProjectMain>();
            // Only projects with Completed false are pulled; the local queries below read whatever
            // the table holds after this.
            await projectmainTable.SyncTableAsync(projectmainTable.Where(p => p.Completed == false), mCancellationToken);
            
            // The null filter lets the cast to Guid succeed, and Distinct runs in memory after the
            // list is fetched.
            var inspectionAddressGuids = (await projectmainTable.Where(p => p.InspectionAddressId != null).Select(p => (Guid) p.InspectionAddressId)
                .ToListAsync()).Distinct().ToArray();
            
            await SyncRelatiesAsync(inspectionAddressGuids, true);
            
            var debtorGuids = (await projectmainTable.Where(p => p.DebtorId != null).Select(p => p.DebtorId)
                .ToListAsync()).Distinct();

            // An id that is both a debtor and an inspection address appears twice here, since no
            // Distinct follows AddRange.
            var contactpersonGuids = debtorGuids.ToList();
            contactpersonGuids.AddRange(inspectionAddressGuids);
            
            await SyncContactPersoonAsync(contactpersonGuids.ToArray());
            await Client.GetSyncTable<task>().SyncTableAsync(mCancellationToken);
           

            // These are project ids, not debtor ids.
            var taskdebtorGuids = (await projectmainTable.Select(p => p.Id).ToListAsync()).Distinct();
            await SyncTaskAsync(taskdebtorGuids.ToArray());
            
        }

        private async Task SyncRelatiePlanningConfigForServiceOrderRelatieId(ServiceOrder so)
        {
            await mRelatiePlanningConfigTable.SyncTableAsync(mRelatiePlanningConfigTable.Where(x => x.RelatieId == so.RelatieId), mCancellationToken, so.Id);
        }

        private async Task SyncRelaties(bool ignoreDeleteAllRelatieSoortnummers)
        {
            var serviceOrders = await GetServiceOrdersAsync(false);

            await serviceOrders.ForEachExAsync(SyncRelatieSoortnummerAsync);

            // Main relaties are read from the local relatie table, so they reflect its state after
            // the per-order syncs above.
            var hoofdRelatieGuids = (await mRelatieTable.Where(so => so.HoofdRelatieId != null).Select(so => (Guid) so.HoofdRelatieId)
                .ToListAsync()).Distinct();

            await SyncRelatieSoortnummerAsync(hoofdRelatieGuids.ToArray(), "main");
        }

        private async Task SyncRelatieSoortnummerAsync(ServiceOrder serviceOrder)
        {
            var relatieSoortnummerTable = Client.GetSyncTable<RelatieSoortnummer>();
            await relatieSoortnummerTable.SyncTableAsync(relatieSoortnummerTable.Where(x => x.RelatieId == serviceOrder.RelatieId), mCancellationToken, serviceOrder.Id);
        }
    }
}

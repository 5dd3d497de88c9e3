using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Net.Http;
using EvbeVo.v2.Client.BusinessLogic.Interfaces;
using EvbeVo.v2.Client.Data;
using EvbeVo.v2.Client.Domain.Entities;
using EvbeVo.v2.Shared.Common.Helpers;
using Microsoft.EntityFrameworkCore;
using Microsoft.WindowsAzure.MobileServices;
using Microsoft.WindowsAzure.MobileServices.Sync;
using Nito.AsyncEx;

namespace EvbeVo.v2.Client.BusinessLogic.DataSync
{
    public partial class SyncService : ISyncService
    {
        public async Task CleanupFinishedProjectsAsync()
        {
            // Only the read of completed projects runs under the client's collision lock, and the
            // context is disposed inside the lock.
            var finishedProjects = await mMobileServiceClient.CollisionLock.ExecuteLocked(async () =>
            {
                using (var context = new PdaContext(false))
                {
                    return await context.ProjectMain.Where(x => x.Completed == true).ToListAsync();
                }

            });

            var removableProjectIds = finishedProjects.Select(x => x.Id).ToList();

            // Several finished projects can share an address, so this list may hold duplicates.
            // Contains and RemoveAll handle repeated ids the same as single ones.
            var removableRelationIds = finishedProjects.Select(x => x.InspectionAddressId).ToList();

            var removableContactPersonIds = finishedProjects.Select(x => x.ContactpersonId).ToList();

            // With no finished projects, nothing is purged and the address and contact steps below
            // find nothing to remove.
            if (removableProjectIds.Any())
            {
                await Client.GetSyncTable<ProjectMain>().PurgeAsync(p => removableProjectIds.Contains(p.Id));
                // A task's Key is nullable, so it is checked before the cast; casting a null Key
                // to Guid would throw while the purge filter is evaluated.
                await Client.GetSyncTable<task>().PurgeAsync(t => t.Key != default(Guid?) && removableProjectIds.Contains((Guid)t.Key));
            }

            if (removableRelationIds.Any())
            {
                using (var context = new PdaContext(false))
                {
                    var relationIdsWithServiceOrders =
                        await context.ServiceOrder.Where(x =>
                            x.RelatieId.HasValue && removableRelationIds.Contains(x.RelatieId.Value)).Select(x => x.RelatieId.Value)
                            .ToListAsync();
                    // Any address still referenced by a service order is kept, and every duplicate
                    // of that id is removed from the list with it.
                    removableRelationIds.RemoveAll(relationIdsWithServiceOrders.Contains);
                }

                // This is rechecked because the filter above may have emptied the list, which
                // leaves no purge to run.
                if (removableRelationIds.Any())
                    await Client.GetSyncTable<Relatie>().PurgeAsync(r => removableRelationIds.Contains(r.RelatieId));
            }

            if (removableContactPersonIds.Any())
            {
                using (var context = new PdaContext(false))
                {
                    var relationIdsWithServiceOrders =
                        await context.ServiceOrder.Where(x =>
                            x.RelatieId.HasValue && removableContactPersonIds.Contains(x.RelatieId.Value)).Select(x => x.RelatieId.Value)
                            .ToListAsync();
                    removableContactPersonIds.RemoveAll(relationIdsWithServiceOrders.Contains);
                }

                if (removableContactPersonIds.Any())
                    await Client.GetSyncTable<ContactPersoon>().PurgeAsync(cp => removableContactPersonIds.Contains(cp.RelatieId));
            }
        }

#if FOREIGN_CODE // another program's: ServiceLocator and IDataService.HasKoppelingWithInspectionLocations exist nowhere here; nothing calls it
        public async Task CleanupZombieInspectionObjectsAsync(IEnumerable<KeuringsObject> inspectionObjectsToRemove)
        {
            foreach (var inspectionObject in inspectionObjectsToRemove)
            {
                // A new data service is resolved and disposed for each object, so no service
                // instance outlives one check.
                using (var dataService = ServiceLocator.Resolve<IDataService>())
                {
                    // An object is purged only when it has no link to any inspection location.
                    // Linked objects stay in the local store.
                    if (await dataService.HasKoppelingWithInspectionLocations(inspectionObject.KeuringsObjectId)
                        == false)
                    {
                        await Client.GetSyncTable<KeuringsObject>().PurgeAsync(ko =>
                                                                                                 ko.KeuringsObjectId ==
                                                                                                 inspectionObject.
                                                                                                     KeuringsObjectId);
                    }
                }

            }
        }
#endif

    }
}

/*
 * Decides which of the current user's service orders to pull from the mobile backend into the
 * local offline store, then syncs each one in turn. A visibility window in days comes from the
 * locally stored PDA settings, which are fetched first if the local table is empty. The remote and
 * local tables are then queried with the same open-order filter. Ids are collected from server
 * orders missing locally, from local orders, and from orders touched by activities tracked today.
 * That set is pulled in one filtered sync call, read back from the local store, and passed one by
 * one to SyncServiceOrderAsync behind a progress dialog.
 */
using EvbeVo.v2.Client.BusinessLogic.Interfaces;
using EvbeVo.v2.Client.Data;
using EvbeVo.v2.Client.Domain.Entities;
using EvbeVo.v2.Client.Domain.Services.Helpers;
using EvbeVo.v2.Client.Domain.Services.Helpers.ActivityTracking;
using EvbeVo.v2.Client.Domain.Services.Interfaces;
using EvbeVo.v2.Client.Extensions.Helper;
using EvbeVo.v2.Shared.Common.Models;
using Caliburn.Micro;
using Microsoft.WindowsAzure.MobileServices;
using Microsoft.WindowsAzure.MobileServices.Sync;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
namespace EvbeVo.v2.Client.BusinessLogic.DataSync
{
    public partial class SyncService : ISyncService
    {
        public async Task SyncServiceOrdersAsync()
        {

            IMobileServiceTable<ServiceOrder> serviceOrderTable = Client.GetTable<ServiceOrder>();

            IMobileServiceSyncTable<ServiceOrder> localServiceOrderTable =
                    Client.GetSyncTable<ServiceOrder>();

            // Settings are read from the local sync table; an empty table triggers a settings sync
            // and a second read, so the window below can come from the server's value.
            List<PdaInstellingen> allPdaSettings = await Client.GetSyncTable<PdaInstellingen>().ToListAsync();
            if(allPdaSettings == null || allPdaSettings.Count == 0)
            {
                await SyncPdaSettingsAsync();
                allPdaSettings = await Client.GetSyncTable<PdaInstellingen>().ToListAsync();
            }
            if(allPdaSettings != null)
            {
                // A missing setting and a value of "0" both fall back to 365 days, so a setting of
                // "30" keeps orders whose Planmaand is at most 30 days from now, while "0" widens
                // that to 365.
                var maxShowDays = allPdaSettings.SingleOrDefault(o => o.Setting == "serviceorders_aantaldagen_zichtbaar")?.Value ?? "365";

                if (maxShowDays.Equals("0"))
                    maxShowDays = "365";

                // Open orders have their control not completed, a status that is unset or at least
                // 80, the current user as first or second mechanic, no processed flag, and a
                // Planmaand inside the window; only the id, number and UpdatedAt are fetched.
                var serviceOrdersOnServer = await serviceOrderTable.Where(x => x.ControleVoltooid == false)
                        .Where(x => x.StatusFlowId == null || x.StatusFlowId >= 80)
                        .Where(so => so.StandaardMonteurId == UserConfig.MedewerkerGuid || so.TweedeMonteurId == UserConfig.MedewerkerGuid)
                        .Where(so => so.Verwerkt == false)
                        .Where(so => so.Planmaand <= DateTime.Now.AddDays(Convert.ToInt16(maxShowDays)))
                        .Select(so => new { so.ServiceOrderId, so.Nummer, so.UpdatedAt })
                        .ToListAsync();


                // The same filter runs against the local store, with RelatieId added to the
                // projection.
                var serviceOrdersOnClient = await localServiceOrderTable.Where(x => x.ControleVoltooid == false)
                                                                        .Where(x => x.StatusFlowId == null || x.StatusFlowId >= 80)
                                                                        .Where(so => so.StandaardMonteurId == UserConfig.MedewerkerGuid || so.TweedeMonteurId == UserConfig.MedewerkerGuid)
                                                                        .Where(so => so.Verwerkt == false)
                                                                        .Where(so => so.Planmaand <= DateTime.Now.AddDays(Convert.ToInt16(maxShowDays)))
                                                                        .Select(so => new { so.ServiceOrderId, so.RelatieId, so.Nummer, so.UpdatedAt })
                                                                        .ToListAsync();



                // With server ids {A, B} and local ids {B, C}, this yields {A}.
                var idsNotOnClient = serviceOrdersOnServer.Select(x => x.ServiceOrderId).ToList().Except(serviceOrdersOnClient.Select(x => x.ServiceOrderId).ToList()).ToList();
                // Rows whose UpdatedAt is null, on the server here and locally on the next line,
                // are scheduled as well.
                var idsNotOnServer = serviceOrdersOnServer.Where(x => x.UpdatedAt == null).Select(x => x.ServiceOrderId).ToList();
                var idsUpdatedAt = serviceOrdersOnClient.Where(q => q.UpdatedAt == null).Select(q => q.ServiceOrderId).ToList();
                var serviceOrderIds = idsNotOnClient.Union(idsNotOnServer).Union(idsUpdatedAt).ToList();

                var relateIdsFromClientSO = serviceOrdersOnClient.Select(x => x.RelatieId ?? Guid.Empty).ToList();

                var foundMonteurServiceOrders = await relateIdsFromClientSO.ProcessInBatchesAsync(20, async batchIds => {
                    return await localServiceOrderTable.Where(so => so.StandaardMonteurId == UserConfig.MedewerkerGuid || so.TweedeMonteurId == UserConfig.MedewerkerGuid)
                    .Where(x => x.RelatieId != null && batchIds.Contains((Guid)x.RelatieId))
                    .Where(so => so.Verwerkt == false)
                    .Select(so => so.ServiceOrderId)
                    .ToListAsync();
                });

                var idsToResync = relateIdsFromClientSO.Except(foundMonteurServiceOrders).ToList();


                // Together with the local null-UpdatedAt ids above, this adds every filtered local
                // order, so the {A, B} / {B, C} example schedules A, B and C; any repeats are
                // removed later by Distinct.
                var serviceOrdersOnServerWithTimestampMobile = serviceOrdersOnClient.Where(x => x.UpdatedAt != null)
                    .Select(x => x.ServiceOrderId)
                    .ToList();

                serviceOrderIds.AddRange(serviceOrdersOnServerWithTimestampMobile);

                var activityTracker = IoC.Get<IActivityTracker>();
                // Takes the service order linked to each activity recorded today; ids that are not
                // valid Guids are filtered out before the Guid constructor runs, so they never
                // reach it.
                var idsWithActons = activityTracker.GetRelatedActivities(RelatedObjectType.ServiceOrder)
                   .Where(c => c.ActivityTimestamp.Date == DateTimeOffset.Now.Date)
                   .Select(c => c.Related.FirstOrDefault(D => D.objectType == RelatedObjectType.ServiceOrder).Id)
                   .Where(u => Guid.TryParse(u, out _)).Select(u => new Guid(u));
                serviceOrderIds.AddRange(idsWithActons);

                // Same for today's activities on a service order, keyed by TargetId.
                var idsActivities = activityTracker.Activities.Where(c => c.ActivityTimestamp.Date == DateTimeOffset.Now.Date).Where(c => c.ActivityType.HasFlag(ActivityType.ServiceOrder))
                   .Select(c => c.TargetId)
                   .Where(u => Guid.TryParse(u, out _)).Select(u => new Guid(u));

                serviceOrderIds.AddRange(idsActivities);




                if (serviceOrderIds.Count > 0)
                {
                    // A single pull whose filter lists each distinct id once in quotes, such as
                    // ServiceOrderID IN ('id1','id2'), refreshes those rows in the local store
                    // before they are read back.
                    await localServiceOrderTable.CustomSyncTableAsync($"ServiceOrderID IN ({String.Join(",", serviceOrderIds.Distinct().Select(q => $"'{q.ToString()}'"))})", Client, Store, mCancellationToken);

                    // Local rows are read back with at most 20 ids per query.
                    var serviceOrders = await serviceOrderIds.Distinct()
                        .ProcessInBatchesAsync(20, async batchIds => {
                            return await localServiceOrderTable.Where(so => batchIds.Contains(so.ServiceOrderId)).ToListAsync();
                        });

                    // Orders already marked as processed are skipped; a null flag counts as
                    // unprocessed.
                    var localServiceOrders = serviceOrders
                        .Where(c => c.Verwerkt == false || c.Verwerkt == null).ToList();
                    int unsyncedOrderCnt = 0;

                    using (var syncdlg = mUserDialogService.Loading($"Serviceorder"))
                    {
                        if (!syncdlg.IsShowing)
                            syncdlg.Show();
                        foreach (var serviceOrder in localServiceOrders)
                        {
                            // The title shows position and total, for example "Serviceorder 3 -
                            // 10" followed by the order number. Each order's sync is awaited
                            // before the next one starts.
                            syncdlg.Title = $"Serviceorder {++unsyncedOrderCnt} - {localServiceOrders.Count}\r\n\r\nSo:{serviceOrder.Nummer}";
                            WriteDebug(syncdlg.Title);
                            await SyncServiceOrderAsync(serviceOrder);
                        }
                    }

                }

            }

        }
    }
}

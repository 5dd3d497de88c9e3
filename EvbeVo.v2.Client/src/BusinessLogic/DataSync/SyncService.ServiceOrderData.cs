using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
// ReSharper disable LoopCanBePartlyConvertedToQuery

using Microsoft.WindowsAzure.MobileServices;
using Microsoft.WindowsAzure.MobileServices.Sync;

using EvbeVo.v2.Client.BusinessLogic.Interfaces;
using EvbeVo.v2.Client.Data;
using EvbeVo.v2.Client.Domain.Entities;
using EvbeVo.v2.Client.Extensions.Helper;

namespace EvbeVo.v2.Client.BusinessLogic.DataSync
{
    public partial class SyncService : ISyncService
    {



        #region Extern

        // #.#.# -----------------------------------------------------------------------------------------------------------
        // FROM SERVICE-ORDER-RELATION RELATED DATA:
        // -----------------------------------------------------------------------------------------------------------------

#if FOREIGN_CODE // another program's result pull (Gepauzeerd, HasBeenProcessed, IsToBeDeleted and a numeric Status are no KeuringsResultaat columns here; it reads local rows as a server query); nothing calls it
        public async Task SyncServiceOrderRelatedData(ServiceOrder serviceOrder)
        {
            
            // KEURINGS RESULTAAT OBJECTEN:
            var threeYearsOfHistory = new DateTime( (DateTime.Today.AddYears(-3)).Year, 1, 1);
            var koResIds = await Client
                    .GetSyncTable<KeuringsObject>()
                    .Where(x => x.RelatieId == serviceOrder.RelatieId && x.Actief)
                    .Select(x => x.KeuringsObjectId)
                    .ToListAsync();

            // Batches of 250 ids keep each IN clause bounded; when the service order's relation
            // has no active objects, no query runs.
            await koResIds.Partition(250).ForEachExAsync(async partitionSyncList => {



                // The cutoff is the first of January three years back, so a run on 15 June 2024
                // keeps inspections after 1 January 2021 plus any paused result.
                var sqlstr = $"SELECT * FROM KeuringsResultaat WHERE (KeuringsDatum > {threeYearsOfHistory} OR Gepauzeerd = 1) AND KeuringsObjectId IN ";



                var sb = new System.Text.StringBuilder();
                var separator = string.Empty;
                foreach (var id in partitionSyncList)
                {
                    // Each id is quoted and comma separated, so three ids produce the list
                    // 'a','b','c' inside the parentheses added below.
                    sb.Append(separator).Append("'" + id.ToString() + "'");
                    separator = ",";
                }



                // Only open results with status 1 or 7 that are not processed and not marked for
                // deletion come in; the deleted flag is checked for status 1 alone.
                sqlstr += @"(" + sb + ") AND ((Status = 1 AND Deleted = 0 and HasBeenProcessed = 0 and IsToBeDeleted = 0) OR (Status = 7 and HasBeenProcessed = 0 and IsToBeDeleted = 0))";

                Debug.WriteLine($"[{nameof(SyncService)}][{nameof(SyncServiceOrderRelatedData)}] / SQLSTR: {sqlstr}");

                await Client
                    .GetSyncTable<KeuringsResultaat>()
                    .SyncTableAsync(
                        Client.GetSyncTable<KeuringsResultaat>().ReadAsync(sqlstr),
                        mCancellationToken);

            });


        }
#endif

        // #.#.# -----------------------------------------------------------------------------------------------------------
        // FROM RELATION-BOUND, STATS-CARD DATA AND ABSOLUTE DICTIONARIES:
        // -----------------------------------------------------------------------------------------------------------------

#if FOREIGN_CODE // another program's: KeuringsResultaatFoto and KeuringsResultaatPDFReport are no types of this program; nothing calls it
        public async Task SyncRelationBoundData(Guid? relatieId, bool overrideDateLimiter = false)
        {
            // Unlike the service-order sync, this limit is the current moment minus two years
            // rather than a year start, which limits the data volume pulled onto the device.
            var dtLimit = DateTime.Now.AddYears(-2); //dtLimit bepalen op huidige datetime minus twee jaar I.L.V. gelimiteerde data-syncing momentum o.w.v. overmatige datavolume die in safe stellen moet worden. 

            // KEURINGS RESULTAAT OBJECTEN:
            var koResAll = new List<KeuringsResultaat>();

            var koResIds = await Client
                .GetSyncTable<KeuringsObject>()
                .Where(x => x.RelatieId == relatieId && x.Actief)
                .Select(x => x.KeuringsObjectId)
                .ToListAsync();
            // Object ids are split into batches of 500 so each IN list stays bounded; no batch is
            // built when the relation has no active objects, so nothing is read.
            await koResIds.Partition(500).ForEachExAsync(async partitionSyncList => {



                var sqlstr = $"SELECT * FROM KeuringsResultaat WHERE (KeuringsDatum > {dtLimit} OR Gepauzeerd = 1) AND KeuringsObjectId IN ";

                var sb = new System.Text.StringBuilder();
                var separator = string.Empty;
                foreach (var id in partitionSyncList)
                {
                    sb.Append(separator).Append("'" + id.ToString() + "'");
                    separator = ",";
                }

                sqlstr += @"(" + sb + ") AND ((Status = 1 AND Deleted = 0 and HasBeenProcessed = 0 and IsToBeDeleted = 0) OR (Status = 7 and HasBeenProcessed = 0 and IsToBeDeleted = 0))";

                Debug.WriteLine($"[{nameof(SyncService)}][{nameof(SyncRelationBoundData)}] / sqlstr: {sqlstr}");

                var kResList = await Client
                    .GetSyncTable<KeuringsResultaat>()
                    .SyncTableAsync(
                        Client.GetSyncTable<KeuringsResultaat>().ReadAsync(sqlstr),
                        mCancellationToken);
                // Union merges each batch's results into one list while dropping duplicates; the
                // rows are needed afterwards to pick the results whose photos and reports follow.
                koResAll = koResAll.Union(kResList).ToList();


            });


            // Paused results enter the sync regardless of date, so only those inspected after the
            // two-year limit bring their main photos along.
            var recentResIds = koResAll.FindAll(x => x.KeuringsDatum > dtLimit).Select(x => x.KeuringsResultaatId).ToList();
            // Every synced result, paused ones included, gets its finished PDF reports.
            var resIds = koResAll.Select(x => x.KeuringsResultaatId).ToList();
            // GEKOPPELDE FOTO'S:
            if (recentResIds.Count > 0)
            {
                // The photo sync uses the same batch size, which keeps the Contains list inside
                // one query within bounds.
                await recentResIds.Partition(500).ForEachExAsync(async partitionSyncList => {
                    await
                        Client
                            .GetSyncTable<KeuringsResultaatFoto>()
                            .SyncTableAsync(
                                Client.GetSyncTable<KeuringsResultaatFoto>().Where(x => partitionSyncList.Contains(x.KeuringsResultaatId) && !x.Deleted && !x.IsToBeDeleted && x.HoofdFoto),
                                mCancellationToken);

                });
            }



            // KEURING C1-LEVERBARE PDF-REPORTS:
            if (resIds.Count > 0)
            {
                await resIds.Partition(500).ForEachExAsync(async partitionSyncList => {
                    await
                        Client
                            .GetSyncTable<KeuringsResultaatPDFReport>()
                            .SyncTableAsync(
                                Client.GetSyncTable<KeuringsResultaatPDFReport>().Where(x => partitionSyncList.Contains(x.KeuringsResultaatId) && x.Generated && !x.Deleted && !x.IsToBeDeleted),
                                mCancellationToken);

                });
            }
        }
#endif

        /// <summary>
        /// The service order id also acts as the query id, so each order keeps its own incremental
        /// pull position.
        /// </summary>
        public async Task SyncVervangenOnderdelen(Guid serviceOrderId)
        {
            // VERVANGEN ONDERDELEN:
            await
                Client
                    .GetSyncTable<KeuringsResultaatVervangenOnderdeel>()
                    .SyncTableAsync(
                        Client.GetSyncTable<KeuringsResultaatVervangenOnderdeel>().Where(x => x.ServiceOrderId == serviceOrderId),
                        mCancellationToken,
                        serviceOrderId.ToString());
        }
        #endregion



    }
}

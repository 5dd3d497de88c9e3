using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using EvbeVo.v2.Client.BusinessLogic.Interfaces;
using EvbeVo.v2.Client.Domain.Entities;
using EvbeVo.v2.Client.Extensions.Helper;
using Microsoft.WindowsAzure.MobileServices;
using Microsoft.WindowsAzure.MobileServices.Sync;

namespace EvbeVo.v2.Client.BusinessLogic.DataSync
{
    /// <summary>
    /// The pulls by id list that the table list and SyncServiceOrderAsync call and that no other
    /// piece holds. Ids go 50 to a request. A forced pull (the refresh of one order) fetches every
    /// matching row past the stored incremental position; otherwise each id list keeps a position
    /// of its own.
    /// </summary>
    public partial class SyncService : ISyncService
    {
        async Task SyncRelatiesAsync(Guid[] relatieIds, bool force)
        {
            var st = Client.GetSyncTable<Relatie>();
            await relatieIds.Distinct().Partition(50).ForEachExAsync(async itm =>
            {
                var ids = itm.ToList();
                await PullIdsAsync(st, st.Where(x => ids.Contains(x.RelatieId)), ids, force);
            });
        }

        async Task SyncKeuringsObjectenAsync(Guid[] relatieIds, bool force)
        {
            var st = Client.GetSyncTable<KeuringsObject>();
            await relatieIds.Distinct().Partition(50).ForEachExAsync(async itm =>
            {
                var ids = itm.ToList();
                await PullIdsAsync(st, st.Where(x => ids.Contains(x.RelatieId)), ids, force);
            });
        }

        /// <summary>
        /// The results of the inspection objects of the order's relation, as stored locally.
        /// </summary>
        async Task SyncKeuringsResultaatAsync(ServiceOrder serviceOrder)
        {
            var st = Client.GetSyncTable<KeuringsResultaat>();
            var koIds = await Client.GetSyncTable<KeuringsObject>().Where(x => x.RelatieId == serviceOrder.RelatieId)
                .Select(x => x.KeuringsObjectId).ToListAsync();
            await koIds.Partition(50).ForEachExAsync(async itm =>
            {
                var ids = itm.ToList();
                await PullIdsAsync(st, st.Where(x => ids.Contains(x.KeuringsObjectId)), ids, false);
            });
        }

        async Task SyncKeuringsResultaatBevindingenAsync(ServiceOrder serviceOrder, bool force)
        {
            var st = Client.GetSyncTable<KeuringsResultaatBevindingen>();
            await (await GetKeuringsResultaatIdsAsync(serviceOrder.RelatieId)).Partition(50).ForEachExAsync(async itm =>
            {
                var ids = itm.ToList();
                await PullIdsAsync(st, st.Where(x => ids.Contains(x.KeuringsResultaatId)), ids, force);
            });
        }

        async Task SyncKeuringsResultaatWerkzaamhedenAsync(Guid? relatieId, bool force)
        {
            var st = Client.GetSyncTable<KeuringsResultaatWerkzaamheden>();
            await (await GetKeuringsResultaatIdsAsync(relatieId)).Partition(50).ForEachExAsync(async itm =>
            {
                var ids = itm.ToList();
                await PullIdsAsync(st, st.Where(x => ids.Contains(x.KeuringsResultaatId)), ids, force);
            });
        }

        async Task SyncKeuringsResultaatChecklistAsync(Guid? relatieId)
        {
            var st = Client.GetSyncTable<KeuringsResultaatCheckList>();
            await (await GetKeuringsResultaatIdsAsync(relatieId)).Partition(50).ForEachExAsync(async itm =>
            {
                var ids = itm.ToList();
                await PullIdsAsync(st, st.Where(x => ids.Contains(x.KeuringsResultaatId)), ids, false);
            });
        }

        /// <summary>
        /// The ids of the locally stored results of the relation's inspection objects.
        /// </summary>
        private async Task<List<Guid>> GetKeuringsResultaatIdsAsync(Guid? relatieId)
        {
            var koIds = await Client.GetSyncTable<KeuringsObject>().Where(x => x.RelatieId == relatieId)
                .Select(x => x.KeuringsObjectId).ToListAsync();
            var resultaatIds = new List<Guid>();
            foreach (var itm in koIds.Partition(50))
            {
                var ids = itm.ToList();
                resultaatIds.AddRange(await Client.GetSyncTable<KeuringsResultaat>().Where(x => ids.Contains(x.KeuringsObjectId))
                    .Select(x => x.KeuringsResultaatId).ToListAsync());
            }

            return resultaatIds;
        }

        /// <summary>
        /// Forced: every row of the query, without a query id. Otherwise the rows changed since the
        /// last pull of this id list (its query id is the table name and a hash of the ids).
        /// </summary>
        private Task PullIdsAsync<T>(IMobileServiceSyncTable<T> table, IMobileServiceTableQuery<T> query, IEnumerable<Guid> ids, bool force)
        {
            return force
                ? table.PullAsync(null, query, false, mCancellationToken, new PullOptions { MaxPageSize = 4999 })
                : table.SyncTableAsync(query, mCancellationToken, Functions.CalculateMD5Hash(string.Join(",", ids)));
        }
    }
}

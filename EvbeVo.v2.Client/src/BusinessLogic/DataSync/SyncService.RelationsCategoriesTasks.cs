/*
 * Fills local sync tables with relations, keuringsobject categories and tasks, each scoped by a
 * LINQ query. SyncRelaties works in two passes: it reads the relation ids on local service orders
 * and syncs those, then reads the HoofdRelatieId values of the local relations and syncs those.
 * The second pass reads the relation table, so it must follow the first. Category and task syncs
 * each take one service order.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using EvbeVo.v2.Client.BusinessLogic.Interfaces;
using EvbeVo.v2.Client.Data;
using EvbeVo.v2.Client.Domain.Entities;
using EvbeVo.v2.Client.Domain.Services;
using EvbeVo.v2.Client.Interfaces;
using Acr.UserDialogs;
using Microsoft.WindowsAzure.MobileServices;

using Microsoft.WindowsAzure.MobileServices.Sync;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using File = System.IO.File;

#pragma warning disable 618

namespace EvbeVo.v2.Client.BusinessLogic.DataSync
{
    public partial class SyncService : ISyncService
    {
        private async Task SyncRelaties() 
        {
            // Distinct runs in memory after ToListAsync, so ids [A, A, B] become [A, B].
            Guid[] soRelIds = (await this.mServiceOrderTable.Where(so => so.RelatieId != null).Select(so => (Guid)so.RelatieId).ToListAsync()).Distinct().ToArray();

            await SyncRelatiesAsync(soRelIds, false);

            // This reads relations that the preceding SyncRelatiesAsync call may have just stored,
            // so it must stay after it.
            var relIds = (await this.mRelatieTable.Where(so => so.HoofdRelatieId != null).Select(so => (Guid)so.HoofdRelatieId).ToListAsync()).Distinct().ToArray();

            WriteDebug($"Found {relIds.Length} hoofd relatieIds");

            await SyncRelatiesAsync(relIds, false);
        }

        private async Task SyncKeuringsObjectCategoriesAsync(ServiceOrder so)
        {
            var query = Client.GetSyncTable<ServiceOrderKeuringsObjectCategorie>().Where(kOct =>
                so.ServiceOrderId == kOct.ServiceOrderId);
            // The query filters on ServiceOrderId, while so.Id is passed as its own argument.
            await Client.GetSyncTable<ServiceOrderKeuringsObjectCategorie>().SyncTableAsync(query, mCancellationToken, so.Id, query);
        }

        private async Task SyncTasksAsync(Guid serviceOrderId)
        {
            var taskTable = Client.GetSyncTable<task>();
            // Completed tasks are filtered out, and the order id's string form is passed alongside
            // the query.
            await taskTable.SyncTableAsync(taskTable.Where(x => x.Key == serviceOrderId && !x.Completed), this.mCancellationToken, serviceOrderId.ToString());
        }
    }
}

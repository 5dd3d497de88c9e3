using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Tasks;
using EvbeVo.v2.Client.BusinessLogic.Interfaces;
using EvbeVo.v2.Client.Data;
using EvbeVo.v2.Client.Domain.Entities;
using EvbeVo.v2.Client.Domain.Services.Helpers;
using EvbeVo.v2.Client.Domain.Services.Helpers.ActivityTracking;
using EvbeVo.v2.Client.Domain.Services.MobileService;
using EvbeVo.v2.Client.Domain.Services.MobileService.SQLiteStore;
using EvbeVo.v2.Client.Extensions.Helper;
using EvbeVo.v2.Client.Localization;
using EvbeVo.v2.Shared.Common;
using static EvbeVo.v2.Shared.Common.Constantes;
using Humanizer;
using Microsoft.EntityFrameworkCore;
using Microsoft.IdentityModel.Tokens;
using Microsoft.WindowsAzure.MobileServices;
using Microsoft.WindowsAzure.MobileServices.Sync;
using Microsoft.WindowsAzure.MobileServices.Eventing;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Nito.AsyncEx;
using Sentry;
using ServiceOrder = EvbeVo.v2.Client.Domain.Entities.ServiceOrder;
using task = EvbeVo.v2.Client.Domain.Entities.task;

namespace EvbeVo.v2.Client.BusinessLogic.DataSync
{
    public partial class SyncService : ISyncService
    {
#if FOREIGN_CODE // another program's annotation sync (AzureServer, GetUpdatedItemsInStagingTable exist nowhere); SyncService.HistoryAndAnnotations.cs holds this program's SyncAnnotationIconsAsync
        private async Task SyncAnnotationIconsAsync()
        {
            //Get the details of the service order that were recently changed
            var orgchanges = Store.GetChangedTables()
                .Where(c => c.Name.EqualsNoCase("ServiceOrder"))
                .SelectMany(GetUpdatedItemsInStagingTable);

            var appchanges = Store.GetChangedTables()
                .Where(q => q.Name.EqualsNoCase("Afspraak"))
                .SelectMany(GetUpdatedItemsInStagingTable);
            
            // Both sequences are lazy, so GetChangedTables and the staging-table reads run again
            // each time pendingUpsert or pendingDelete is enumerated.
            var changesync = orgchanges.Concat(appchanges); //changes that are pending to be synchronized            

            var pendingUpsert = changesync
                .Where(c => c.Key.Item2 == LocalStoreOperationKind.Upsert);

            var pendingDelete = changesync
                .Where(c => c.Key.Item2 == LocalStoreOperationKind.Delete);

            var sbDebug = new StringBuilder();
            void WriteDebug(string message = "") => sbDebug.AppendLine(message);

            WriteDebug($"Pending {nameof(LocalStoreOperationKind.Upsert)}:");
            // Grouping by operation kind gives at most one line, the summed count of all pending
            // upserts across ServiceOrder and Afspraak.
            pendingUpsert.GroupBy(c => c.Key.Item2).Select(c => $"{c.FirstOrDefault().Key.Item2.Humanize()}: {c.Sum(q => q.Value)}").ToList().ForEach(WriteDebug);
            WriteDebug();
            WriteDebug($"Pending {nameof(LocalStoreOperationKind.Delete)}:");
            pendingDelete.GroupBy(d => d.Key.Item2).Select(c => $"{c.FirstOrDefault().Key.Item2.Humanize()}: {c.Sum(q => q.Value)}").ToList().ForEach(WriteDebug);

            SentrySdk.ConfigureScope(scope => scope.SetTag("NetworkAccess", Caliburn.Micro.IoC.Get<IDevice>().GetConnectionType().Humanize()));

            WriteDebug($"PUSH");

            // Pushing first sends pending local changes up before the annotation table is pulled,
            // so the pull does not overwrite local edits still waiting to go out.
            await Client.SyncContext.PushAsync(); //Push in to server the changes to sync - the triggers for annotations will mark the objects as dirty so they are synchronized

            await AzureServer.SyncTableKeuringsObjectAnnotation(Store, Client, mCancellationToken);

            // Runs after the push and pull so the changed-table record is stored only once both
            // have finished; if either throws, it is not saved.
            await Store.SaveChangedTables();
        }
#endif
        
        public async Task SyncServiceOrderTasks(Guid serviceOrderId)
        {
            var serviceOrder =
                await mMobileServiceClient.GetSyncTable<ServiceOrder>().LookupAsync(serviceOrderId.ToString());

            // Local time is used, and only the date part reaches the query, formatted as
            // yyyy/MM/dd, so the cutoff is compared as text against Keuringsdatum.
            var threeYearsOfHistory = DateTime.Now.AddYears(-3);

            async Task GetInsertedKORes(IEnumerable<Guid> ids)
            {
                // Ids are joined into a quoted list; two ids a and b become a', 'b, and the
                // surrounding quotes in the query complete it to ('a', 'b').
                var idsList = string.Join("', '", ids);

                // The first part is a bare condition with no SELECT, so CustomSyncTableAsync must
                // supply the leading SELECT before the UNION is appended.
                var sql = $"KeuringsObjectId IN ('{idsList}') " +
                          $"AND Keuringsdatum > '{threeYearsOfHistory:yyyy/MM/dd}'";
                sql += " UNION";
                sql += $" SELECT * FROM keuringsResultaat kr WHERE kr.KeuringsObjectId IN ('{idsList}') AND";
                // The second branch adds results of any age that have at least one checklist row
                // with an extraHandelingId, and UNION drops rows returned by both branches.
                sql += " (SELECT COUNT(*) FROM KeuringsResultaatCheckList krc WHERE NOT krc.extraHandelingId IS NULL " +
                       "AND krc.keuringsResultaatId = kr.keuringsResultaatId) > 0";

                await Client.GetSyncTable<KeuringsResultaat>().CustomSyncTableAsync(sql, Client, Store, mCancellationToken);
            }

            async Task<List<ServiceOrderKeuringsObjectCategorie>> KeuringsObjectCategoriesSqlAsync()
            {
                using PdaContext context = new PdaContext(false);
                // All rows are loaded into memory before grouping, so this costs time in
                // proportion to the whole ServiceOrderKeuringsObjectCategorie table.
                var duplicatedKeuringsObjectCategories = context.ServiceOrderKeuringsObjectCategorie.ToList().
                    GroupBy(x => new { x.ServiceOrderId, x.KeuringsObjectCategorieId, x.KeuringsObjectFrequentie }).Where(x => x.Count() > 1);

                List<ServiceOrderKeuringsObjectCategorie> returnList = new List<ServiceOrderKeuringsObjectCategorie>();

                foreach (var item in duplicatedKeuringsObjectCategories)
                {
                    // The first row of each duplicate group is kept and every other row is
                    // returned; a group of three rows returns two.
                    var result = item.FirstOrDefault();
                    returnList.AddRange(item.Where(x => x.Id != result.Id));
                }

                return returnList;
            }
        }

        public void WriteDebug<T>(T de, [CallerMemberName] string memberName = "",
            [CallerFilePath] string sourceFilePath = "", [CallerLineNumber] int sourceLineNumber = 0)
        {
            if (mDebugMode)
                mLogger.WriteDebug(de, memberName, sourceFilePath, sourceLineNumber);
        }

        public async Task InitializeClient(string syncUrl)
        {
            try
            {
                await mMobileServiceClient.UpdateSyncUrl(syncUrl);

                // The as casts yield null if the client or store is of another type, leaving
                // Client or Store null without an exception.
                Client = mMobileServiceClient.Client as MobileServiceClient;
                Store = mMobileServiceClient.Store as PdaMobileServiceSQLiteStore;
            }
            catch (UriFormatException)
            {
                await mUserDialogService.AlertAsync("Incorrect sync uri!");
            }
            catch (Exception e)
            {
                mLogger.WriteError(e);
            }
        }

        private void ShowDataServiceInitializingDialog()
        {
            mUserDialogService.ShowLoading(AppResources.INITIALIZING_DATASERVICE);
        }

        private async Task LoadStoreAndIndicesAsync()
        {
            await Task.Run(() =>
            {
                using var context = new PdaContext(true);
                // Reading Model forces EF Core to build the model on a worker thread, so the cost
                // is paid before the indexes and views are created.
                var s = context.Model;
            });


            mMobileServiceClient.CreateIndices();
            mMobileServiceClient.CreateViews();
        }
    }
}

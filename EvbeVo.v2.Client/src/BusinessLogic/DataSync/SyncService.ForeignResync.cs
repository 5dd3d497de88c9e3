using System;
using System.Linq;
using System.Diagnostics;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Microsoft.WindowsAzure.MobileServices;
using Microsoft.WindowsAzure.MobileServices.Sync;
using EvbeVo.v2.Shared.Common;
using EvbeVo.v2.Client.Domain.Entities;
using EvbeVo.v2.Client.Domain.Services;
using Newtonsoft.Json.Linq;
using EvbeVo.v2.Client.Data;
using System.Net.NetworkInformation;

namespace EvbeVo.v2.Client.BusinessLogic.DataSync
{
    public partial class SyncService : BusinessLogic.Interfaces.ISyncService
    {
        private async Task ResyncKeuringsResultatenParts(IEnumerable<Guid> koResIdsPart)
        {
            ApiClient.Instance.RecentlySyncedKoResIds.AddRange(koResIdsPart);

            await Task.WhenAll(new[]
            {
                ApiClient.Instance.KeuringsResultaten.PurgeAsync("SyncService resyncing keuringsresultaat exclude already added", "KeuringsResultaat", new PurgeQueryOptions()
                {
                    Parameters = new Dictionary<string, string>() { { "debug", "true" } },
                    ForcePurge = true
                }),
                ApiClient.Instance.MetingenGroep.PurgeAsync("SyncService resyncing metingparameter exclude already added", "MetingenGroep", new PurgeQueryOptions()
                {
                    Parameters = new Dictionary<string, string>() { { "debug", "true" } },
                    ForcePurge = true
                }),
                ApiClient.Instance.Metingen.PurgeAsync("SyncService resyncing metingparameter exclude already added", "Metingen", new PurgeQueryOptions()
                {
                    Parameters = new Dictionary<string, string>() { { "debug", "true" } },
                    ForcePurge = true
                })
            });

            await Task.WhenAll(new[]
            {
                ApiClient.Instance.KeuringsResultaten.PullAsync("SyncService resyncing keuringsresultaat exclude already added", ApiClient.Instance.KeuringsResultaten.CreateQuery()
                    .Where(x => koResIdsPart.Contains(x.KeuringsResultaatId)),
                    new PullOptions()
                    {
                        Parameters = new Dictionary<string, string>() { { "debug", "true" } },
                        PushOtherTables = true,
                        PushTriggerWaitTimeout = TimeSpan.FromSeconds(30)
                    }),
                ApiClient.Instance.MetingenGroep.PullAsync("SyncService resyncing metingenGroep exclude already added", ApiClient.Instance.MetingenGroep.CreateQuery()
                    .Where(x => koResIdsPart.Contains(x.KeuringsResultaatId)),
                    new PullOptions()
                    {
                        Parameters = new Dictionary<string, string>() { { "debug", "true" } },
                        PushOtherTables = true,
                        PushTriggerWaitTimeout = TimeSpan.FromSeconds(30)
                    }),
                ApiClient.Instance.Metingen.PullAsync("SyncService resyncing metingparameter exclude already added", ApiClient.Instance.Metingen.CreateQuery()
                    .Where(x => koResIdsPart.Contains(x.KeuringsResultaatId)),
                    new PullOptions()
                    {
                        Parameters = new Dictionary<string, string>() { { "debug", "true" } },
                        PushOtherTables = true,
                        PushTriggerWaitTimeout = TimeSpan.FromSeconds(30)
                    })
            });

            ApiClient.Instance.RecentlySyncedKoResIds.RemoveAll(o => koResIdsPart.Contains(o));
        }

        private async Task<List<KeuringsResultaat>> GetKeuringsResultatenForDateLimit(IEnumerable<Guid> koIdsPart)
        {
            var dtLimit = DateTime.Today.AddDays(-14);

            var koResAll = (await ApiClient.Instance.KeuringsResultaten.StoreQueryNonGeneric(
                    queryId: Guid.NewGuid().ToString("N"),
                    tableName: nameof(KeuringsResultaat),
                    query: ApiClient.Instance.KeuringsResultaten.CreateQuery()
                        .Where(x => koIdsPart.Contains(x.ServiceOrderId)), null)
                )
                .Where(x => x.Keuringsdatum > dtLimit)
                .ToList();

            return koResAll;
        }

        public async Task Resync(Guid? relatieId = null, bool overrideDateLimiter = false)
        {
            var koResIds = await GetKoResIds(relatieId);

            if (overrideDateLimiter)
            {
                var batchSize = 1200;
                var batches = GetBatches(koResIds, batchSize);

                foreach (var koResIdsPart in batches)
                {
                    await ResyncKeuringsResultatenParts(koResIdsPart);
                }
            }
            else
            {
                var koResAll = await GetKeuringsResultatenForDateLimit(koResIds);

                var koResIdsAll = koResAll.Select(x => x.KeuringsResultaatId).ToList();

                var batchSize = 1200;
                var batches = GetBatches(koResIdsAll, batchSize);

                foreach (var koResIdsPart in batches)
                {
                    await ResyncKeuringsResultatenParts(koResIdsPart);
                }

                batchSize = 1200;
                var koBatches = GetBatches(koResIds.Except(koResIdsAll), batchSize);

                foreach (var koResIdsPart in koBatches)
                {
                    await ResyncKeuringsResultatenParts(koResIdsPart);
                }
            }

            await Task.WhenAll(new[]
            {
                ApiClient.Instance.KeuringsResultaten.PurgeAsync("SyncService reset sync state", "ResetSyncState", new PurgeQueryOptions()
                {
                    Parameters = new Dictionary<string, string>() { { "debug", "true" } },
                    ForcePurge = true
                })
            });
        }

        private async Task<List<Guid>> GetKoResIds(Guid? relatieId)
        {
            var serviceOrdersOnClient = (await ApiClient.Instance.ServiceOrders.StoreQueryNonGeneric(
                    queryId: Guid.NewGuid().ToString("N"),
                    tableName: nameof(ServiceOrder),
                    query: ApiClient.Instance.ServiceOrders.CreateQuery()
            ))
                .Where(x => x.StartDate >= DateTime.Now.AddMonths(-2))
                .Where(x => relatieId == null || x.RelatieId == relatieId)
                .Select(x => x.ServiceOrderId).ToList();

            var koResIds = (await ApiClient.Instance.KeuringsResultaten.StoreQueryNonGeneric(
                                queryId: Guid.NewGuid().ToString("N"),
                                tableName: nameof(KeuringsResultaat),
                                query: ApiClient.Instance.KeuringsResultaten.CreateQuery()))
                .Where(x => serviceOrdersOnClient.Contains(x.ServiceOrderId))
                .Select(x => x.KeuringsResultaatId)
                .ToList();
            return koResIds;
        }

        private async Task PutFiles(ServiceOrder serviceOrder, Func<IEnumerable<Guid>, Task> resyncKeuringsResultaten)
        {
            List<Guid> koResIds = (await ApiClient.Instance.KeuringsResultaten.CreateQuery()
                    .Where(x => x.ServiceOrderId == serviceOrder.ServiceOrderId)
                    .ToListAsync())
                .Select(x => x.KeuringsResultaatId)
                .ToList();

            var batchSize = 500;
            var batches = GetBatches(koResIds, batchSize);

            foreach (var koResIdsPart in batches)
            {
                await resyncKeuringsResultaten(koResIdsPart);
            }

            await ApiClient.Instance.KeuringsResultaten.PushPendingSyncOperations();

            await Task.WhenAll(new[]
            {
                ApiClient.Instance.HandtekeningLocals.PushPendingSyncOperations(),
                ApiClient.Instance.FotoHandtekeningLocals.PushPendingSyncOperations(),
                ApiClient.Instance.BestandenLocals.PushPendingSyncOperations(),
                ApiClient.Instance.ObjectGerelateerdeBestandLocaltables.PushPendingSyncOperations(),
                ApiClient.Instance.ChatMessages.PushPendingSyncOperations(),
                ApiClient.Instance.Betrokkenen.PushPendingSyncOperations(),
                ApiClient.Instance.AnnotationMaps.PushPendingSyncOperations()
            });
        }

        private async Task<List<Guid>> GetTaskIdsForServiceOrder(ServiceOrder serviceOrder)
        {
            using (PdaContext context = new PdaContext(false))
            {
                return (await context.Task
                        .Where(x => x.Key == serviceOrder.ServiceOrderId)
                        .ToListAsync())
                    .Select(x => x.TaskId)
                    .ToList();
            }
        }

        /// <summary>
        /// Een order mag niet gepusht worden tijdens opstarten en maximaal 3 sec erna om te kunnen kijken of deze wel mag worden gepusht.
        /// In sommige gevallen ontstonden er rare pushes waarbij externalid vanuit server niet overgeen kwamen met ID vanuit app.
        /// </summary>
        /// <returns></returns>
        private IEnumerable<ServiceOrder> GetServiceOrdersToPush(PdaContext Context)
        {
            var serviceOrders = AppStateService.Instance.NoPushCutoff.Year == 1 ? Context.ServiceOrders.Where(x => x.Status != '9').ToList() :
                Context.ServiceOrders.Where(x => x.UpdatedAt == null || x.UpdatedAt > AppStateService.Instance.NoPushCutoff).ToList();

            return serviceOrders;
        }

        private async Task PushAll_old(IEnumerable<ServiceOrder> orders, IEnumerable<AnnotationMaps> anns)
        {
            var mailText = "<table><tr><th>Order</th><th>KO Datum</th><th>Error</th></tr>";
            var so = "";
            var dt = "";
            int amount = -1;
            try
            {
                foreach (var serviceOrder in orders.OrderBy(x => x.StartDate))
                {
                    so = serviceOrder.OrderNummer;
                    dt = serviceOrder.StartDate.ToString();

                    try
                    {
                        await PutFiles(serviceOrder, ResyncKeuringsResultatenParts);
                    }
                    catch (Exception ex)
                    {
                        mailText +=
                            $"<tr><td>{so}</td><td>{dt}</td><td>{ex.Message}</td></tr>";
                    }
                }

                mailText += "<tr><td></td><td></td><td></td></tr><tr><td>ANNOTATIONMAPS</td><td></td><td></td></tr>";

                amount = anns.Count();

                foreach (var annotationMap in anns)
                {
                    try
                    {
                        await ApiClient.Instance.AnnotationMaps.InsertAsync(annotationMap);
                    }
                    catch (Exception ex)
                    {
                        mailText +=
                            $"<tr><td>{annotationMap.AnnotationMapId}</td><td>{ex.Message}</td></tr>";
                    }
                }

                try
                {
                    if (anns.Any())
                        await ApiClient.Instance.AnnotationMaps.PushPendingSyncOperations();

                    await ApiClient.Instance.ServiceOrders.PushPendingSyncOperations();
                }
                catch (Exception ex)
                {
                    mailText +=
                        $"<tr><td></td><td></td><td>{ex.Message}, INNERException: {(ex.InnerException == null ? "Null" : ex.InnerException.Message)}</td></tr>";
                }

                mailText += "</tr>";

                SendMail(mailText);
            }
            catch (Exception ex)
            {
                SendMail($"Order: {so}, Datum: {dt} {ex.Message}", amount);
            }
        }

        public async Task ResyncOrdersPeldaRia()
        {
#if PELDARIA || MIROFEN
            if (!string.IsNullOrWhiteSpace(AppSettingsService.Instance.ConnectionStringSfc))
            {
                var promiseResyncOrders = Task.Run(() => ResyncOrders());

                var promiseResyncOrdersPeldaria = Task.Run(() => ResyncOrdersPeldaria());

                await promiseResyncOrders;

                await promiseResyncOrdersPeldaria;
            }
            else
            {
                await ResyncOrders();
            }
#else
                    await ResyncOrders();
#endif
        }
        
        private async Task ResyncOrdersPeldaria()
        {

#if PELDARIA || MIROFEN

            await Task.Run(async () =>
            {
                await SyncServicesPeldaria.Resync(AppStateService.Instance.MaxShowDays);
            });
#endif
        }
        public async Task ResyncOrders()
        {
            await Task.Run(async () =>
            {
                var maxShowDays = AppStateService.Instance.MaxShowDays;

                var ServiceOrdersOnClient = (await ApiClient.Instance.ServiceOrders.StoreQueryNonGeneric(
                        Guid.NewGuid().ToString("N"), 
                        nameof(ServiceOrder), 
                        ApiClient.Instance.ServiceOrders.CreateQuery()))
                    .Select(x => new { ServiceOrderId = x.ServiceOrderId, RelatieId = x.RelatieId, OrderNummer = x.OrderNummer, UpdatedAt = x.UpdatedAt }).ToList();

                if (maxShowDays == 300) 
                    ServiceOrdersOnClient = ServiceOrdersOnClient.Where(x => x.UpdatedAt > DateTime.Now.AddDays(-7)).ToList();
                
                var cacheDict = ApiClient.Instance.GetServiceOrderCache();

                var cachedIds = cacheDict.Keys.ToList();

                var clientIds = ServiceOrdersOnClient.Select(o => o.ServiceOrderId).ToList();

                Trace.WriteLine("ResyncOrders() - ServiceOrderDebuggerCache #cachedIds: " + cachedIds.Count
                                + ", #serviceOrdersOnClient: " + clientIds.Count);

                //These are orders that are already cached, but not (or no longer) on the client
                var cachedRemove = cachedIds.Except(clientIds).ToList();

                var exceptRel = Factories.CommonServiceFactory.CreateRelation().GetAllDeactivatedRelations();

                var cachedIdsToResync_relayDeactivated =
                    ApiClient.Instance.GetServiceOrderCacheForGivenRelationIds(exceptRel);

                var cachedRemove_relayDeactivated = cachedIds.Except(clientIds).Intersect(cachedIdsToResync_relayDeactivated).ToList();

                var cachedRemove_new = cachedRemove.Concat(cachedRemove_relayDeactivated).ToList();

                var ServiceOrdersOnServer = (await ApiClient.Instance.ServiceOrders.LookupAsync(cachedRemove_new)).Select(
                     x => new { ServiceOrderId = x.ServiceOrderId, OrderNummer = x.OrderNummer, UpdatedAt = x.UpdatedAt }).ToList();

                var serviceOrdersToResync = ServiceOrdersOnServer.Where(x =>
                {
                    var fromCache = cacheDict.ContainsKey(x.ServiceOrderId) ? cacheDict[x.ServiceOrderId] : new DateTime(1977, 1, 1);
                    return fromCache!= x.UpdatedAt.GetValueOrDefault().DateTime
                           && x.UpdatedAt.GetValueOrDefault().DateTime > new DateTime(1977,1,1);
                }).ToList();

                Trace.WriteLine("ResyncOrders() - ServiceOrderDebugger any serviceOrdersToResync = "
                    + (serviceOrdersToResync.Any() ? serviceOrdersToResync.Select(x => x.ServiceOrderId.ToString()).Aggregate((a, b) => a + "," + b) : ""));

                foreach (var serviceOrderId in cachedIds)
                {
                    ApiClient.Instance.RemoveOrderIdFromServiceOrderCache(serviceOrderId);
                }

                if (serviceOrdersToResync.Count > 80)
                {
                    ApiClient.Instance.ClearAllOrderScopedTables();
                    ApiClient.Instance.ClearServiceOrderCache();
                }

                if (serviceOrdersToResync.Count > 0)
                {
                    IEnumerable<List<Guid>> batches = GetBatches(serviceOrdersToResync.Select(o => o.ServiceOrderId), 80);

                    foreach (var batch in batches)
                    {
                        var q = PdaContext.ResyncPartial(batch);
                        await ApiClient.Instance.PullAllOrderScoped(q);
                        foreach (var serviceOrderId in batch)
                        {
                            ApiClient.Instance.AddOrderIdToServiceOrderCache(serviceOrderId, ServiceOrdersOnServer.Where(x => x.ServiceOrderId == serviceOrderId).Select(x => x.UpdatedAt).FirstOrDefault().GetValueOrDefault().DateTime);
                        }
                    }
                }

                await ApiClient.Instance.PullAllNonOrderScoped();
                
            });

            return;
        }            

        public async Task<Microsoft.WindowsAzure.MobileServices.MobileServiceInvalidOperationException> PullCatchOperationException(
            IMobileServiceSyncTable table, string queryId, MobileServiceTableQueryDescription query)
        {
            try
            {
                await table.PullAsync(queryId, query);
                return null;
            }
            catch (Microsoft.WindowsAzure.MobileServices.MobileServiceInvalidOperationException exception)
            {
                return exception;
            }
        }

        public async Task PushAll(PdaContext Context)
        {
            var anns = Context.AnnotationMaps.Where(x => x.TableName == "relatie");

            await PushAll(Context, anns, false);
        }

        /// <summary>
        /// Synchroniseer gewijzigde nieuwe orders en handtekeningen naar server
        /// </summary>
        /// <param name="Context"></param>
        public async Task PushAll(PdaContext Context, IEnumerable<AnnotationMaps> anns, bool showProgress)
        {
            if (AppStateService.Instance.AppNoPush(true))
                return;

            if (showProgress)
            {
                await PushAllWithProgress(Context, anns);
                return;
            }

            IEnumerable<ServiceOrder> orders = GetServiceOrdersToPush(Context).OrderBy(x => x.StartDate);

            await PushAll_old(orders, anns);
        }

        public async Task PushAll(PdaContext Context, ServiceOrder so, IEnumerable<AnnotationMaps> anns)
        {
            try
            {
                await PutFiles(so, ResyncKeuringsResultatenParts);
            }
            catch (Exception ex)
            {
                return;
            }

            await Task.WhenAll(new[]
            {
                ApiClient.Instance.AnnotationMaps.PushPendingSyncOperations(),
                ApiClient.Instance.ServiceOrders.PushPendingSyncOperations()
            });

            SendMail($"Order: {so.OrderNummer}, Datum: {so.StartDate}" );

            return;
        }

        public async Task PushPendingResponseHeaderData(PdaContext context, IEnumerable<ResponseHeader> dataResponseHeader)
        {
            var returnValues = new List<int>();

            foreach (var respons in dataResponseHeader)
            {
                ///Skip marked for deleted responses
                if (respons.KeurResponseId == 0)
                    continue;

                var obj = context.ServiceOrders.FirstOrDefault(x => x.ServiceOrderId == respons.ServiceOrderId);

                if (obj == null)
                    continue;

                try
                {
                    if (respons.IsModified && respons.KeurResponseIdServer == 0)
                    {
                        int returnValue = await ApiClient.Instance.InsertResponseHeader(respons);

                        returnValues.Add(returnValue);
                        respons.KeurResponseIdServer = (short)returnValue;
                        context.UpdateResponseHeader(respons);

                        continue;
                    }
                    if (respons.IsModified && respons.KeurResponseIdServer >= 0)
                    {
                        var returnValue = await ApiClient.Instance.UpdateResponseHeader(respons);

                        returnValues.Add(returnValue);

                        continue;
                    }
                }
                catch (Exception ex)
                {
                    Trace.WriteLine("### ERROR SyncService pushPendingResponseHeaderData - ex=" + ex.Message
                             + (ex.InnerException != null ? "... innerEx=" + ex.InnerException.Message : ""));

                    returnValues.Add(-1);
                }

                if (respons.IsModified && respons.KeurResponseIdServer != 0)
                {
                    var returnValue = await ApiClient.Instance.UpdateResponseHeader(respons);

                    returnValues.Add(returnValue);

                    continue;
                }

                returnValues.Add(0);
            }

            return;
        }

        private async Task PushAllWithProgress(PdaContext Context, IEnumerable<AnnotationMaps> anns)
        {
            var pdaContext = Factories.PdaFactory.CreatePdaContext();

            long pushPendingOperations = pdaContext.AppOptions.Max(x => x.AppOptionId);

            int pushPendingOperationsDone = 0;
            Acr.UserDialogs.IProgressDialog loadingDialog = null;

            Action<StoreOperationCompletedEvent> ohOperationCompletedEventHandler = c =>
            {
                if (c?.Operation == null || c.Operation.Source != StoreOperationSource.ServerPush)
                    return;

                pushPendingOperationsDone++;
                loadingDialog.PercentComplete =
                    Convert.ToInt32(Math.Round((decimal)(pushPendingOperationsDone * 100 / pushPendingOperations)));
            };

            IDisposable operationCompletedSubscription = ApiClient.Instance.Client.EventManager
                .Subscribe(ohOperationCompletedEventHandler);

            loadingDialog = Acr.UserDialogs.UserDialogs.Instance.Progress("", null, null, true, Acr.UserDialogs.MaskType.Black);

            IEnumerable<ServiceOrder> orders = GetServiceOrdersToPush(Context).OrderByDescending(x => x.StartDate);

            await PushAll_old(orders, anns);

            loadingDialog.Dispose();

            operationCompletedSubscription.Dispose();
        }

        public async Task ClearExcludedOrders()
        {
            Common.Interfaces.User user = Factories.CommonServiceFactory.CreateUser();
            if (user != null
                && user.Roles.Any(
                    a => (a.EntiteitId == 109 || a.EntiteitId == 110) && (a.RecordTypeId == 3 || a.RecordTypeId == 4)))
            {
                foreach (var excludedOrderId in ExcludedOrderIds)
                {
                    ApiClient.Instance.KeuringsResultaten.Refresh($"hecoBeginTable-{excludedOrderId}",
                        ApiClient.Instance.KeuringsResultaten.CreateQuery().Where(x => x.ServiceOrderId == excludedOrderId));
                }
                // We do not empty the excludedOrderIds list,
                // because the purge duration may be long for the operator or planner who sees that the order is deleted from the list,
                // on such case the order would automatically be redownloaded without being deleted immediately.
            }
        }

        public async Task<JObject> SyncTable(string sql) => await ApiClient.Instance.GetQueryTable(sql);

        public async Task<JArray> SelectSqlTable(string sql) => await ApiClient.Instance.SelectSqlTable(sql);

        public async Task DeleteRecord(string sql) => await ApiClient.Instance.DeleteRecord(sql);

        public async Task GetFields(string sql, string keuring) => await ApiClient.Instance.GetFields(sql, keuring);

        /// <summary>
        /// Script to sync data from connection string in localsettings. Excepts a SQL querie to use and returns a JToken. 
        /// </summary>
        /// <param name="sql"></param>
        /// <returns></returns>
        public async Task<JToken> GetSynctableData(string sql) => await ApiClient.Instance.GetSynctableData(sql);

        public async Task ResetSyncState() =>
            await ApiClient.Instance.KeuringsResultaten.PurgeAsync("fake query", nameof(ResetSyncState));

        private async Task<List<string>> GetTableKeys(List<string> filteredBucket)
        {
            using (PdaContext context = new PdaContext())
            {
                var dt = DateTime.Today.AddMonths(-2);

                var tables = await context.Task
                    .Where(x => x.Key == null)
                    .Select(x => x.TableName)
                    .Distinct()
                    .ToListAsync();

                var tableKeys = context.TableKey
                    .Where(x => x.CreatedAt >= dt && !tables.Contains(x.TableName))
                    .AsEnumerable()
                    .Where(x => ConditionalController.GetRoute(x.Controller, filteredBucket) == String.Empty)
                    .Select(x => x.TableName)
                    .Distinct()
                    .ToList();

                return tableKeys;
            }
        }

        public async Task ClearAllOrderScopedTables()
        {
            using (PdaContext context = new PdaContext(true))
            {
                try
                {
                    foreach (var tableKey in (await GetTableKeys(AppStateService.Instance.FilteredBucket)))
                    {
                        try
                        {
                            await ApiClient.Instance.Client.GetSyncTable(tableKey).PurgeAsync(tableKey, tableKey,
                                new PurgeQueryOptions() { Parameters = new Dictionary<string, string>() { { "clear", tableKey } }, ForcePurge = true });
                        }
                        catch (Exception ex)
                        {

                            Debug.WriteLine(ex.Message);
                        }
                    }
                }
                catch (Exception ex)
                {

                    Debug.WriteLine(ex.Message);

                }
            }
        }

        public async Task PushAllOrderScopedTables()
        {
            if (AppStateService.Instance.AppNoPush())
                return;

            IEnumerable<Task> _tasks()
            {
                using (PdaContext context = new PdaContext(true))
                {
                    foreach (var tableKey in (GetTableKeys(AppStateService.Instance.FilteredBucket)).Result)
                    {
                        Task pushTask = null;

                        try
                        {
                            //Geeft een fout bij push. Die var wordt inmiddels met PouchDB aangemaakt en heeft een compleet ander formaat. Waarschijnlijk dus deprecated.
                            if (tableKey == "hecoBeginTable")
                                continue;

                            pushTask = ApiClient.Instance.Client.GetSyncTable(tableKey).PushPendingSyncOperations();
                        }
                        catch (Exception ex)
                        {
                            Debug.WriteLine(ex.Message);
                        }

                        if (pushTask != null)
                            yield return pushTask;
                    }
                }
            }

            await Task.WhenAll(_tasks());
        }

        public async Task ClearKnownOrders()
        {
            var serviceOrdersOnClient = AppState.ServiceOrderIdList.ToList();

            var ids = serviceOrdersOnClient.Select(x => PdaContext.ResyncPartial(x));

            foreach (var query in ids)
            {
                await ApiClient.Instance.PullAllOrderScoped(query);
            }
        }

        private IEnumerable<List<Guid>> GetBatches(IEnumerable<Guid> ids, int batchesLImit)
        {
            var batches = Enumerable.Range(0, (ids.Count() + batchesLImit - 1) / batchesLImit)
                .Select(n => ids.Skip(n * batchesLImit).Take(batchesLImit).ToList());
            return batches;
        }

        public async Task<List<Guid>> GetServiceOrderIds(IEnumerable<Guid> relationId)
        {
            Common.Interfaces.User user = Factories.CommonServiceFactory.CreateUser();
            return await GetServiceOrders(relationId.ToArray(), user.Email);
        }

        public async Task<List<ServiceOrder>> GetServiceOrders(IEnumerable<Guid> relationId)
        {
            var serviceOrderIds = await GetServiceOrders(relationId.ToArray());

            return await ApiClient.Instance.ServiceOrders.CreateQuery()
                .Where(x => serviceOrderIds.Contains(x.ServiceOrderId))
                .ToListAsync();
        }

        public async Task ResyncPausedRelations(PdaContext context)
        {
            DateTime lastSync = DateTime.Now.Date.AddDays(-30);
            var service = Factories.CommonServiceFactory.CreateTaskService(context);
            var taskMonitoringRelations = service.GetTasksByTableName(nameof(StamtabelRelaties));

            if (taskMonitoringRelations.Any())
                lastSync = taskMonitoringRelations.Select(x => x.CreatedAt).Max();

            List<Guid> pausedIds = await ApiClient.Instance.StamtabelRelatieTabel.CreateQuery().Where(x => x.DateDeleted >= lastSync).Select(x => x.StamtabelRelatieNodeId).ToListAsync();

            var orders = (await ApiClient.Instance.ServiceOrders.StoreQueryNonGeneric(Guid.NewGuid().ToString("N"), nameof(ServiceOrder),
                                    ApiClient.Instance.ServiceOrders.CreateQuery().Where(x => pausedIds.Contains(x.RelatieId.Value)))).ToList();

            if (orders.Any())
            {
                List<Guid> ids = new List<Guid>();

                foreach (var id in orders.Select(x => x.ServiceOrderId))
                    ids.Add(id);

                IEnumerable<List<Guid>> batches = GetBatches(ids, 100);

                foreach (var batch in batches)
                {
                    await ApiClient.Instance.PullAllOrderScoped(
                        PdaContext.ResyncPartial(batch)
                    );
                }
            }
        }

        private async Task<List<Guid>> GetAppointmentsForFutureDate()
        {
            using PdaContext context = new PdaContext();
            var limit = DateTime.Now.AddDays(-30);
            var appointments = await context.Activities.Where(x => x.RecurrenceRule != null && (x.RecurrenceEndTime == null || x.RecurrenceEndTime >= limit)).Select(x => x.ActivityId).ToListAsync();
            return appointments;
        }

        public async Task ResyncRelations()
        {
            DateTimeOffset lastSync = DateTime.Now.Date.AddDays(-30);
            var context = Factories.PdaFactory.CreatePdaContext();
            var service = Factories.CommonServiceFactory.CreateTaskService(context);
            var taskMonitoringRelations = service.GetTasksByTableName(nameof(StamtabelRelaties));

            if (taskMonitoringRelations.Any())
                lastSync = taskMonitoringRelations.Select(x => x.UpdatedAt.Value).Max();

            List<Guid> appointmentsThatRepeatInFuture = await GetAppointmentsForFutureDate();

            string maxShowDays = AppStateService.Instance.MaxShowDays.ToString();

            await ApiClient.Instance.StamtabelRelatieTabel.PullAsync($"custom_{nameof(StamtabelRelaties)}",
                ApiClient.Instance.StamtabelRelatieTabel.CreateQuery()
                    .Where(x => x.UpdatedAt >= lastSync || appointmentsThatRepeatInFuture.Contains(x.StamtabelRelatieNodeId)),
                new PullOptions()
                {
                    Parameters = new Dictionary<string, string>()
                    {
                            {"maxShowDays", maxShowDays},
                            {"ResyncRelation", "true"}
                    }
                });

            var serviceOrdersOnClient = (await ApiClient.Instance.ServiceOrders.StoreQueryNonGeneric(
                    queryId: Guid.NewGuid().ToString("N"),
                    tableName: nameof(ServiceOrder),
                    query: ApiClient.Instance.ServiceOrders.CreateQuery(),
                    joins: null))
                .Select(x => new
                {
                    x.ServiceOrderId,
                    x.RelatieId,
                    x.OrderNummer,
                    x.UpdatedAt
                }).ToList();

            List<Guid> idsInCRMGroup = (await ApiClient.Instance.StamtabelRelatieNodeTable.CreateQuery()
                        .Where(x => x.DateDeleted == null && x.StamtabelDashboardNodeId == Guid.Parse("3aa8f239-2e4c-40cf-a668-9c4ec9b3e1a1"))
                        .Select(x => x.StamtabelRelatieNodeId)
                        .ToArrayAsync()).ToList();

            ///Resync relaties voor orders die bestaan maar de relatie wordt onderdeel van CRM-groep
            List<Guid> idsRelationsOnlyInCRMMonitoring = (await ApiClient.Instance.ServiceOrders.StoreQueryNonGeneric(Guid.NewGuid().ToString("N"), nameof(ServiceOrder),
                                    ApiClient.Instance.ServiceOrders.CreateQuery().Where(x => idsInCRMGroup.Contains(x.RelatieId.Value))))
                                    .Select(x => x.RelatieId.Value).ToList();

            var ServiceOrdersOnServer = (await ApiClient.Instance.ServiceOrders
                .GetClient(AppStateService.Instance.IdleSyncSignalR)
                .InvokeApiAsync<List<ServiceOrder>>("GetOrderidsToResync", System.Net.Http.HttpMethod.Get, new Dictionary<string, string>() 
                { 
                    {"lastSynchronization", $"{lastSync.ToString("yyyy-MM-dd HH:mm:ss")}" } 
                }))
                .Select(x => new
                {
                    x.ServiceOrderId,
                    x.OrderNummer,
                    x.UpdatedAt
                }).ToList();

            List<Guid> serviceOrdersToResync = ServiceOrdersOnServer.Where(x =>
                serviceOrdersOnClient.Any(y =>
                {
                    if (y.ServiceOrderId == x.ServiceOrderId)
                    {
                        var y1 = x.UpdatedAt?.ToUnixTimeSeconds();
                        var y2 = y.UpdatedAt?.ToUnixTimeSeconds() + 3;

                        return y1 > y2 && y1 != null && y2 != null;
                    }

                    return false;
                })).Select(k => k.ServiceOrderId).ToList();

            serviceOrdersToResync = serviceOrdersToResync.Concat(
                ServiceOrdersOnServer.Where(x => !serviceOrdersOnClient.Select(y => y.ServiceOrderId).Contains(x.ServiceOrderId)).Select(k => k.ServiceOrderId)).ToList();

            IEnumerable<Guid> idsEnumbere = serviceOrdersOnClient.Where(q => !ServiceOrdersOnServer.Select(x => x.ServiceOrderId).Contains(q.ServiceOrderId)).Select(q => q.ServiceOrderId);

            List<Guid> list = await ApiClient.Instance.ServiceOrders.GetClient(AppStateService.Instance.IdleSyncSignalR)
                .InvokeApiAsync<object, List<Guid>>("GetOrderIdsWithUpdatedDateBelowDateTime", new
                {
                    Ids = idsEnumbere,
                    UpdatedAt = DateTime.Now.AddMonths(-2)
                }, System.Net.Http.HttpMethod.Post, null);

            await ApiClient.Instance.StamtabelRelatieTabel
                .PullAsync($"resyncRelationIds-{DateTime.Now.ToString("dd-MM-yyyy-HH-mm")}",
                ApiClient.Instance.StamtabelRelatieTabel.CreateQuery()
                    .Where(x => serviceOrdersToResync
                    .Contains(x.ServiceOrderId)),
                new PullOptions()
                {
                    Parameters = new Dictionary<string, string>()
                        {
                            {"serviceOrder", "true" }
                        }
                });

            await ApiClient.Instance.StamtabelRelatieTabel.PullAsync($"idsInCRMGroup{DateTime.Now.ToString("dd-MM-yyyy-HH-mm")}",
                            ApiClient.Instance.StamtabelRelatieTabel.CreateQuery().Where(x => idsRelationsOnlyInCRMMonitoring.Contains(x.StamtabelRelatieNodeId)),
                            new PullOptions()
                            {
                                Parameters = new Dictionary<string, string>()
                                {
                                        {"resyncRelationsOnlyInCRM", "true" }
                                }
                            });
        }

        public async Task<List<Guid>> GetServiceOrders(Guid[] relationId, string except = "")
        {
            using (PdaContext context = new PdaContext())
            {
                return context.ServiceOrders
                    .Where(x => x.StartDate >= DateTime.Now.AddMonths(-2))
                    .Where(x => x.StartDate < DateTime.Now.AddDays(14))
                    .Where(x => x.RelatieId.HasValue && relationId.Contains(x.RelatieId.Value) && (except == "" || x.CreatedByUser != except))
                    .OrderBy(x => x.StartDate)
                    .Select(x => x.ServiceOrderId)
                    .Distinct()
                    .ToList();
            }
        }

        private async Task ResetAllRelationSoortnummers()
        {
            var st = ApiClient.Instance.RelatieSoortnummers;
            var last = context.StamtabelArtikelen.OrderByDescending(x => x.UpdatedAt).FirstOrDefault();
            var key = "customRelSN";

            if (last != null && last.UpdatedAt != null)
                key = "customRelSN" + ((DateTimeOffset)last.UpdatedAt).ToUnixTimeSeconds();

            await st.PullAsync(key,
                st.CreateQuery().Where(x => x.DateDeleted == null),
                new PullOptions()
                {
                    Parameters =
                    new Dictionary<string, string>() { { "ResetAllRelSN", "true" } }
                });
        }
    }
}

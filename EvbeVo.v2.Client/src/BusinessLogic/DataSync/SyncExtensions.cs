using EvbeVo.v2.Shared.Common.Models;
using EvbeVo.v2.Client.BusinessLogic.Interfaces;
using EvbeVo.v2.Client.Localization;
using EvbeVo.v2.Client.Extensions.Helper;
using EvbeVo.v2.Client.Domain.Services.MobileService.SQLiteStore;
using Caliburn.Micro;
using Microsoft.WindowsAzure.MobileServices;
using Microsoft.WindowsAzure.MobileServices.Sync;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

namespace EvbeVo.v2.Client.BusinessLogic.DataSync
{
    /// <summary>
    /// Allow embed sync code to any class that are implement IMobileServiceSyncTable<T>
    /// </summary>
    internal static class SyncExtensions
    {
        internal static Task SyncTableAsync<T>(this IMobileServiceSyncTable<T> table,  CancellationToken token = default(CancellationToken))
        {
            IoC.Get<IAPKLogger>().WriteDebug(string.Format(AppResources.ABOUT_TO_FETCH_CHANGED_X_FOR_X_X, typeof(T).Name, string.Empty, string.Empty), "SyncTableAsync");
            return SyncTableAsync<T>(table, table.CreateQuery(), token);
        }

        internal static Task SyncTableAsync<T>(this MobileServiceClient Client,  CancellationToken token = default(CancellationToken))
        {
            IoC.Get<IAPKLogger>().WriteDebug(string.Format(AppResources.ABOUT_TO_FETCH_CHANGED_X_FOR_X_X, typeof(T).Name, string.Empty, string.Empty), "SyncTableAsync");
            return SyncTableAsync<T>(Client.GetSyncTable<T>(), Client.GetSyncTable<T>().CreateQuery(), token);
        }

        /// <summary>
        /// Pulls the records matching the query into the local sync table, using an incremental query id
        /// built from the table name (or its Table attribute) and an optional suffix.
        /// </summary>
        /// <typeparam name="T">The entity type of the table</typeparam>
        /// <param name="table">The <see cref="IMobileServiceSyncTable{T}"/> to fill</param>
        /// <param name="getQuery">the query want to get from server</param>
        /// <param name="token">The <see cref="CancellationToken"/></param>
        /// <param name="queryIdSuffix">QueryId suffix, appended to the table name with an underscore</param>
        /// <param name="cleanQuery">if set, the local data matching this query is purged before the pull</param>
        /// <returns></returns>
        internal static async Task SyncTableAsync<T>(this IMobileServiceSyncTable<T> table, IMobileServiceTableQuery<T> getQuery, CancellationToken token, string queryIdSuffix = null, IMobileServiceTableQuery<T> cleanQuery = null)
        {
            string queryId = typeof(T).Name;

            var tableAttr = typeof(T).GetCustomAttribute(typeof(System.ComponentModel.DataAnnotations.Schema.TableAttribute)) as System.ComponentModel.DataAnnotations.Schema.TableAttribute;
            if (tableAttr != null)
            {
                queryId = tableAttr.Name;
            }

            if (queryIdSuffix != null)
            {
                queryId = $"{queryId}_{queryIdSuffix}";
            }
           
            try
            {
                if (cleanQuery != null)
                {
                    //This clear local data which not exist on server.
                    //You should clean data if you have done any change to the server filter.
                    await table.PurgeAsync(queryId, cleanQuery, token);
                }
                await table.PullAsync(queryId, getQuery, false, token, new PullOptions { MaxPageSize = 4999 });
            }
            catch (Exception ex)
            {
                ex.Data.Add("TableName", typeof(T).Name);
                ex.Data.Add("queryIdSuffix", queryIdSuffix);
                ex.Data.Add("getQuery", getQuery?.Query?.Expression?.ToString());
                IoC.Get<IAPKLogger>().WriteError(ex, memberName:"SyncTableAsync");
                throw;
            }
        }

        /// <summary>
        /// Pulls the records matching the condition; the query id is the table name with an optional suffix.
        /// </summary>
        internal static Task SyncTableAsync<T>(this IMobileServiceSyncTable<T> table, Expression<Func<T, bool>> whereQuery, CancellationToken token, string queryIdSuffix = null)
        {
            return SyncTableAsync<T>(table, table.Where(whereQuery), token, queryIdSuffix);
        }

        internal static Task CustomSyncTableAsync<T>(this IMobileServiceSyncTable<T> table, Expression<Func<T, bool>> getQuery, MobileServiceClient Client, PdaMobileServiceSQLiteStore Store, CancellationToken token = default(CancellationToken), IMobileServiceTableQuery<T> cleanQuery = null, bool overrideDateFilter = false) where T : PdaEntity
        {
            return CustomSyncTableAsync(table, WhereBuilder.ToSql<T>(getQuery), Client, Store, token, cleanQuery, overrideDateFilter);
        }

        /// <summary>
        /// Fetches the rows matching the where clause through the "CustomTable" api and upserts them into the local store.
        /// Unless the clause already filters on UpdatedAt or the date filter is overridden, only rows newer than
        /// the newest local record are requested.
        /// </summary>
        /// <typeparam name="T">The entity type of the table</typeparam>
        /// <param name="table">The <see cref="IMobileServiceSyncTable{T}"/> to fill</param>
        /// <param name="whereClause">the server side filter</param>
        /// <param name="token">The <see cref="CancellationToken"/></param>
        /// <param name="cleanQuery">if set, the local data matching this query is purged before the request</param>
        /// <param name="overrideDateFilter">if true, no UpdatedAt filter is added</param>
        /// <returns></returns>
        internal static async Task CustomSyncTableAsync<T>(this IMobileServiceSyncTable<T> table, string whereClause, MobileServiceClient Client, PdaMobileServiceSQLiteStore Store, CancellationToken token = default(CancellationToken), IMobileServiceTableQuery<T> cleanQuery = null, bool overrideDateFilter = false) where T : PdaEntity
        {
            try
            {
                
                if (cleanQuery != null)
                {
                    //This clear local data which not exist on server.
                    //You should clean data if you have done any change to the server filter.
                    await table.PurgeAsync(cleanQuery);
                }

                if (!whereClause.Contains("UpdatedAt") && overrideDateFilter == false)
                {
                    var newestRecord = (await table.OrderByDescending(x => x.UpdatedAt).Take(1).ToEnumerableAsync()).LastOrDefault();
                    if (newestRecord != null)
                    {
                        if (newestRecord.UpdatedAt != null)
                        {
                            whereClause = whereClause + $" AND UpdatedAt > '{newestRecord.UpdatedAt?.ToString("u")}'";
                        }
                    }
                }

                var dic = JToken.FromObject(new { tableName = table.TableName, whereClause = whereClause });
                var result = await Client.InvokeApiAsync("CustomTable", dic, token);
                var items = result.Values<JObject>().Where(x => x != null).ToList();
                await Store.UpsertAsync(table.TableName, items, true);
            }
            catch (Exception ex)
            {
                IoC.Get<IAPKLogger>().WriteError(ex, memberName:"CustomSyncTableAsync");
                throw;
            }
        }

        /// <summary>
        /// Removes the local data that matches the condition. The query id is the table name with an optional suffix.
        /// </summary>
        internal static Task PurgeAsync<T>(this IMobileServiceSyncTable<T> table,
            Expression<Func<T, bool>> whereQuery,
            CancellationToken token = default(CancellationToken), string queryIdSuffix = null) where T : IPdaEntity
        {
            var queryId = typeof(T).Name;
            if(queryIdSuffix != null)
            {
                queryId = $"{queryId}_{queryIdSuffix}";
            }
            return table.PurgeAsync(queryId, table.Where(whereQuery), token);
        }

        /// <summary>
        /// Queries the server through the "CustomTable" api and returns the rows without storing them locally.
        /// </summary>
        internal static Task<List<T>> CustomTableAsync<T>(this IMobileServiceSyncTable<T> table, MobileServiceClient Client, CancellationToken token, Expression<Func<T, bool>> getQuery) where T : PdaEntity
        {
            return CustomTableAsync<T>(table, WhereBuilder.ToSql<T>(getQuery), Client, token);       
        }

        /// <summary>
        /// Queries the server through the "CustomTable" api and returns the rows without storing them locally.
        /// </summary>
        internal static async Task<List<T>> CustomTableAsync<T>(this IMobileServiceSyncTable<T> table, string whereClause, MobileServiceClient Client, CancellationToken token) where T : PdaEntity
        {
            var dic = JToken.FromObject(new { tableName = table.TableName, whereClause = whereClause });
            var result = await Client.InvokeApiAsync("CustomTable", dic, token);
            return result.Values<JObject>().Select(x => x.ToObject<T>()).ToList();
        }
    }
}

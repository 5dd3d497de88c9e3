// Stand-in for Microsoft.Azure.Mobile.Client (not served by any registry here): the offline sync
// context. Local changes are queued in the store's __operations table; a push hands them, oldest
// first, to the sync handler and takes the server's copy it gives back into the local table.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.WindowsAzure.MobileServices.SQLiteStore;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Microsoft.WindowsAzure.MobileServices.Sync
{
    public interface IMobileServiceSyncContext
    {
        bool IsInitialized { get; }

        /// <summary>
        /// The number of local changes not yet pushed.
        /// </summary>
        long PendingOperations { get; }

        Task InitializeAsync(MobileServiceSQLiteStore store, IMobileServiceSyncHandler handler, StoreTrackingOptions trackingOptions);

        Task PushAsync(CancellationToken cancellationToken = default);

        /// <summary>
        /// With cancelAndDiscardFailed, an operation the server refuses leaves the queue (its local
        /// row stays as it is) instead of failing the push.
        /// </summary>
        Task PushAsync(bool cancelAndDiscardFailed);
    }

    internal class MobileServiceSyncContext : IMobileServiceSyncContext
    {
        private const string cOperations = MobileServiceSQLiteStore.OperationsTableName;
        private readonly MobileServiceClient mClient;
        private readonly object mQueueLock = new object();
        private IMobileServiceSyncHandler mHandler;
        private bool mPushing;

        public MobileServiceSyncContext(MobileServiceClient client)
        {
            mClient = client;
        }

        public bool IsInitialized { get; private set; }

        public StoreTrackingOptions TrackingOptions { get; private set; }

        internal MobileServiceSQLiteStore Store { get; private set; }

        public long PendingOperations => IsInitialized ? Query($"SELECT COUNT(*) AS n FROM {cOperations}", null).First().Value<long>("n") : 0;

        public async Task InitializeAsync(MobileServiceSQLiteStore store, IMobileServiceSyncHandler handler, StoreTrackingOptions trackingOptions)
        {
            Store = store;
            mHandler = handler;
            TrackingOptions = trackingOptions;
            await store.InitializeAsync();
            IsInitialized = true;
        }

        internal MobileServiceSQLiteStore EnsureStore()
        {
            return IsInitialized ? Store : throw new InvalidOperationException("SyncContext is not yet initialized.");
        }

        private IList<JObject> Query(string sql, IDictionary<string, object> parameters)
        {
            return EnsureStore().ExecuteQueryAsync(cOperations, sql, parameters).Result;
        }

        /// <summary>
        /// Queues a local change. One operation is kept per item: an insert stays an insert when
        /// the item is updated, and goes when it is deleted before it was pushed; an update
        /// followed by a delete becomes the delete.
        /// </summary>
        internal void Enqueue(string tableName, MobileServiceTableOperationKind kind, string itemId, JObject item)
        {
            var store = EnsureStore();
            lock (mQueueLock)
            {
                var key = new Dictionary<string, object> { { "@table", tableName }, { "@item", itemId } };
                var existing = Query($"SELECT * FROM {cOperations} WHERE tableName = @table COLLATE NOCASE AND itemId = @item COLLATE NOCASE", key).FirstOrDefault();
                var itemText = item?.ToString(Formatting.None);
                if (existing == null)
                {
                    var sequence = Query($"SELECT IFNULL(MAX(sequence), 0) + 1 AS n FROM {cOperations}", null).First().Value<long>("n");
                    store.ExecuteNonQuery($"INSERT INTO {cOperations} (id, kind, state, tableName, itemId, item, createdAt, sequence, version) VALUES (@id, @kind, @state, @table, @item, @value, @createdAt, @sequence, 1)",
                        new Dictionary<string, object>
                        {
                            { "@id", Guid.NewGuid().ToString() }, { "@kind", (long)kind }, { "@state", (long)MobileServiceTableOperationState.Pending },
                            { "@table", tableName }, { "@item", itemId }, { "@value", itemText },
                            { "@createdAt", DateTime.UtcNow.ToString("o", CultureInfo.InvariantCulture) }, { "@sequence", sequence },
                        });
                    return;
                }

                var queued = (MobileServiceTableOperationKind)existing.Value<long>("kind");
                var id = new Dictionary<string, object> { { "@id", existing.Value<string>("id") }, { "@value", itemText } };
                if (queued == MobileServiceTableOperationKind.Insert && kind == MobileServiceTableOperationKind.Delete)
                {
                    store.ExecuteNonQuery($"DELETE FROM {cOperations} WHERE id = @id", id);
                    return;
                }

                // In this stub, a new change to an item whose delete is already queued turns into
                // an update, and a second insert stays an insert. The library refuses both and
                // throws InvalidOperationException, because an insert or delete for that item is
                // already in the queue.
                var merged = queued == MobileServiceTableOperationKind.Insert ? queued
                    : kind == MobileServiceTableOperationKind.Delete ? kind
                    : MobileServiceTableOperationKind.Update;
                id.Add("@kind", (long)merged);
                store.ExecuteNonQuery($"UPDATE {cOperations} SET kind = @kind, item = @value, state = 0, version = version + 1 WHERE id = @id", id);
            }
        }

        internal bool HasPendingOperations(string tableName)
        {
            return Query($"SELECT COUNT(*) AS n FROM {cOperations} WHERE tableName = @table COLLATE NOCASE", new Dictionary<string, object> { { "@table", tableName } }).First().Value<long>("n") > 0;
        }

        internal HashSet<string> PendingItemIds(string tableName)
        {
            return new HashSet<string>(Query($"SELECT itemId FROM {cOperations} WHERE tableName = @table COLLATE NOCASE", new Dictionary<string, object> { { "@table", tableName } })
                .Select(r => r.Value<string>("itemId")), StringComparer.OrdinalIgnoreCase);
        }

        internal void DiscardOperations(string tableName)
        {
            EnsureStore().ExecuteNonQuery($"DELETE FROM {cOperations} WHERE tableName = @table COLLATE NOCASE", new Dictionary<string, object> { { "@table", tableName } });
        }

        public Task PushAsync(CancellationToken cancellationToken = default) => PushAsync(null, cancellationToken);

        public Task PushAsync(bool cancelAndDiscardFailed) => PushAsync(null, CancellationToken.None, cancelAndDiscardFailed);

        /// <summary>
        /// Pushes the queued operations (of one table, when given). A push asked for while one
        /// runs returns at once: the running push works through the queue.
        /// </summary>
        internal async Task PushAsync(string tableName, CancellationToken cancellationToken, bool discardFailed = false)
        {
            var store = EnsureStore();
            lock (mQueueLock)
            {
                if (mPushing)
                {
                    return;
                }

                mPushing = true;
            }

            try
            {
                var errors = new List<MobileServiceTableOperationError>();
                var status = MobileServicePushStatus.Complete;
                var filter = tableName == null ? string.Empty : " WHERE tableName = @table COLLATE NOCASE";
                var queued = Query($"SELECT * FROM {cOperations}{filter} ORDER BY sequence", new Dictionary<string, object> { { "@table", tableName } });
                foreach (var row in queued)
                {
                    if (cancellationToken.IsCancellationRequested)
                    {
                        status = MobileServicePushStatus.CancelledByToken;
                        break;
                    }

                    var operation = ToOperation(store, row);
                    var id = new Dictionary<string, object> { { "@id", row.Value<string>("id") }, { "@version", row.Value<long>("version") } };
                    store.ExecuteNonQuery($"UPDATE {cOperations} SET state = 1 WHERE id = @id", id);
                    try
                    {
                        var result = await mHandler.ExecuteTableOperationAsync(operation);
                        if (result != null && operation.Kind != MobileServiceTableOperationKind.Delete)
                        {
                            await store.UpsertAsync(operation.Table.TableName, new[] { result }, true);
                        }

                        // An operation changed while it was pushed stays queued for the next push.
                        store.ExecuteNonQuery($"DELETE FROM {cOperations} WHERE id = @id AND version = @version", id);
                    }
                    catch (Exception ex)
                    {
                        var invalid = ex as MobileServiceInvalidOperationException;
                        if (discardFailed && !(ex is HttpRequestException) && invalid?.Response?.StatusCode != HttpStatusCode.Unauthorized)
                        {
                            store.ExecuteNonQuery($"DELETE FROM {cOperations} WHERE id = @id", id);
                            continue;
                        }

                        store.ExecuteNonQuery($"UPDATE {cOperations} SET state = 2 WHERE id = @id", id);
                        errors.Add(new MobileServiceTableOperationError(operation.Kind, operation.Table.TableName, operation.Item, invalid?.Response?.StatusCode,
                            invalid?.Response == null ? null : await invalid.Response.Content.ReadAsStringAsync(), ex));
                        if (ex is HttpRequestException)
                        {
                            status = MobileServicePushStatus.CancelledByNetworkError;
                            break;
                        }

                        if (invalid?.Response?.StatusCode == HttpStatusCode.Unauthorized)
                        {
                            status = MobileServicePushStatus.CancelledByAuthenticationError;
                            break;
                        }
                    }
                }

                var pushResult = new MobileServicePushCompletionResult(status, errors);
                await mHandler.OnPushCompleteAsync(pushResult);
                if (status != MobileServicePushStatus.Complete || errors.Count > 0)
                {
                    throw new MobileServicePushFailedException(pushResult, errors.FirstOrDefault()?.Error);
                }
            }
            finally
            {
                lock (mQueueLock)
                {
                    mPushing = false;
                }
            }
        }

        private MobileServiceTableOperation ToOperation(MobileServiceSQLiteStore store, JObject row)
        {
            var kind = (MobileServiceTableOperationKind)row.Value<long>("kind");
            var tableName = row.Value<string>("tableName");
            var itemId = row.Value<string>("itemId");
            var queuedItem = row.Value<string>("item");
            var item = kind == MobileServiceTableOperationKind.Delete ? null : store.Lookup(tableName, itemId);
            item = item ?? (queuedItem == null ? new JObject { { MobileServiceSystemColumns.Id, itemId } } : JObject.Parse(queuedItem));
            return new MobileServiceTableOperation(kind, (MobileServiceTableOperationState)row.Value<long>("state"), itemId, item, mClient.GetTable(tableName));
        }

        /// <summary>
        /// The newest updatedAt pulled so far for a query id, kept in the store's __config table.
        /// </summary>
        internal DateTimeOffset? GetDeltaToken(string tableName, string queryId)
        {
            var row = EnsureStore().ExecuteQueryAsync(MobileServiceSQLiteStore.ConfigTableName, $"SELECT value FROM {MobileServiceSQLiteStore.ConfigTableName} WHERE id = @id",
                new Dictionary<string, object> { { "@id", DeltaKey(tableName, queryId) } }).Result.FirstOrDefault();
            return row == null ? (DateTimeOffset?)null : DateTimeOffset.Parse(row.Value<string>("value"), CultureInfo.InvariantCulture);
        }

        internal void SetDeltaToken(string tableName, string queryId, DateTimeOffset value)
        {
            EnsureStore().ExecuteNonQuery($"INSERT INTO {MobileServiceSQLiteStore.ConfigTableName} (id, value) VALUES (@id, @value) ON CONFLICT(id) DO UPDATE SET value = @value",
                new Dictionary<string, object> { { "@id", DeltaKey(tableName, queryId) }, { "@value", value.ToString("o", CultureInfo.InvariantCulture) } });
        }

        internal void ResetDeltaToken(string tableName, string queryId)
        {
            EnsureStore().ExecuteNonQuery($"DELETE FROM {MobileServiceSQLiteStore.ConfigTableName} WHERE id = @id", new Dictionary<string, object> { { "@id", DeltaKey(tableName, queryId) } });
        }

        private static string DeltaKey(string tableName, string queryId) => $"deltaToken|{tableName}|{queryId}";
    }
}

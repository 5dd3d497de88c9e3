// Stand-in for Microsoft.Azure.Mobile.Client (not served by any registry here): offline sync
// tables. Reads and queries run over the rows of the local store; writes change the local row and
// queue the change for the next push; a pull fetches the table's changed rows from the server and
// keeps those the query selects.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.WindowsAzure.MobileServices.SQLiteStore;
using Newtonsoft.Json.Linq;

namespace Microsoft.WindowsAzure.MobileServices.Sync
{
    public interface IMobileServiceSyncTable
    {
        string TableName { get; }

        MobileServiceClient MobileServiceClient { get; }

        Task<JObject> InsertAsync(JObject instance);

        Task UpdateAsync(JObject instance);

        Task DeleteAsync(JObject instance);

        /// <summary>
        /// Runs the SQL (a SELECT on the local store) and gives back its rows.
        /// </summary>
        Task<JToken> ReadAsync(string query);

        /// <summary>
        /// Removes local rows without queuing anything: with an empty query every row of the
        /// table, else the row whose id the query holds. Pending operations of the table are an
        /// error, unless force discards them. The query id's pull position is forgotten.
        /// </summary>
        Task PurgeAsync(string queryId, string query, bool force, CancellationToken cancellationToken);

        Task PurgeAsync(string query);
    }

    public interface IMobileServiceSyncTable<T> : IMobileServiceSyncTable
    {
        IMobileServiceTableQuery<T> CreateQuery();

        Task<T> LookupAsync(string id);

        Task<IEnumerable<T>> ReadAsync();

        Task UpdateAsync(T instance);

        Task PullAsync(string queryId, IMobileServiceTableQuery<T> query, bool pushOtherTables, CancellationToken cancellationToken, PullOptions pullOptions);

        Task PurgeAsync(string queryId, IMobileServiceTableQuery<T> query, CancellationToken cancellationToken);

        Task PurgeAsync(string queryId, IMobileServiceTableQuery<T> query, bool force, CancellationToken cancellationToken);

        Task PurgeAsync(IMobileServiceTableQuery<T> query);

        IMobileServiceTableQuery<T> Where(Expression<Func<T, bool>> predicate);

        IMobileServiceTableQuery<U> Select<U>(Expression<Func<T, U>> selector);

        IMobileServiceTableQuery<T> OrderBy<TKey>(Expression<Func<T, TKey>> keySelector);

        IMobileServiceTableQuery<T> OrderByDescending<TKey>(Expression<Func<T, TKey>> keySelector);

        IMobileServiceTableQuery<T> Skip(int count);

        IMobileServiceTableQuery<T> Take(int count);

        Task<IEnumerable<T>> ToEnumerableAsync();

        Task<List<T>> ToListAsync();
    }

    internal class MobileServiceSyncTable : IMobileServiceSyncTable
    {
        public MobileServiceSyncTable(string tableName, MobileServiceClient client)
        {
            TableName = tableName;
            MobileServiceClient = client;
        }

        public string TableName { get; }

        public MobileServiceClient MobileServiceClient { get; }

        internal MobileServiceSyncContext Context => (MobileServiceSyncContext)MobileServiceClient.SyncContext;

        internal MobileServiceSQLiteStore Store => Context.EnsureStore();

        public async Task<JObject> InsertAsync(JObject instance)
        {
            if (instance.Properties().All(p => !p.Name.Equals(MobileServiceSystemColumns.Id, StringComparison.OrdinalIgnoreCase)))
            {
                instance[MobileServiceSystemColumns.Id] = Guid.NewGuid().ToString().ToUpperInvariant();
            }

            await WriteAsync(instance, MobileServiceTableOperationKind.Insert);
            return instance;
        }

        public Task UpdateAsync(JObject instance) => WriteAsync(instance, MobileServiceTableOperationKind.Update);

        public Task DeleteAsync(JObject instance) => WriteAsync(instance, MobileServiceTableOperationKind.Delete);

        private async Task WriteAsync(JObject instance, MobileServiceTableOperationKind kind)
        {
            var id = MobileServiceTable.GetId(instance);
            var store = Store;
            JObject stored;
            if (kind == MobileServiceTableOperationKind.Delete)
            {
                stored = store.Lookup(TableName, id) ?? instance;
                store.Delete(TableName, new[] { id });
            }
            else
            {
                await store.UpsertAsync(TableName, new[] { instance }, true);
                stored = store.Lookup(TableName, id);
            }

            Context.Enqueue(TableName, kind, id, stored);
        }

        public Task<JToken> ReadAsync(string query)
        {
            // This stub runs the string as SQL against the local store. The library takes an OData
            // query string here instead.
            return Task.FromResult<JToken>(new JArray(Store.ExecuteQueryAsync(TableName, query, null).Result));
        }

        public Task PurgeAsync(string query) => PurgeAsync(null, query, false, CancellationToken.None);

        public Task PurgeAsync(string queryId, string query, bool force, CancellationToken cancellationToken)
        {
            // This stub takes a non-empty query to be the id of one row to purge. The library
            // treats the string as an OData query over the local table.
            var ids = string.IsNullOrEmpty(query) ? Store.ReadAll(TableName).Select(r => r.Value<string>(MobileServiceSystemColumns.Id)) : new[] { query };
            Purge(queryId, ids.ToList(), force);
            return Task.CompletedTask;
        }

        protected void Purge(string queryId, IList<string> ids, bool force)
        {
            if (Context.HasPendingOperations(TableName))
            {
                if (!force)
                {
                    throw new InvalidOperationException("The table cannot be purged because it has pending operations.");
                }

                Context.DiscardOperations(TableName);
            }

            Store.Delete(TableName, ids);
            if (queryId != null)
            {
                Context.ResetDeltaToken(TableName, queryId);
            }
        }
    }

    internal class MobileServiceSyncTable<T> : MobileServiceSyncTable, IMobileServiceSyncTable<T>
    {
        public MobileServiceSyncTable(string tableName, MobileServiceClient client) : base(tableName, client)
        {
        }

        /// <summary>
        /// The local rows with their entity objects, so that a query's result leads back to rows.
        /// </summary>
        private List<KeyValuePair<T, JObject>> Deserialize(IEnumerable<JObject> rows)
        {
            var serializer = MobileServiceClient.Serializer;
            return rows.Select(r => new KeyValuePair<T, JObject>(r.ToObject<T>(serializer), r)).ToList();
        }

        public IMobileServiceTableQuery<T> CreateQuery()
        {
            var root = QueryRoot.For<T>(() => Task.FromResult(Deserialize(Store.ReadAll(TableName)).Select(p => p.Key)));
            return new MobileServiceTableQuery<T>(root, (IQueryable<T>)root.Placeholder);
        }

        /// <summary>
        /// The rows the query's expression selects out of the given ones.
        /// </summary>
        private static List<JObject> Select(IMobileServiceTableQuery<T> query, List<KeyValuePair<T, JObject>> rows)
        {
            var byItem = new Dictionary<object, JObject>(ReferenceEqualityComparer.Instance);
            foreach (var row in rows)
            {
                byItem[row.Key] = row.Value;
            }

            return ((MobileServiceTableQuery<T>)query).Evaluate(rows.Select(r => r.Key).ToList().AsQueryable())
                .AsEnumerable().Select(item => byItem[item]).ToList();
        }

        public Task<T> LookupAsync(string id)
        {
            var row = Store.Lookup(TableName, id);
            return Task.FromResult(row == null ? default : row.ToObject<T>(MobileServiceClient.Serializer));
        }

        public Task<IEnumerable<T>> ReadAsync() => ToEnumerableAsync();

        public Task UpdateAsync(T instance) => UpdateAsync(JObject.FromObject(instance, MobileServiceClient.Serializer));

        /// <summary>
        /// Pushes this table's pending changes first (all tables' with pushOtherTables), then reads
        /// the server rows changed since the query id's last pull (all rows without a query id):
        /// deleted ones leave the local table, the others are stored when the query selects them
        /// and no local change of theirs is still pending.
        /// </summary>
        public async Task PullAsync(string queryId, IMobileServiceTableQuery<T> query, bool pushOtherTables, CancellationToken cancellationToken, PullOptions pullOptions)
        {
            var context = Context;
            var store = Store;
            if (pushOtherTables ? context.PendingOperations > 0 : context.HasPendingOperations(TableName))
            {
                await context.PushAsync(pushOtherTables ? null : TableName, cancellationToken);
            }

            var since = queryId == null ? null : context.GetDeltaToken(TableName, queryId);
            var serverTable = (MobileServiceTable)MobileServiceClient.GetTable(TableName);
            // This stub fetches every row of the table changed since the last pull and applies the
            // query to them locally. The library sends the query's filter to the server, so only
            // matching rows are fetched.
            var rows = await serverTable.ReadRowsAsync(since ?? DateTimeOffset.MinValue, (pullOptions ?? new PullOptions()).MaxPageSize, cancellationToken);

            var pending = context.PendingItemIds(TableName);
            var deleted = rows.Where(r => r.Value<bool?>(MobileServiceSystemColumns.Deleted) == true).ToList();
            store.Delete(TableName, deleted.Select(MobileServiceTable.GetId).Where(id => !pending.Contains(id)).ToList());

            var live = rows.Except(deleted).Where(r => !pending.Contains(MobileServiceTable.GetId(r)));
            await store.UpsertAsync(TableName, Select(query ?? CreateQuery(), Deserialize(live)), true);

            var newest = rows.Select(r => r[MobileServiceSystemColumns.UpdatedAt]).Where(v => v != null && v.Type != JTokenType.Null)
                .Select(v => v.ToObject<DateTimeOffset>()).DefaultIfEmpty().Max();
            if (queryId != null && rows.Count > 0 && newest > (since ?? DateTimeOffset.MinValue))
            {
                context.SetDeltaToken(TableName, queryId, newest);
            }
        }

        public Task PurgeAsync(IMobileServiceTableQuery<T> query) => PurgeAsync(null, query, false, CancellationToken.None);

        public Task PurgeAsync(string queryId, IMobileServiceTableQuery<T> query, CancellationToken cancellationToken) => PurgeAsync(queryId, query, false, cancellationToken);

        public Task PurgeAsync(string queryId, IMobileServiceTableQuery<T> query, bool force, CancellationToken cancellationToken)
        {
            var ids = Select(query, Deserialize(Store.ReadAll(TableName))).Select(r => r.Value<string>(MobileServiceSystemColumns.Id)).ToList();
            Purge(queryId, ids, force);
            return Task.CompletedTask;
        }

        public IMobileServiceTableQuery<T> Where(Expression<Func<T, bool>> predicate) => CreateQuery().Where(predicate);

        public IMobileServiceTableQuery<U> Select<U>(Expression<Func<T, U>> selector) => CreateQuery().Select(selector);

        public IMobileServiceTableQuery<T> OrderBy<TKey>(Expression<Func<T, TKey>> keySelector) => CreateQuery().OrderBy(keySelector);

        public IMobileServiceTableQuery<T> OrderByDescending<TKey>(Expression<Func<T, TKey>> keySelector) => CreateQuery().OrderByDescending(keySelector);

        public IMobileServiceTableQuery<T> Skip(int count) => CreateQuery().Skip(count);

        public IMobileServiceTableQuery<T> Take(int count) => CreateQuery().Take(count);

        public Task<IEnumerable<T>> ToEnumerableAsync() => CreateQuery().ToEnumerableAsync();

        public Task<List<T>> ToListAsync() => CreateQuery().ToListAsync();
    }
}

// Stand-in for Microsoft.Azure.Mobile.Client (not served by any registry here): online tables.
// Every call is a request to the server's /tables/{table} routes (see PROTOCOL.md); a query reads
// the table's rows from the server and is evaluated over them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace Microsoft.WindowsAzure.MobileServices
{
    public interface IMobileServiceTable
    {
        string TableName { get; }

        MobileServiceClient MobileServiceClient { get; }

        Task<JToken> InsertAsync(JObject instance);

        Task<JToken> UpdateAsync(JObject instance);

        Task<JToken> DeleteAsync(JObject instance);
    }

    public interface IMobileServiceTable<T> : IMobileServiceTable
    {
        IMobileServiceTableQuery<T> CreateQuery();

        Task<T> LookupAsync(string id);

        IMobileServiceTableQuery<T> Where(Expression<Func<T, bool>> predicate);

        IMobileServiceTableQuery<U> Select<U>(Expression<Func<T, U>> selector);

        IMobileServiceTableQuery<T> OrderBy<TKey>(Expression<Func<T, TKey>> keySelector);

        IMobileServiceTableQuery<T> OrderByDescending<TKey>(Expression<Func<T, TKey>> keySelector);

        IMobileServiceTableQuery<T> Skip(int count);

        IMobileServiceTableQuery<T> Take(int count);

        IMobileServiceTableQuery<T> IncludeTotalCount();

        Task<IEnumerable<T>> ToEnumerableAsync();

        Task<List<T>> ToListAsync();
    }

    internal class MobileServiceTable : IMobileServiceTable
    {
        private const int cPageSize = 1000;

        public MobileServiceTable(string tableName, MobileServiceClient client)
        {
            TableName = tableName;
            MobileServiceClient = client;
        }

        public string TableName { get; }

        public MobileServiceClient MobileServiceClient { get; }

        private string TablePath => "tables/" + Uri.EscapeDataString(TableName);

        private string ItemPath(JObject instance) => TablePath + "/" + Uri.EscapeDataString(GetId(instance));

        public Task<JToken> InsertAsync(JObject instance) => MobileServiceClient.SendJsonAsync(HttpMethod.Post, TablePath, instance, CancellationToken.None);

        public Task<JToken> UpdateAsync(JObject instance) => MobileServiceClient.SendJsonAsync(HttpMethod.Patch, ItemPath(instance), instance, CancellationToken.None);

        public Task<JToken> DeleteAsync(JObject instance) => MobileServiceClient.SendJsonAsync(HttpMethod.Delete, ItemPath(instance), null, CancellationToken.None);

        internal async Task<JObject> LookupAsync(string id)
        {
            return (JObject)await MobileServiceClient.SendJsonAsync(HttpMethod.Get, TablePath + "/" + Uri.EscapeDataString(id), null, CancellationToken.None);
        }

        /// <summary>
        /// Reads the table page by page. With updatedSince, rows changed after that moment,
        /// deleted ones included; without it, the rows not deleted.
        /// </summary>
        internal async Task<List<JObject>> ReadRowsAsync(DateTimeOffset? updatedSince, int pageSize, CancellationToken cancellationToken)
        {
            var rows = new List<JObject>();
            while (true)
            {
                var parameters = new Dictionary<string, string>
                {
                    { "skip", rows.Count.ToString() },
                    { "take", pageSize.ToString() },
                };
                if (updatedSince.HasValue)
                {
                    parameters.Add("updatedAt", updatedSince.Value.UtcDateTime.ToString("o"));
                }

                var page = (JArray)await MobileServiceClient.SendJsonAsync(HttpMethod.Get, MobileServiceClient.AddQuery(TablePath, parameters), null, cancellationToken);
                rows.AddRange(page.OfType<JObject>());
                if (page.Count < pageSize)
                {
                    return rows;
                }
            }
        }

        internal Task<List<JObject>> ReadRowsAsync() => ReadRowsAsync(null, cPageSize, CancellationToken.None);

        internal static string GetId(JObject instance)
        {
            var id = instance.Properties().FirstOrDefault(p => p.Name.Equals(MobileServiceSystemColumns.Id, StringComparison.OrdinalIgnoreCase))?.Value;
            if (id == null || id.Type == JTokenType.Null)
            {
                throw new ArgumentException("The item has no id.", nameof(instance));
            }

            return id.ToString();
        }
    }

    internal class MobileServiceTable<T> : MobileServiceTable, IMobileServiceTable<T>
    {
        public MobileServiceTable(string tableName, MobileServiceClient client) : base(tableName, client)
        {
        }

        public IMobileServiceTableQuery<T> CreateQuery()
        {
            // The table's rows are all loaded, page by page, and the query's filter, order and
            // paging then run over them in memory. The library's table query instead becomes an
            // OData request, so the server does the filtering, ordering and paging.
            var root = QueryRoot.For<T>(async () => (await ReadRowsAsync()).Select(r => r.ToObject<T>(MobileServiceClient.Serializer)));
            return new MobileServiceTableQuery<T>(root, (IQueryable<T>)root.Placeholder);
        }

        public async Task<T> LookupAsync(string id)
        {
            var item = await base.LookupAsync(id);
            return item == null ? default : item.ToObject<T>(MobileServiceClient.Serializer);
        }

        public IMobileServiceTableQuery<T> Where(Expression<Func<T, bool>> predicate) => CreateQuery().Where(predicate);

        public IMobileServiceTableQuery<U> Select<U>(Expression<Func<T, U>> selector) => CreateQuery().Select(selector);

        public IMobileServiceTableQuery<T> OrderBy<TKey>(Expression<Func<T, TKey>> keySelector) => CreateQuery().OrderBy(keySelector);

        public IMobileServiceTableQuery<T> OrderByDescending<TKey>(Expression<Func<T, TKey>> keySelector) => CreateQuery().OrderByDescending(keySelector);

        public IMobileServiceTableQuery<T> Skip(int count) => CreateQuery().Skip(count);

        public IMobileServiceTableQuery<T> Take(int count) => CreateQuery().Take(count);

        public IMobileServiceTableQuery<T> IncludeTotalCount() => CreateQuery().IncludeTotalCount();

        public Task<IEnumerable<T>> ToEnumerableAsync() => CreateQuery().ToEnumerableAsync();

        public Task<List<T>> ToListAsync() => CreateQuery().ToListAsync();
    }
}

/*
 * Wraps an offline sync table. Writes go through ConvertToJObject, which renames and recases the
 * id, while reads and queries go straight to the sync table's typed LINQ queries against the local
 * store.
 */
namespace EvbeVo.v2.Client.Domain.Services.MobileService.Table
{
    using EvbeVo.v2.Client.Interfaces.MobileService;
    using EvbeVo.v2.Shared.Common.Models;
    using Microsoft.WindowsAzure.MobileServices;
    using Microsoft.WindowsAzure.MobileServices.Sync;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using System;
    using System.Collections.Generic;
    using System.Linq.Expressions;
    using System.Threading.Tasks;

    public class LocalMobileServiceTable<T> : PdaMobileServiceTable<T>, IPdaMobileServiceTable<T>
        where T : IPdaEntity
    {
        private readonly IMobileServiceSyncTable<T> mTable;

        public LocalMobileServiceTable(IMobileServiceSyncTable<T> table, JsonSerializer serializer) : base(serializer)
        {
            mTable = table;
        }

        public IMobileServiceTableQuery<T> CreateQuery() => mTable.CreateQuery();

        /// <summary>
        /// Deletes by the converted object, so its id carries the same key and casing that
        /// InsertAsync stored.
        /// </summary>
        public Task DeleteAsync(T entity) => mTable.DeleteAsync(ConvertToJObject(entity));

        public async Task InsertAsync(T entity)
        {
            var jobj = ConvertToJObject(entity);
            // The sync table receives the untyped object, so the id key and casing come from
            // ConvertToJObject and not from T's own serialization.
            await mTable.InsertAsync(jobj);
            entity = jobj.ToObject<T>();
        }

        /// <summary>
        /// Lookups use the id exactly as given, without the upper or lower casing that the writes
        /// apply.
        /// </summary>
        public Task<T> LookupAsync(string id) => mTable.LookupAsync(id);

        /// <summary>
        /// Where is applied before Select, so the filter sees full T rows and only the projected
        /// values end up in the list.
        /// </summary>
        public Task<List<TResult>> Select<TResult>(Expression<Func<T, bool>> predicate, Expression<Func<T, TResult>> selectClause) => mTable.Where(predicate).Select(selectClause).ToListAsync();

        public Task<List<TResult>> Select<TResult>(Expression<Func<T, TResult>> selectClause) => mTable.Select(selectClause).ToListAsync();

        public Task<IEnumerable<T>> ToEnumerableAsync() => mTable.ToEnumerableAsync();

        public Task<List<T>> ToListAsync() => mTable.ToListAsync();

        public Task UpdateAsync(T entity) => mTable.UpdateAsync(ConvertToJObject(entity));

        public IMobileServiceTableQuery<T> Where(Expression<Func<T, bool>> predicate) => mTable.Where(predicate);
    }
}

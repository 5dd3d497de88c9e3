/*
 * Has the same shape as the local table but sits over a server table. Writes send the id-converted
 * object to the service through the client. Reads and queries become server requests instead of
 * reads from the local store.
 */
namespace EvbeVo.v2.Client.Domain.Services.MobileService.Table
{
    using EvbeVo.v2.Client.Interfaces.MobileService;
    using EvbeVo.v2.Shared.Common.Models;
    using Microsoft.WindowsAzure.MobileServices;
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Threading.Tasks;

    public class OnlinzenbeRixServiceTable<T> : PdaMobileServiceTable<T>, IPdaMobileServiceTable<T>
        where T : IPdaEntity
    {
        private readonly IMobileServiceTable<T> mTable;

        public OnlinzenbeRixServiceTable(IMobileServiceTable<T> table, JsonSerializer serializer) : base(serializer)
        {
            // A null table fails here with an ArgumentException whose message is the parameter
            // name, rather than on the first call.
            mTable = table ?? throw new ArgumentException(nameof(table));
        }

        public IMobileServiceTableQuery<T> CreateQuery() => mTable.CreateQuery();

        public Task DeleteAsync(T entity) => mTable.DeleteAsync(ConvertToJObject(entity));

        /// <summary>
        /// Unlike the local table's insert, the object sent is not read back into an entity.
        /// </summary>
        public Task InsertAsync(T entity) => mTable.InsertAsync(ConvertToJObject(entity));

        public Task<T> LookupAsync(string id) => mTable.LookupAsync(id);

        /// <summary>
        /// The filter and projection are translated into one server query, so only matching rows
        /// and the selected values come back.
        /// </summary>
        public Task<List<TResult>> Select<TResult>(Expression<Func<T, bool>> predicate, Expression<Func<T, TResult>> selectClause) => mTable.Where(predicate).Select(selectClause).ToListAsync();

        public Task<List<TResult>> Select<TResult>(Expression<Func<T, TResult>> selectClause) => mTable.Select(selectClause).ToListAsync();

        public Task<IEnumerable<T>> ToEnumerableAsync() => mTable.ToEnumerableAsync();

        public Task<List<T>> ToListAsync() => mTable.ToListAsync();

        public Task UpdateAsync(T entity) => mTable.UpdateAsync(ConvertToJObject(entity));

        public IMobileServiceTableQuery<T> Where(Expression<Func<T, bool>> predicate) => mTable.Where(predicate);
    }
}

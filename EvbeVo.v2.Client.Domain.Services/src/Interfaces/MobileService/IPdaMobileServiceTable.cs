namespace EvbeVo.v2.Client.Interfaces.MobileService
{
    using EvbeVo.v2.Shared.Common.Models;
    using Microsoft.WindowsAzure.MobileServices;
    using System;
    using System.Collections.Generic;
    using System.Linq.Expressions;
    using System.Threading.Tasks;

    /// <summary>
    /// A table of the local store or of the server, as the local and online clients hand it out.
    /// </summary>
    public interface IPdaMobileServiceTable<T>
        where T : IPdaEntity
    {
        IMobileServiceTableQuery<T> CreateQuery();

        Task DeleteAsync(T entity);

        Task InsertAsync(T entity);

        Task<T> LookupAsync(string id);

        Task<List<TResult>> Select<TResult>(Expression<Func<T, bool>> predicate, Expression<Func<T, TResult>> selectClause);

        Task<List<TResult>> Select<TResult>(Expression<Func<T, TResult>> selectClause);

        Task<IEnumerable<T>> ToEnumerableAsync();

        Task<List<T>> ToListAsync();

        Task UpdateAsync(T entity);

        IMobileServiceTableQuery<T> Where(Expression<Func<T, bool>> predicate);
    }
}

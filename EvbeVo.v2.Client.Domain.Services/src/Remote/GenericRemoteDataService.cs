/*
 * Gives each entity type a create call and a filtered read against the online client's server
 * tables, and RemoteGpsLogService builds on it. Both calls fetch a table from GetTable each time.
 */
namespace EvbeVo.v2.Client.Domain.Services.Remote
{
    using EvbeVo.v2.Client.Domain.Services.Remote.Interfaces;
    using EvbeVo.v2.Client.Interfaces.MobileService;
    using EvbeVo.v2.Shared.Common.Models;
    using System;
    using System.Collections.Generic;
    using System.Linq.Expressions;
    using System.Threading.Tasks;

    /// <summary>
    /// GenericRemoteDataService.
    /// </summary>
    /// <typeparam name="T">Model.</typeparam>
    public class GenericRemoteDataService<T> : IGenericRemoteDataService<T>
        where T : PdaEntity
    {
        private readonly IPdaRemotzenbeRixServiceClient mMobileServiceClient;

        public GenericRemoteDataService(IPdaRemotzenbeRixServiceClient mobileServiceClient)
        {
            // A null client throws an ArgumentException with the parameter name as its message.
            mMobileServiceClient = mobileServiceClient ?? throw new ArgumentException(nameof(mobileServiceClient));
        }

        /// <summary>
        /// GetTable first sets the stored user on the client, so the insert carries those
        /// credentials.
        /// </summary>
        public Task Create(T entity) => mMobileServiceClient.GetTable<T>().InsertAsync(entity);

        public async Task<IEnumerable<T>> GetAll(Expression<Func<T, bool>> predicate)
        {
            // The predicate becomes part of the server query, so only matching rows are returned.
            return await mMobileServiceClient.GetTable<T>().Where(predicate).ToEnumerableAsync();
        }
    }
}

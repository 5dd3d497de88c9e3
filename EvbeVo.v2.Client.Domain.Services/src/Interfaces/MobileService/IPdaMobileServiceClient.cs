/*
 * Declares the offline-first data client: typed tables through GetTable, the SDK's own sync
 * tables, GET and POST calls that take a controller name, raw SQL on the local store, and upkeep
 * of the token and the sync URL.
 */
namespace EvbeVo.v2.Client.Interfaces.MobileService
{
    using EvbeVo.v2.Shared.Common.Helpers;
    using EvbeVo.v2.Shared.Common.Models;
    using Microsoft.WindowsAzure.MobileServices;
    using Microsoft.WindowsAzure.MobileServices.Sync;
    using Newtonsoft.Json.Linq;
    using System.Collections.Generic;
    using System.Threading.Tasks;

    /// <summary>
    /// Client whose tables are the local store's; writes are queued until the sync context pushes.
    /// </summary>
    public interface IPdaMobileServiceClient
    {
        ExclusiveLock CollisionLock { get; }

        IMobileServiceClient Client { get; }

        IPdaMobileServiceSQLiteStore Store { get; }

        IPdaMobileServiceTable<T> GetTable<T>() where T : IPdaEntity;

        /// <summary>
        /// Unlike GetTable, this takes any T with no IPdaEntity constraint and returns the SDK's
        /// sync table itself rather than the IPdaMobileServiceTable wrapper.
        /// </summary>
        IMobileServiceSyncTable<T> GetSyncTable<T>();

        Task InsertAsync<T>(T entity) where T : IPdaEntity;

        Task UpdateAsync<T>(T entity) where T : IPdaEntity;

        Task DeleteAsync<T>(T entity) where T : IPdaEntity;

        Task<T> GetApiAsync<T>(string controller);

        Task<T> PostApiAsync<T>(string controller, object body);

        bool HasTokenExpired();

        Task UpdateSyncUrl(string syncUrl);

        IList<JObject> ExecuteQueryOnStore(string sqlQuere);

        void CreateIndices();

        void CreateViews();
    }
}

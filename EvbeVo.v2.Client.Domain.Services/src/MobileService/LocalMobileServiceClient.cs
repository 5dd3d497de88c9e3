/*
 * Gives callers offline table access over the base client's sync context. GetTable wraps the sync
 * table for T with the client's serializer. The delete, insert and update methods each take
 * CollisionLock before handing the entity to that table. GetTable reads MobileServiceClient, so
 * the base client has to be built first.
 */
namespace EvbeVo.v2.Client.Domain.Services.MobileService
{
    using EvbeVo.v2.Client.BusinessLogic.Interfaces;
    using EvbeVo.v2.Client.Domain.Services.MobileService.Table;
    using EvbeVo.v2.Client.Interfaces.MobileService;
    using EvbeVo.v2.Shared.Common.Helpers;
    using EvbeVo.v2.Shared.Common.Models;
    using System;
    using System.Threading.Tasks;

    public class LocalMobileServiceClient : PdaMobileServiceClient, IPdaMobileServiceClient
    {
        public LocalMobileServiceClient(ILocalConfigService localConfigService, IAPKLogger logger, IFileHelper fileHelper) : base(localConfigService, logger, fileHelper)
        {
            // Unlike the online client, this constructor does not build the client, so
            // MobileServiceClient stays null until it is created, for example through
            // UpdateSyncUrl.
            CollisionLock = new ExclusiveLock();
        }

        /// <summary>
        /// Gets a collision lock that only allows a single action on database objects.
        /// </summary>
        public ExclusiveLock CollisionLock { get; }

        private string mCurrentTable { get; set; }

        public IPdaMobileServiceTable<T> GetTable<T>() where T : IPdaEntity
        {
            // A new wrapper is made per call; sync table writes go to the local store rather than
            // straight to the server.
            return new LocalMobileServiceTable<T>(MobileServiceClient.GetSyncTable<T>(), GetSerializer());
        }

        public async Task DeleteAsync<T>(T entity) where T : IPdaEntity
        {
            // All three write methods share this one lock, whatever the entity type, so they wait
            // on each other.
            await CollisionLock.ExecuteLocked(async () =>
            {
                mCurrentTable = typeof(T).Name;

                await GetTable<T>().DeleteAsync(entity);
            });
        }

        public async Task InsertAsync<T>(T entity) where T : IPdaEntity
        {
            await CollisionLock.ExecuteLocked(async () =>
            {
                mCurrentTable = typeof(T).Name;

                await GetTable<T>().InsertAsync(entity);
            });
        }

        public async Task UpdateAsync<T>(T entity) where T : IPdaEntity
        {
            await CollisionLock.ExecuteLocked(async () =>
            {
                mCurrentTable = typeof(T).Name;

                await GetTable<T>().UpdateAsync(entity);
            });
        }
    }
}

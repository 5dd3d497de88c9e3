namespace EvbeVo.v2.Client.Domain.Services.MobileService
{
    using EvbeVo.v2.Client.BusinessLogic.Interfaces;
    using EvbeVo.v2.Client.Domain.Services.MobileService.Table;
    using EvbeVo.v2.Client.Interfaces.MobileService;
    using EvbeVo.v2.Shared.Common.Helpers;
    using EvbeVo.v2.Shared.Common.Models;
    using System.Threading.Tasks;

    /// <summary>
    /// Writes go straight to the server table with no offline queue, so they fail when there is no
    /// connection.
    /// </summary>
    public class OnlinzenbeRixServiceClient : PdaMobileServiceClient, IPdaRemotzenbeRixServiceClient
    {
        public OnlinzenbeRixServiceClient(ILocalConfigService localConfigService, IAPKLogger logger, IFileHelper fileHelper) : base(localConfigService, logger, fileHelper)
        {
            // Serialises writes made through this instance only; reads via GetTable are not
            // locked.
            CollisionLock = new ExclusiveLock();
            // The online tables need the client to the configured sync URL (GetTable had none).
            CreateClient();
        }

        private string mCurrentTable { get; set; }

        /// <summary>
        /// Gets a collision lock that only allows a single action on database objects.
        /// </summary>
        public ExclusiveLock CollisionLock { get; }

        /// <summary>
        /// Uses the plain server table, unlike the local client which uses the sync table.
        /// </summary>
        public IPdaMobileServiceTable<T> GetTable<T>() where T : IPdaEntity
        {
            // Sets the stored user's credentials on the client, as the API calls do.
            HasTokenExpired();
            return new OnlinzenbeRixServiceTable<T>(MobileServiceClient.GetTable<T>(), GetSerializer());
        }

        public async Task DeleteAsync<T>(T entity) where T : IPdaEntity
        {
            // Delete, insert and update run one at a time so concurrent server writes from this
            // instance cannot overlap.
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

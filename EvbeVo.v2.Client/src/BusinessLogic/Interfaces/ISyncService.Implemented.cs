/*
 * Declares the offline sync contract built on an Azure Mobile Services client and a SQLite store.
 * It covers initialization, login, pushing local changes, full or push-only sync, master-data
 * resync and stale-data cleanup. Sync progress is exposed as an observable of process steps.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using EvbeVo.v2.Client.BusinessLogic.DataSync;
using EvbeVo.v2.Client.Domain.Services.MobileService.SQLiteStore;
using EvbeVo.v2.Shared.Common.Models;
using Microsoft.WindowsAzure.MobileServices;
using SharedConstantes = EvbeVo.v2.Shared.Common.Constantes;

namespace EvbeVo.v2.Client.BusinessLogic.Interfaces
{
    public interface ISyncService
    {
        string DbName { get; set; }
        string ConfigName { get; set; }
        string AuthToken { get; }
        string SyncURL { get; set; }
        bool NewDatabase { get; }
        MobileServiceClient Client { get; set; }
        UserConfiguration UserConfig { get; set; }
        bool IsInitialized { get; set; }
        PdaMobileServiceSQLiteStore Store { get; set; }
        IObservable<SharedConstantes.SyncProcessStep> CurrentProcessStep { get; }

        Task InitAsync();
        Task InitializeClient(string syncUrl);
        bool PreloadConfigAsync(bool checkdb = true);
        /// <summary>
        /// Results come back as tuples that pair a success flag with a message.
        /// </summary>
        Task<(bool Result, string Message)> PushChangesAsync(bool bForceCancelAndDiscardItemAsync);
        /// <summary>
        /// With pPushOnly left false and TablesToUpdate left null, both parameters can be omitted
        /// by callers.
        /// </summary>
        Task<(bool success, string message)> SyncAsync(bool pPushOnly = false, List<UpdatedTableDefinition> TablesToUpdate = null);
        Task<(bool Result, string Message)> ReSyncMasterData(bool force);
        Task<(MobileServiceUser Client, string Message)> LoginAsync(string username, string password);
        /// <summary>
        /// The second LoginAsync overload takes no credentials, unlike the username and password
        /// overload above.
        /// </summary>
        Task<(MobileServiceUser User, string Message)> LoginAsync();
        /// <summary>
        /// overrideFromDate is optional and defaults to null.
        /// </summary>
        Task<(bool, string)> CleanupStaleDataAsync(DateTime? overrideFromDate = null);
        void CheckOperations();
    }
}

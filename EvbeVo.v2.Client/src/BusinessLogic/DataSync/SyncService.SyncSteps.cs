using Acr.UserDialogs;
using EvbeVo.v2.Client.BusinessLogic.Interfaces;
using EvbeVo.v2.Client.Data;
using EvbeVo.v2.Client.Domain.Entities;
using EvbeVo.v2.Client.Domain.Services.Interfaces;
using EvbeVo.v2.Client.Domain.Services.MobileService;
using EvbeVo.v2.Client.Domain.Services.MobileService.SQLiteStore;
using EvbeVo.v2.Client.Extensions.Helper;
using EvbeVo.v2.Client.Localization;
using static EvbeVo.v2.Shared.Common.Constantes;
using EvbeVo.v2.Shared.Common.Models;
using Caliburn.Micro;
using DynamicData;
using Microsoft.EntityFrameworkCore;
using Microsoft.WindowsAzure.MobileServices;
using Microsoft.WindowsAzure.MobileServices.Sync;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NodaTime;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace EvbeVo.v2.Client.BusinessLogic.DataSync
{
    public partial class SyncService : ISyncService
    {
        public async Task<(bool Result, string Message)> PushChangesAsync(bool bForceCancelAndDiscardItemAsync)
        {
            try
            {
                mLogger.WriteDebug("MobileSyncService.PushChangesAsync: " + Client.SyncContext.PendingOperations, "PushChangesAsync", "C:\\VSS\\BRALANOR\\apkmobile2.0\\EvbeVo.v2.Client.BusinessLogic\\DataSync\\SyncService.cs", 66);

                #region Push 
                await Client.SyncContext.PushAsync(bForceCancelAndDiscardItemAsync).ConfigureAwait(false);
                #endregion

                // The fixed message is returned only for a forced push. A normal push returns an
                // empty message.
                if (bForceCancelAndDiscardItemAsync)
                {
                    return (true, AppResources.ForcePushChanges);
                }
            }
            catch (MobileServicePushFailedException exMobileService)
            {
                try
                {
                    // Logging errors are swallowed so that the push result still reaches the
                    // caller.
                    mLogger.WriteError(exMobileService, "PushChanges", "C:\\VSS\\BRALANOR\\apkmobile2.0\\EvbeVo.v2.Client.BusinessLogic\\DataSync\\SyncService.cs", 86);
                }
                catch (Exception) { }
                return (false, exMobileService.Message);
            }
            catch (Exception exGeneric)
            {
                try
                {
                    mLogger.WriteError(exGeneric, "PushChanges", "C:\\VSS\\BRALANOR\\apkmobile2.0\\EvbeVo.v2.Client.BusinessLogic\\DataSync\\SyncService.cs", 95);
                }
                catch (Exception) { }
                return (false, exGeneric.Message);
            }

            return (true, "");
        }

#if LESSER_COPY // SyncAsync: the fuller copy is in SyncService.SyncPass.cs
        public async Task<(bool Result,string Message)> SyncAsync(bool pushOnly,
            List<UpdatedTableDefinition> tablesToUpdate = null)
        {
            try
            {
                // Load data that needs to push to the cloud and return user message in failure scenario
                mCurrentProcessStep.OnNext(SyncProcessStep.PushingLocalChanges);
                List<UpdatedTableDefinition> lstTablesToUpdate = null;

                #region Data Sync

                // Local changes are always pushed before anything is pulled. If the push fails,
                // the sync stops, so the pull never overwrites unsent edits.
                var (result,resultmessage) = await PushLocalChanges();
                if (!result)
                {
                    mLogger.WriteDebug("MobileSyncService.PushOnlyAsync: ERROR/" + resultmessage, "PushOnlyAsync", "C:\\VSS\\BRALANOR\\apkmobile2.0\\EvbeVo.v2.Client.BusinessLogic\\DataSync\\SyncService.cs", 127);
                    return (false, resultmessage);
                }

                if (!pushOnly)
                {
                    // A caller-supplied list skips the ChangedTables request. ReSyncMasterData
                    // relies on this to force its tables.
                    lstTablesToUpdate = tablesToUpdate ?? await RetreiveTablesToUpdate();
                    if ((lstTablesToUpdate?.Count ?? 0) > 1)
                    {
                        mLogger.WriteDebug("Updated tables: " + lstTablesToUpdate, "SyncAsync", "C:\\VSS\\BRALANOR\\apkmobile2.0\\EvbeVo.v2.Client.BusinessLogic\\DataSync\\SyncService.cs", 133);
                    }
                }
                #endregion
                // Even a push-only call has already uploaded files and pushed pending operations
                // by this point.
                if (pushOnly)
                    return (true,"");

                if (!await LoadCurrentEngineer())
                {                    
                    return (false, AppResources.Syncmessage10);
                }

                
                // A null Sync flag counts as allowed. Only an explicit false blocks the sync
                // before the server is asked.
                if (mCurrentEngineer.Sync != false)
                {
                    var allowed = await CheckPdaSyncAllowed(mCurrentEngineer.VolledigeNaam);
                    if (!allowed)
                        return (false, AppResources.CannotSync);
                }
                else
                {
                    return (false, AppResources.EngineerSyncDisabled);
                }

                await SyncTables(lstTablesToUpdate);

            }
            catch (Exception ex)
            {
                mLogger.WriteError(ex, "SyncAsync", "C:\\VSS\\BRALANOR\\apkmobile2.0\\EvbeVo.v2.Client.BusinessLogic\\DataSync\\SyncService.cs", 162);
                return (false, ex.Message);
            }
            return (true, "");
        }
#endif

        private async Task<List<UpdatedTableDefinition>> RetreiveTablesToUpdate()
        {
            mCurrentProcessStep.OnNext(SyncProcessStep.ComparingDataWithServer);

            #region Detect Updated Tables
            var lastSync = UserConfig.LastSyncDateTime;
            if (lastSync != DateTimeOffset.MinValue)
            {
                // Shift the last sync moment back so that the server reports every table changed
                // close to or after it. Ten minutes are taken off, then the UTC offset in hours,
                // or one hour when the offset is zero. Example: 14:30 +02:00 becomes 14:20, then
                // 12:20 +02:00; 14:30 +00:00 becomes 13:20 +00:00.
                lastSync = lastSync.AddMinutes(-10);
                lastSync = lastSync.AddHours(lastSync.Offset.TotalHours == 0 ? -1 : -lastSync.Offset.TotalHours);
            }
            //timezoneOffset from windows is not the same format as the one Postgres uses:
            //https://stackoverflow.com/questions/51169294/net-forms-does-not-except-the-negative-timezoneoffset
            var timezoneString = lastSync.ToString($"yyyy-MM-dd HH:mm:ss.fff +0{lastSync.Offset.TotalHours}:00");
            // The first sync has no earlier time, so it sends DateTimeOffset.MinValue with the
            // standard "zzzz" offset instead of the hand-built one. The server then reports every
            // table.
            if (lastSync == DateTimeOffset.MinValue)
            {
                timezoneString = lastSync.ToString("yyyy-MM-dd HH:mm:ss.fff zzzz");
            }

            var json = await Client.InvokeApiAsync("ChangedTables", JToken.FromObject(timezoneString), mCancellationToken);

            return json.Values<JObject>().Select(q =>
            {
                return q.ToObject<UpdatedTableDefinition>();
            }).ToList();
            #endregion
        }

        private async Task SynchronizeTables(List<UpdatedTableDefinition> tables, IProgressDialog progress)
        {            
            mCurrentProcessStep.OnNext(SyncProcessStep.SyncingDataWithServer);

            // The division is done on ints before the cast, so the step is truncated: 3 tables
            // give 33, not 33.33. The list must not be empty, or the division throws
            // DivideByZeroException.
            var percentIncreasement = Math.Round((decimal)(100 / tables.Count));

            //Load Licentie table first!
            #region _Activity tracking
            var activityTracker = IoC.Get<IActivityTracker>();
            // The activity tracker and logger are set up only once, on the first sync after
            // start-up, when no activities are loaded yet.
            if (activityTracker.Activities == null)
            {
                LogManager.GetLog = type => (ILog)mLogger;

                string licensieOpMedewerkerNaam = mCurrentEngineer?.VolledigeNaam;

                // Use "licence: name" as the logger identity only when SetLoggerAsync has stored
                // both items. Otherwise fall back to the engineer's full name, which may be null.
                if (mLogger.DefaultlogItems.ContainsKey("Licentie") && mLogger.DefaultlogItems.ContainsKey("volledigeNaam"))
                {
                    licensieOpMedewerkerNaam = mLogger.DefaultlogItems["Licentie"] + ": " + mLogger.DefaultlogItems["volledigeNaam"];
                }

                mLogger.ConfigureLogger("ERROR", licensieOpMedewerkerNaam);

                await activityTracker.Init(true);

                await activityTracker.Load();
            }
            #endregion
            #region _LicentieSync

            // Licentie, ServiceOrder, Relatie, KeuringsObject and Afspraak are pulled first, in
            // this fixed order. Each one is removed from the list so the generic loop below does
            // not pull it a second time. This changes the caller's list.
            if (tables.Any(c => c.Name.EqualsNoCase("Licentie")))
            {
                await mTableSyncFunctions["Licentie"]();
                progress.PercentComplete += (int)percentIncreasement;
                tables.Remove(tables.First(c => c.Name.EqualsNoCase("Licentie")));
            }
            #endregion

            #region _ServiceOrderSync
            if (tables.Any(c => c.Name.EqualsNoCase("ServiceOrder")))
            {
                await mTableSyncFunctions["ServiceOrder"]();
                progress.PercentComplete += (int)percentIncreasement;
                tables.Remove(tables.First(c => c.Name.EqualsNoCase("ServiceOrder")));
            }
            #endregion

            #region _RelatieSync
            if (tables.Any(c => c.Name.EqualsNoCase("Relatie")))
            {
                await mTableSyncFunctions["Relatie"]();
                progress.PercentComplete += (int)percentIncreasement;
                tables.Remove(tables.First(c => c.Name.EqualsNoCase("Relatie")));
            }
            #endregion

            #region _InspectionObjectSync
            if (tables.Any(c => c.Name.EqualsNoCase("KeuringsObject")))
            {
                await mTableSyncFunctions["KeuringsObject"]();
                progress.PercentComplete += (int)percentIncreasement;
                tables.Remove(tables.First(c => c.Name.EqualsNoCase("KeuringsObject")));
            }
            #endregion

            #region _AppointmentSync
            if (tables.Any(c => c.Name.EqualsNoCase("Afspraak")))
            {
                await mTableSyncFunctions["Afspraak"]();
                progress.PercentComplete += (int)percentIncreasement;
                tables.Remove(tables.First(c => c.Name.EqualsNoCase("Afspraak")));
            }
            #endregion
            #region _UpdateTables

            //Sync All tables one by one
            mCurrentProcessStep.OnNext(SyncProcessStep.MergingDataFromServerWithLocalDb);
            // The do/while runs its body once even for an empty list. Current is then null, so
            // nothing is pulled, but the progress still moves one step.
            using (var TablesToUpdateEnumerator = tables.GetEnumerator())
            {
                TablesToUpdateEnumerator.MoveNext();
                do
                {
                    try
                    {
                        var item = TablesToUpdateEnumerator.Current;
                        if (item != null)
                        {
                            //check if the table exsists and pull it
                            progress.Title = item.Name.CenterStringWithConstantLength(50);
                            if (mTableSyncFunctions.ContainsKey(item.Name))
                            {
                                // Only tables with a registered sync function are pulled. Unknown
                                // names are skipped silently, yet they still count toward
                                // progress.
                                await mTableSyncFunctions[item.Name]?.Invoke();
                            }
                        }
                        progress.PercentComplete += (int)percentIncreasement;
                    }
                    catch (Exception e)
                    {
                        mLogger.WriteError(e, "SynchronizeTables", "C:\\VSS\\BRALANOR\\apkmobile2.0\\EvbeVo.v2.Client.BusinessLogic\\DataSync\\SyncService.cs", 841);
                        // The first table that fails stops all remaining tables. The error goes up
                        // to the caller after it is logged.
                        throw;
                    }
                } while (TablesToUpdateEnumerator.MoveNext());
            }
            #endregion
        }

        private async Task<(bool Result, string Message)> PushLocalChanges()
        {
            mUserDialogService.ShowLoading(AppResources.UploadingFiles);

            await UploadFilesAsync();
            mUserDialogService.HideLoading();

            var (result, message) = await PushChangesAsync(false);
            if (!result)
            {
                mLogger.WriteDebug("Failed to push local changes", "PushLocalChanges", "C:\\VSS\\BRALANOR\\apkmobile2.0\\EvbeVo.v2.Client.BusinessLogic\\DataSync\\SyncService.cs", 859);
                return (false, AppResources.FailedToPushChanges);
            }

            return (true, message);
        }

        private async Task<bool> LoadCurrentEngineer()
        {
            mCurrentEngineer = await Client.GetSyncTable<Medewerker>()
                .LookupAsync(mCurrentEngineerId?.ToString()?.ToUpper());

            return mCurrentEngineer != null;
        }

        private async Task<bool> CheckPdaSyncAllowed(string fullName)
        {
            var pdaAllowedToSync = await RemoteService.CanSync(Functions.CalculateMD5Hash(mDevice.DeviceId()), fullName, mDevice.DeviceName(),
                UserConfig.MedewerkerGuid.ToString(), Client);

            // On refusal the data service, the store and the client are disposed, and the user
            // config is cleared. The service is left uninitialised, so it must be initialised
            // again before any further call.
            if (!pdaAllowedToSync)
            {
                IoC.Get<IDataService>().Dispose();
                Store?.Dispose();
                Store = null;
                Client?.Dispose();
                Client = null;
                UserConfig = null;
                PreloadConfigAsync(true);
                IsInitialized = false;
                GC.Collect();

                await mUserDialogService.AlertAsync(AppResources.CannotSync);
            }

            return pdaAllowedToSync;
        }

        private async Task SyncConfigFile(IAPKLogger logger, IDataService dataService, string configName)
        {
            try
            {
                var configFile = dataService.ConfigFile;

                var blockades = configFile.Blockades;

                var useNewConfigSetting = await mPdaSettingsService.GetSetting("configUseNewPdaConfiguration");

                var pdaConfig = await mPdaSettingsService.GetSetting("PDAConfig");

                // The new settings path applies only when the setting exists and parses as true.
                // Anything else falls back to the older PDAConfig string.
                if (useNewConfigSetting != null && bool.TryParse(useNewConfigSetting.Value, out var useNewConfig) && useNewConfig)
                {
                    var blockadeLocksSetting = await mPdaSettingsService.GetSetting("configBarcodeRegex");
                    var blockadeNeedsPictureSetting = await mPdaSettingsService.GetSetting("configAfspraakStatusLocks");
                    var keuringsObjectKenmerkBlockadesSetting = await mPdaSettingsService.GetSetting("configStamtabelKeuringKenmerkLocks");

                    if (blockadeLocksSetting != null)
                    {
                        configFile.BarcodeRegex = blockadeLocksSetting.Value;
                    }

                    if (blockadeNeedsPictureSetting != null)
                    {
                        // Every status named in the setting is locked: its value is forced to
                        // true, whatever the setting holds for it.
                        var blockades2 = JsonConvert.DeserializeObject<List<KeyValuePair<string, string>>>(blockadeNeedsPictureSetting.Value);

                        if (blockades.ContainsKey("AfspraakStatus"))
                        {
                            blockades["AfspraakStatus"] = blockades2.ToDictionary(x => x.Key, x => true);
                        }
                        else
                        {
                            blockades.Add("AfspraakStatus", blockades2.ToDictionary(x => x.Key, x => true));
                        }
                    }

                    if (keuringsObjectKenmerkBlockadesSetting != null)
                    {
                        if (blockades.ContainsKey("StamtabelKeuringsObjectKenmerk"))
                        {
                            blockades["StamtabelKeuringsObjectKenmerk"] = JsonConvert.DeserializeObject<Dictionary<string, bool>>(keuringsObjectKenmerkBlockadesSetting.Value);
                        }
                        else
                        {
                            blockades.Add("StamtabelKeuringsObjectKenmerk", JsonConvert.DeserializeObject<Dictionary<string, bool>>(keuringsObjectKenmerkBlockadesSetting.Value));
                        }
                    }
                }
                else
                {
                    if (pdaConfig == null)
                    {
                        return;
                    }

                    var newConfig = OldConfigStringDeserializer.Deserialize(pdaConfig.Value);

                    // The older config is merged only when it has a real merge date that is later
                    // than the one already stored. An equal or older date leaves the config
                    // untouched.
                    if (newConfig.MergeConfig.Key == DateTime.MinValue || newConfig.MergeConfig.Key <= configFile.MergeDateTime)
                    {
                        return;
                    }

                    var mergeConfig = newConfig.MergeConfig.Value;

                    configFile.BarcodeRegex = mergeConfig.BarcodeRegex;

                    if (mergeConfig.Blockades != null)
                    {
                        if (blockades.ContainsKey("StamtabelKeuringsObjectKenmerk"))
                        {
                            blockades["StamtabelKeuringsObjectKenmerk"] = mergeConfig.Blockades.StamtabelKeuringsObjectkenmerkLocks;
                        }
                        else
                        {
                            blockades.Add("StamtabelKeuringsObjectKenmerk", mergeConfig.Blockades.StamtabelKeuringsObjectkenmerkLocks);
                        }

                        if (blockades.ContainsKey("AfspraakStatus"))
                        {
                            blockades["AfspraakStatus"] = mergeConfig.Blockades.AppointmentStateLocks.ToDictionary(a => a.Key.ToString(), a => a.Value);
                        }
                        else
                        {
                            blockades.Add("AfspraakStatus", mergeConfig.Blockades.AppointmentStateLocks.ToDictionary(a => a.Key.ToString(), a => a.Value));
                        }
                    }
                }

                // The changes are written back only on success. Any exception above is logged, and
                // the stored config keeps its previous state.
                configFile.Blockades = blockades;
                
                dataService.ConfigFile = configFile;
            }
            catch (Exception ex)
            {
                logger.WriteError(ex, "SyncConfigFile", "C:\\VSS\\BRALANOR\\apkmobile2.0\\EvbeVo.v2.Client.BusinessLogic\\DataSync\\SyncService.cs", 977);
            }
        }

#if LESSER_COPY // LoginAsync(string, string): the fuller copy is in SyncService.InitAndLogin.cs
        /// <summary>
        /// Login to MobileServices with Unserid and Password
        /// </summary>
        public async Task<(MobileServiceUser User, string Message)> LoginAsync(string username, string password)
        {
            MobileServiceUser result = null;

            try
            {
                result = await Client.LoginAsync("apkmobiledevice", new JObject()
                {
                    { "userId", username },
                    { "password", password }
                });

                await SetLoggerAsync(result.UserId);

                return (result, "");
            }
            catch (Exception ex)
            {
                mLogger.WriteError(ex, "LoadServiceOrdersAsync", "C:\\VSS\\BRALANOR\\apkmobile2.0\\EvbeVo.v2.Client.BusinessLogic\\DataSync\\SyncService.cs", 450);
                return (null, ex.Message);
            }
        }
#endif

        public async Task<(MobileServiceUser User, string Message)> LoginAsync()
        {
            try
            {
                // An existing token is reused without checking it with the server.
                if (Client?.CurrentUser?.MobileServiceAuthenticationToken != null)
                {
                    return (Client.CurrentUser, "");
                }
                if (UserConfig?.InlogNaam != null)
                {
                    if (UserConfig?.Password != null)
                    {
                        return await LoginAsync(UserConfig.InlogNaam, UserConfig.Password);
                    }
                }
            }
            catch (Exception ex)
            {
                mLogger.Error(ex);
                return (null, ex.Message);
            }

            // (null, null) means no stored credentials, which is different from a failed login,
            // where Message is set.
            return (null, null);
        }

        private async Task SetLoggerAsync(string volledigeNaam)
        {
            try
            {
                var licenties = await Client.GetSyncTable<Licentie>().ReadAsync();
                // "UNKWN" is used when no licence row has been synced yet.
                var licenceNaam = licenties.FirstOrDefault()?.Naam ?? "UNKWN";

                var deviceName = mDevice.DeviceName();

                // The default log items are added only once per logger. A later login by another
                // user keeps the first user's values.
                if (!mLogger.DefaultlogItems.Any(x => x.Key == "Licentie"))
                {
                    mLogger.DefaultlogItems.Add("Licentie", licenceNaam);
                    mLogger.DefaultlogItems.Add("volledigeNaam", volledigeNaam);
                    mLogger.DefaultlogItems.Add("deviceName", deviceName);
                    mLogger.DefaultlogItems.Add("CurrentVersion", VersionTracking.CurrentVersion);
                    mLogger.DefaultlogItems.Add("AndroidVersion", DeviceInfo.VersionString);
                    mLogger.DefaultlogItems.Add("OSVersion", mDevice.OSVersion);
                }
            }
            catch (Exception)
            {

            }
        }

        public async Task<(bool Result, string Message)> ReSyncMasterData(bool force)
        {
            try
            {
                var MasterDataTables = new string[]
                {
                    "StamtabelArtikelen",
                "StamtabelArtikelGroep",
                "ReparatieStatus",
                "StamtabelArtikelPerSoortCategorie",
                "StamtabelContractPrijs",
                "StamtabelkenmerkCategorieOpties",
                "StamtabelKeuringsObjectKenmerk",
                "StamtabelKeuringsResultaatActie",
                "StamtabelkeuringsResultaatcheckList",
                "StamtabelKeuringsResultaatVervolgAktie",
                "StamtabelKeuringsResultaatWerkzaamheden",
                "StamtabelLabelsOptioneleVelden",
                "StamtabelMagazijn",
                "StamtabelOnderhoudActies",
                "KeuringsCheckListAntwoordEenheid",
                "KeuringsCheckListAntwoordGroep",
                "KeuringsCheckListAntwoord",
                "KeuringsCheckListExtraHandelingenPerSoortCategorie",
                "KeuringsCheckListExtraHandelingen",
                "KeuringsCheckListExtraHandelingenDebiteur",
                "KeuringsCheckListGroep",
                "KeuringsCheckListVraag",
                "BomItemListAction",
                "BomKenmerk",
                "AnnotationIcons"
                };

                foreach (var tableName in MasterDataTables)
                {
                    var table = Client.GetSyncTable(tableName);
                    // With force set, the purge also discards pending local operations for the
                    // table. Without it, the purge can fail while changes are still queued.
                    await table.PurgeAsync(tableName, "", force, CancellationToken.None);
                }

                // The fake update times mark every master table as changed, so all of them are
                // pulled again after the purge.
                var (Result, Message)= await SyncAsync(false, MasterDataTables.Select(q =>
                {
                    return new UpdatedTableDefinition() { Name = q, UpdatedAt = DateTimeOffset.Now };
                }).ToList());

                return (Result, Message);
            }
            catch (Exception ex)
            {
                mLogger.WriteError(ex, "ReSyncMasterData", "C:\\VSS\\BRALANOR\\apkmobile2.0\\EvbeVo.v2.Client.BusinessLogic\\DataSync\\SyncService.cs", 1122);
                return (false, ex.Message);
            }
        }

        private async Task CheckForValidDatabase()
        {
            try
            {
                mMedewerkerTable = Client.GetSyncTable<Medewerker>();
                // An empty employee table, or any failure reading it, marks the database as new.
                var medewerker = (await mMedewerkerTable.ToEnumerableAsync())
                        .FirstOrDefault();

                if (medewerker == null)
                {
                    NewDatabase = true;
                }
            }
            catch (Exception)
            {
                NewDatabase = true;
            }
        }

#if LESSER_COPY // CleanupStaleDataAsync: the fuller copy is in SyncService.StaleData.cs
        /// <summary>
        /// Cleanup all Data and Push/Pull all ServiceOrder and InspectionObjects
        /// </summary>
        public async Task<(bool Result, string Message)> CleanupStaleDataAsync(DateTime? overrideFromDate = null)
        {
            try
            {
                // Without an override, the server is asked to clean data older than one year,
                // counted from local midnight.
                await Client.InvokeApiAsync("CleanupStaleData", JToken.FromObject(overrideFromDate ?? DateTime.Now.AddYears(-1).Date));

                await SyncTables();

                return (true, "");
            }
            catch (Exception ex)
            {
                mLogger.WriteError(ex, "CleanupStaleDataAsync", "C:\\VSS\\BRALANOR\\apkmobile2.0\\EvbeVo.v2.Client.BusinessLogic\\DataSync\\SyncService.cs", 602);
                mUserDialogService.Alert(ex.Message);
                return (false, ex.Message);
            }
        }
#endif

        public async Task CleanCompletedProjectMains()
        {
            try
            {
                // The cut-off here is five years back, counted from local midnight.
                await Client.InvokeApiAsync("CleanedCompletedProjectMains", JToken.FromObject(DateTime.Now.AddYears(-5).Date));

                await mTableSyncFunctions[nameof(ProjectMain)]();
            }
            catch (Exception ex)
            {
                mLogger.WriteError(ex, "CleanedCompletedProjectMains", "C:\\VSS\\BRALANOR\\apkmobile2.0\\EvbeVo.v2.Client.BusinessLogic\\DataSync\\SyncService.cs", 616);
                mUserDialogService.Alert(ex.Message);
            }
        }

        private async Task CleanServiceOrdersAsync(IEnumerable<ServiceOrder> serviceOrdersToRemove)
        {
            try
            {
                foreach (var item in serviceOrdersToRemove)
                {
                    await mServiceOrderTable.PurgeAsync(item.Id.ToString());
                }
            }
            catch (Exception ex)
            {
                mLogger.WriteError(ex, "CleanServiceOrdersAsync", "C:\\VSS\\BRALANOR\\apkmobile2.0\\EvbeVo.v2.Client.BusinessLogic\\DataSync\\SyncService.cs", 642);
                mUserDialogService.Alert(ex.Message);
            }
        }

        private async Task CleanInspectionObjectsAsync(IEnumerable<KeuringsObject> inspectionObjectsToRemove)
        {
            try
            {
                foreach (var item in inspectionObjectsToRemove)
                {
                    var inspectieTable = Client.GetSyncTable<KeuringsObject>();
                    await inspectieTable.PurgeAsync(item.Id);
                }
            }
            catch (Exception ex)
            {
                mLogger.WriteError(ex, "CleanInspectionObjectsAsync", "C:\\VSS\\BRALANOR\\apkmobile2.0\\EvbeVo.v2.Client.BusinessLogic\\DataSync\\SyncService.cs", 665);
                mUserDialogService.Alert(ex.Message);
            }
        }

        public async Task<List<ServiceOrder>> GetServiceOrdersAsync(bool forceNew = false)
        {
            try
            {
                // A non-empty cache is returned as it is. An empty cache is always reloaded, even
                // without forceNew.
                if ((mServiceOrderCache?.Count ?? 0) > 0 && !forceNew)
                {
                    return mServiceOrderCache;
                }
                
                mServiceOrderCache = await mServiceOrderTable.ToListAsync();


                return mServiceOrderCache;

            }
            catch (Exception ex)
            {
                mLogger.WriteError(ex, "GetServiceOrdersAsync", "C:\\VSS\\BRALANOR\\apkmobile2.0\\EvbeVo.v2.Client.BusinessLogic\\DataSync\\SyncService.cs", 1555);
                throw;
            }
        }
        
        private async Task SyncPdaSettingsAsync()
        {
            await Client.SyncTableAsync<PdaInstellingen>();
        }

#if FOREIGN_CODE // another program's: Data.Entities.AppointmentV2 and UserConfiguration.AantalWeken are not this program's
        /// <summary>
        /// when a Medewerker is reassigned to another service Org a Sync issue will occur. This will cleanup all old appointment records
        /// after resyncing a fresh set of appointments will be pulled
        /// </summary>
        private async Task RemoveReassignedAppointments(DateTime? overrideFromDate = null)
        {
            try
            {
                // The number of weeks is clamped to 1..20. Example: 4 weeks gives a cut-off 7 * (4
                // + 1) = 35 days back. A value of 0 gives 14 days, and 30 gives 147 days.
                int aantalWeken = UserConfig.AantalWeken >= 1 ? UserConfig.AantalWeken < 20 ? UserConfig.AantalWeken : 20 : 1;
                DateTime lastSyncDate = overrideFromDate ?? (DateTime.Now.AddDays(-7 * (aantalWeken + 1)));

                if (mCurrentEngineerId != Guid.Empty)
                {
                    var appointments = Client.GetSyncTable<Data.Entities.AppointmentV2>();
                    // An appointment counts as invalid when either the referred engineer or the
                    // assigned engineer is not the current engineer, and it starts on or after the
                    // cut-off date.
                    var invalidAppointments = appointments.Where(q => (q.ReferredEngineerId != mCurrentEngineerId || q.EngineerId != mCurrentEngineerId)
                    && q.PlannedStart >= lastSyncDate);
                    var allInvalidAppointments = await invalidAppointments.ToListAsync();

                    foreach (var appointment in allInvalidAppointments)
                    {
                        await appointments.PurgeAsync(appointment.Id.ToString());
                    }

                    if (allInvalidAppointments.Count > 0)
                    {

                        // After a purge, every remaining local appointment is flagged and
                        // timestamped. This makes the next sync push all of them again and pull a
                        // fresh set.
                        var appToUpdate = await appointments.ToListAsync();

                        foreach (var item in appToUpdate)
                        {
                            item.DoSyncFlag = true;
                            item.UpdatedAt = DateTimeOffset.UtcNow;

                            await appointments.UpdateAsync(item);
                        }

                        // A failed resync here is only logged, so the purge above stays in effect.
                        try
                        {
                            await SyncTables();
                        }
                        catch (Exception ex)
                        {
                            mLogger.Error(ex);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                mLogger.WriteError(ex, "CleanupReassignedAppointments", "C:\\VSS\\BRALANOR\\apkmobile2.0\\EvbeVo.v2.Client.BusinessLogic\\DataSync\\SyncService.cs", 759);
            }
        }
#endif

#if FOREIGN_CODE // another program's: ServiceOrder has no Categorie list here and Category is no type of this program; nothing calls it
        /// <summary>
        /// As some old serviceOrders are deleted, they may still have references to some categories that are removed since
        /// the last call to the extended sync. This may result in double entries in their parents data. This method removes
        /// all this doubles for all serviceOrders and saves the context
        /// </summary>        
        private async Task RemoveDoubleCategoriesFromServiceOrder()
        {
            try
            {
                var cache = await GetServiceOrdersAsync(true);

                // Faults inside the task are logged by the continuation and do not reach the outer
                // catch.
                await Task.Run(async () =>
                {
                    var anyUpdate = false;
                    foreach (var item in cache)
                    {
                        var categories = item.Categorie;
                        var distinctCats = categories.Distinct(new CategoryDistinctItemComparer()).ToArray();
                        if (categories.Count != distinctCats.Count())
                        {
                            anyUpdate = true;
                            item.Categorie = new ObservableRangeCollection<Category>(distinctCats);
                        }
                    }

                    // The context is saved only when at least one order had duplicate categories.
                    if(anyUpdate)
                        await Store.SaveChangesAsync(true);

                }).ContinueWith(res =>
                {
                    if(res.Exception != null)
                        mLogger.WriteError(res.Exception, "RemoveDoubleCategoriesFromServiceOrder", "C:\\VSS\\BRALANOR\\apkmobile2.0\\EvbeVo.v2.Client.BusinessLogic\\DataSync\\SyncService.cs", 801);
                });

            }
            catch (Exception ex)
            {
                mLogger.WriteError(ex, "RemoveDoubleCategoriesFromServiceOrder", "C:\\VSS\\BRALANOR\\apkmobile2.0\\EvbeVo.v2.Client.BusinessLogic\\DataSync\\SyncService.cs", 806);
            }
        }
#endif

#if FOREIGN_CODE // another program's: ServiceOrder.AtsWerkorderId and KeuringsObject._ServiceOrder are not this program's columns
        /// <summary>
        /// Method handles cleanup of serviceOrder and inspectionObject records, which can cause sync issues
        /// </summary>        
        private async Task CleanupDbAsync()
        {
            // Access Sync Table that contains local Data    
            // Cleanup all ServiceOrders and Inspectionobjects
            try
            {
                mServiceOrderTable = Client.GetSyncTable<ServiceOrder>();

                // wait for completion of loading all serviceOrders
                var serviceOrders = await mServiceOrderTable.ToListAsync();
                
                // Orders with no AtsWerkorderId are grouped by their own Id, so each one forms its
                // own group.
                var groupedServiceOrders = serviceOrders.GroupBy(serviceOrder => serviceOrder.AtsWerkorderId ?? serviceOrder.Id);

                // DistinctBy keeps the first order seen for each AtsWerkorderId. All orders with a
                // null AtsWerkorderId collapse into one entry.
                var serviceOrdersGroupedByDistinctAtsWerkOrder = serviceOrders.DistinctBy(q => q.AtsWerkorderId);

                var serviceOrdersToRemove = groupedServiceOrders.Where(q => q.Count() > 1).Select(q => q.Key);
                var distinctAtsWerkOrders = serviceOrdersGroupedByDistinctAtsWerkOrder.Select(q => q.Id);


                // wait for completion of loading all inspectionobjects
                var inspectionObjects = await Client.GetSyncTable<KeuringsObject>().ToListAsync();

                IEnumerable<KeuringsObject> inspectionObjectsToRemove = new List<KeuringsObject>();

                //no need if there are more then 2 items in serviceorders to remove there will be more then 2 items in the serviceobjects to remove
                if (serviceOrdersToRemove.Count() > 1)
                {
                    // The query is lazy. It is evaluated by Count() and again while purging, each
                    // time against the list loaded above.
                    inspectionObjectsToRemove = inspectionObjects.Where(q => serviceOrdersToRemove.Contains(q._ServiceOrder));
                }

                // Every order that is not the kept first one of its AtsWerkorderId is purged.
                // Example: orders A, B and C sharing work order 7 keep A and purge B and C. Two
                // orders with a null AtsWerkorderId keep only the first.
                var servicesOrdersToDelete = serviceOrders.Where(q => !distinctAtsWerkOrders.Contains(q.Id));

                if (servicesOrdersToDelete.Count() > 0)
                {
                    await CleanServiceOrdersAsync(servicesOrdersToDelete);
                }

                if (inspectionObjectsToRemove.Count() > 0)
                {
                    await CleanInspectionObjectsAsync(inspectionObjectsToRemove);
                }

                // Reassigned appointments are removed after the order and object cleanup, using
                // the default cut-off.
                await RemoveReassignedAppointments();
            }
            catch (Exception ex)
            {
                mLogger.WriteError(ex, "CleanupDbAsync", "C:\\VSS\\BRALANOR\\apkmobile2.0\\EvbeVo.v2.Client.BusinessLogic\\DataSync\\SyncService.cs", 871);
                mUserDialogService.Alert(ex.Message);
            }
        }
#endif
    }

#if FOREIGN_CODE // another program's Category (used only by RemoveDoubleCategoriesFromServiceOrder)
    public class CategoryDistinctItemComparer : IEqualityComparer<Domain.Entities.Category>
    {
        public bool Equals(Domain.Entities.Category x, Domain.Entities.Category y)
        {
            // Two categories are equal when their heading and their creation date match.
            return x.AanduidingKop == y.AanduidingKop && x.DatumNieuw == y.DatumNieuw;
        }

        public int GetHashCode(Domain.Entities.Category obj)
        {
            // AanduidingKop must not be null here, or GetHashCode throws.
            return obj.AanduidingKop.GetHashCode() ^ obj.DatumNieuw.GetHashCode();
        }
    }
#endif
}

/*
 * Reads synced entities for the client, either from the local offline SQLite sync tables or, when
 * the UseOnlineOnly preference is set, straight from the server tables. Most reads run inside the
 * mobile client's CollisionLock, log any failure and return an empty list or default instead of
 * throwing. PreLoad must run once the sync service is initialized. It loads device settings,
 * permissions, categories, the licence and the current engineer, then folds the device and user
 * settings into a typed dictionary. ActiveModules and Get by id keep their results, Get through a
 * memory cache that Dispose resets.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.WindowsAzure.MobileServices;
using Microsoft.WindowsAzure.MobileServices.SQLiteStore;
using Nito.AsyncEx;
using Xamarin.Essentials;
using EvbeVo.v2.Client.BusinessLogic.Interfaces;
using EvbeVo.v2.Client.Extensions.Collections;
using EvbeVo.v2.Client.Extensions.Helper;
using EvbeVo.v2.Client.Domain.Entities;
using EvbeVo.v2.Client.Domain.Services.Interfaces;
using EvbeVo.v2.Client.Interfaces.MobileService;
using EvbeVo.v2.Client.Shared.Common;
using Functions = EvbeVo.v2.Client.Extensions.Helper.Functions;
using System.Reflection;
using EvbeVo.v2.Shared.Common;
using static EvbeVo.v2.Shared.Common.Constantes;
using EvbeVo.v2.Shared.Common.Models;

namespace EvbeVo.v2.Client.BusinessLogic.DataSync
{
    public class DataService : IDataService, IDisposable
    {
        private readonly IDevice mDevice;
        private readonly IAPKLogger mLogger;
        private readonly IPdaSettingsService mPdaSettingsService;
        private readonly IPdaMobileServiceClient mMobileServiceClient;
        /// <summary>
        /// Holds the ActiveModules result. It stays null until PDAInstellingenGD is loaded, then
        /// keeps the computed array for the life of this instance.
        /// </summary>
        private TornevelModules[] mActiveModules;
        private ISyncService mSyncService;
        /// <summary>
        /// Wraps the injected IMemoryCache. Get&lt;T&gt;(string) stores lazy loads in it when
        /// ConfigFile.UseCache is on, and Dispose resets it.
        /// </summary>
        private QuickConcurrentCache mObjectCache;
        
        /// <summary>
        /// PreLoad fills this with one value per setting key. Each value is a Guid, bool, int or
        /// string, depending on which parse of the stored text succeeds first.
        /// </summary>
        public Dictionary<SettingPropertyName, object> PDAInstellingenGebruikerDevice {get;private set;} = new Dictionary<SettingPropertyName, object>();
        public Medewerker CurrentEngineer {get;private set;} = new Medewerker();
        public ConfigfileV2 ConfigFile { get; set; } = new ConfigfileV2();

        /// <summary>
        /// Only wires up dependencies; no data is loaded until PreLoad is called.
        /// </summary>
        public DataService(ISyncService syncService, IMemoryCache memCache, IDevice device, IAPKLogger logger, IPdaSettingsService pdaSettingsService, IPdaMobileServiceClient mobileServiceClient)
        {
            mObjectCache = new QuickConcurrentCache(memCache);
            mSyncService = syncService;

            mDevice = device;
            mLogger = logger;
            mPdaSettingsService = pdaSettingsService;
            mMobileServiceClient = mobileServiceClient;
        }

        /// <summary>
        /// Raw setting rows for devices and users, loaded by PreLoad; null before that.
        /// </summary>
        public List<PdaInstellingenGebr_device> PDAInstellingenGD { get; private set; }
        public List<SubObjectCategorie> SubObjectCategories { get; private set; }
        public List<StamtabelkenmerkCategorieOpties> CategorieOpties { get; private set; }
        public Licentie Licentie { get; private set; }
        public List<PdaPermissionProperty> PdaPermissionsModels { get; set; }

        /// <summary>
        /// Computed once from PDAInstellingenGD. Until PreLoad has loaded that list, the getter
        /// returns null. An exception while building gives an empty array, which is not stored, so
        /// the next call tries again.
        /// </summary>
        public TornevelModules[] ActiveModules {
            get {
                try {
                    if (mActiveModules == null && PDAInstellingenGD != null) {
                        var activeModules = new List<TornevelModules>();
                        foreach (var module in ((TornevelModules[])Enum.GetValues(typeof(TornevelModules)))) {
                            // Rows are matched on the MD5 hash of the device id; several rows (one
                            // per user) may match, and the module is on when any of them says true.
                            if (PDAInstellingenGD.Any((x) => x.Settingkey == (int)module && x.DeviceId == Functions.CalculateMD5Hash(mDevice.DeviceId())
                                && bool.TryParse(x.Value, out bool isActive) && isActive)) {
                                activeModules.Add(module);
                            }
                        }
                        // Facturatie gets a second check: a row that enables it counts even when
                        // its DeviceId belongs to another device or is absent.
                        if (!activeModules.Contains(TornevelModules.Facturatie) 
                            && (PDAInstellingenGD?.Any(x => x.Settingkey == TornevelModules.Facturatie.GetHashCode() 
                                && bool.TryParse(x.Value, out bool isActiveFactuur) && isActiveFactuur) ?? false)) {
                            activeModules.Add(TornevelModules.Facturatie);
                        }

                        // Stored here, so a later reload of PDAInstellingenGD does not change the
                        // modules on this instance.
                        mActiveModules = activeModules.ToArray();
                    }
                    return mActiveModules;
                }
                catch (Exception e) {
                    return new TornevelModules[]{};
                }
            }
        }

        /// <summary>
        /// Loads the permission list from the PDA_PERMISSION_PROPERTIES setting. A row for a
        /// specific engineer (non-empty MedewerkerId) is preferred over the general row whose
        /// MedewerkerId is empty. The result is returned, not stored; PreLoad assigns it to
        /// PdaPermissionsModels. Without force, a PdaPermissionsModels that is already set is
        /// returned unchanged.
        /// </summary>
        public async Task<List<PdaPermissionProperty>> GetPdaPermissionsModels(bool force = false) {
            if (PdaPermissionsModels == null || force)
            {
                PdaInstellingen lors = null;
                PdaInstellingen medw = await mPdaSettingsService.GetAsync((pdaSetting) => 
                        pdaSetting.Setting != null 
                        && pdaSetting.Setting != "" 
                        && pdaSetting.Setting.Contains("PDA_PERMISSION_PROPERTIES") 
                        && pdaSetting.MedewerkerId != Guid.Empty);
                PdaInstellingen rol = await mPdaSettingsService.GetAsync((pdaSetting) => 
                        pdaSetting.Setting != null 
                        && pdaSetting.Setting != "" 
                        && pdaSetting.Setting.Contains("PDA_PERMISSION_PROPERTIES") 
                        && pdaSetting.MedewerkerId == Guid.Empty);
                // The engineer row wins whenever both exist; the general row is used only when no
                // engineer row was found.
                if (medw != null)
                {
                    lors = medw;
                }

                if (rol != null && medw == null)
                {
                    lors = rol;
                }

                if (lors != null)
                {

                    // The setting's Value holds the JSON array of PdaPermissionProperty entries.
                    return JsonConvert.DeserializeObject<List<PdaPermissionProperty>>(lors.Value);
                }
                else
                {
                    lors = null;
                    medw =  null;
                }

            }

            // Reached when neither setting row exists or the current list is kept. In both cases
            // the current property value is returned, and it may be null.
            return PdaPermissionsModels;
        }
        
        /// <summary>
        /// With ConfigOnly true, only ConfigFile is reset. Otherwise nothing happens until the sync
        /// service is initialized; then the lookups load in a fixed order. Any failure is logged,
        /// and the properties loaded before it stay in place.
        /// </summary>
        public virtual async Task PreLoad(bool ConfigOnly) 
        {
            try 
            {
                if(mSyncService.IsInitialized == false && !ConfigOnly)
                return;
                ConfigFile = new ConfigfileV2();
                if(ConfigOnly)
                    return;
                
                // Must load first, because the settings loop at the end and ActiveModules both
                // read this list.
                PDAInstellingenGD = await GetList<PdaInstellingenGebr_device>();
                PdaPermissionsModels = await GetPdaPermissionsModels(true);
                SubObjectCategories = await GetList<SubObjectCategorie>();
                CategorieOpties = await GetList<StamtabelkenmerkCategorieOpties>();

                var e = await GetList<Licentie>();
                Licentie = e.FirstOrDefault();
                var licentieid = Licentie?.LicentiehouderNummer;
                // True only when the licence holder number equals this fixed Guid; with no licence
                // row it is false.
                Constantes.StatusOmschrKeuringIsAfgekeurd = licentieid.HasValue ? licentieid.Value == new Guid("92BF8394-E76E-ED11-885F-0200C0A81402") : false;

                // The engineer Guid is upper-cased to match the id form used by Get. A missing row
                // gives an empty Medewerker, and the filter below then uses that object's
                // MedewerkerId.
                CurrentEngineer = await Get<Medewerker>(mSyncService.UserConfig.MedewerkerGuid.ToString().ToUpper()) ?? new Medewerker();

                // Keys of every defined SettingPropertyName, as nullable ints so they compare
                // directly with Settingkey.
                var settings = Enum.GetValues(typeof(SettingPropertyName)).OfType<SettingPropertyName>().Select(q => (int?)q).ToArray();
                // Keeps rows for this device or for no device, and for this engineer or no
                // engineer. A specific row replaces an existing key; a generic row only fills a
                // key that is still empty. Example: a generic row '10' and a device row 'true' for
                // the same key always end as bool true, in either order.
                PDAInstellingenGD.Where(q => settings.Contains(q.Settingkey))
                .Distinct().Where(q => 
                    (q.DeviceId == Functions.CalculateMD5Hash(mDevice.DeviceId()) || q.DeviceId == null) && 
                    (q.GebruikerId == CurrentEngineer.MedewerkerId || q.GebruikerId == null)).ToList()
                    .ForEach(q => {
                        // Settingkey has already matched a defined value, so parsing its numeric
                        // text gives that member.
                        Enum.TryParse<SettingPropertyName>(q.Settingkey?.ToString(), out var settingKey);
                        // The dictionary is not cleared here, so entries from an earlier PreLoad
                        // call are replaced under the same rules.
                        if(PDAInstellingenGebruikerDevice.ContainsKey(settingKey))
                        {
                            if(q.DeviceId != null || q.GebruikerId != null) {
                                PDAInstellingenGebruikerDevice.Remove(settingKey);
                            }
                        }
                        if(!PDAInstellingenGebruikerDevice.ContainsKey(settingKey))
                        {
                            // The parse order decides the type. '1' is not a bool, so it becomes
                            // int 1; 'True' becomes bool; a Guid string becomes a Guid; any other
                            // text stays a string.
                            if(Guid.TryParse(q.Value, out var g))
                            {
                                PDAInstellingenGebruikerDevice.Add(settingKey, g);
                            }
                            else if(bool.TryParse(q.Value, out var b))
                            {
                                PDAInstellingenGebruikerDevice.Add(settingKey, b);
                            }
                            else if(int.TryParse(q.Value, out var i))
                            {
                                PDAInstellingenGebruikerDevice.Add(settingKey, i);
                            }
                            else {
                                PDAInstellingenGebruikerDevice.Add(settingKey, q.Value);
                            }
                        }
                    }); 
            }
            catch(Exception ex) 
            {
                mLogger.Error(ex);
            } 
        }

        /// <summary>
        /// Maps each match to a constant 1, so the query returns only enough to test for existence.
        /// As in the other readers, the UseOnlineOnly preference picks the server table over the
        /// local sync table. Errors give false.
        /// </summary>
        public virtual async Task<bool> Any<T>(Expression<Func<T, bool>> predicate) where T : IPdaEntity
        {
            return await mMobileServiceClient.CollisionLock.ExecuteLocked(async () => 
            { 
                try 
                {
                    if(Preferences.Get("UseOnlineOnly", false))
                        return (await mSyncService.Client.GetTable<T>().Where(predicate).Select(x => 1).ToEnumerableAsync()).Any();

                    return (await  mSyncService.Client.GetSyncTable<T>().Where(predicate).Select(x => 1).ToEnumerableAsync()).Any();
                }
                catch(Exception ex) 
                {
                    return false;
                }
            });
        }
        
        /// <summary>
        /// Looks up one entity by Id inside the CollisionLock. A blank id returns default without a
        /// query. Any error is logged as a warning and also gives default.
        /// </summary>
        public virtual async Task<T> Get<T>(string id) where T : IPdaEntity
        {
            return await mMobileServiceClient.CollisionLock.ExecuteLocked(async () => 
            {
                // Local helper, so the cached and uncached paths run the same query. Taking the
                // first item of the list gives default when no row has that Id.
                async Task<T> FullLoadById (string query)
                {
                    mLogger.WriteDebug($"Loading {typeof(T).Name} with id '{query}'", "FullLoadById");
                    
                    if (Preferences.Get("UseOnlineOnly", false))
                        return (await mSyncService.Client.GetTable<T>().Where(q => q.Id == query).ToListAsync()).FirstOrDefault();

                    return (await mSyncService.Client.GetSyncTable<T>().Where(q => q.Id == query).ToListAsync()).FirstOrDefault();
                }

                try 
                {
                    if(string.IsNullOrWhiteSpace(id))
                    return default;

                    // Custom-id entities are queried with an upper-case id, so 'ab12' and 'AB12'
                    // look up the same row and share one cache key.
                    if(typeof(ICustomIdPdaEntity).IsAssignableFrom(typeof(T)))
                    {
                        id = id.ToUpperInvariant();
                    }

                    // With caching on, the cache holds an AsyncLazy that wraps FullLoadById, keyed
                    // on the id string.
                    if(ConfigFile.UseCache)
                        return await mObjectCache.GetOrCreateAsync(id, (ICacheEntry c) => 
                        {
                            return new AsyncLazy<T>(async delegate { return await FullLoadById(id); 
                        });
                    });
                    else
                        return await FullLoadById(id);
                }
                
                catch(Exception ex) 
                {
                    mLogger.WriteWarning(ex);
                }

                return default;
            });
        }
        /// <summary>
        /// Formats the Guid in its hyphenated form, upper-cased. A null Guid becomes a null string,
        /// for which the string overload returns default.
        /// </summary>
        public virtual Task<T> Get<T>(Guid? id) where T : IPdaEntity
        {
            string value = id.HasValue ? id.Value.ToString().ToUpperInvariant() : null;
            return Get<T>(value);
        }

        /// <summary>
        /// Builds an AsyncObservableCollection and returns it as its ObservableCollection base
        /// type.
        /// </summary>
        public virtual async Task<ObservableCollection<T>> GetObservableCollection<T>() where T : IPdaEntity
        {
            return new AsyncObservableCollection<T>(await GetIEnumerable<T>());
        }

        public virtual async Task<AsyncObservableCollection<T>> GetAsyncObservableCollection<T>() where T : IPdaEntity
        {
            return new AsyncObservableCollection<T>(await GetIEnumerable<T>());
        }

        public virtual async Task<List<T>> GetList<T>() where T : IPdaEntity
        {
            return new List<T>(await GetIEnumerable<T>());
        }

        /// <summary>
        /// Reads the whole table. On any error the failure is logged and an empty list is returned,
        /// so callers cannot tell an empty table from a failed read.
        /// </summary>
        public virtual async Task<IEnumerable<T>> GetIEnumerable<T>() where T : IPdaEntity
        {
            return await mMobileServiceClient.CollisionLock.ExecuteLocked(async () => {
                try 
                {
                    return Preferences.Get("UseOnlineOnly", false) 
                    ? await mSyncService.Client.GetTable<T>().ToEnumerableAsync() 
                    : await mSyncService.Client.GetSyncTable<T>().ToEnumerableAsync();
                }
                catch (MobileServiceInvalidOperationException msioe)
                {
                    mLogger.WriteDebug($"Invalid operation: {msioe.Message}");
                    mLogger.Error(msioe);
                }
                catch(Exception ex) {
                    mLogger.Error(ex);
                }

                return new List<T>();
            });
            
            
        }

        /// <summary>
        /// Same as the overload without a predicate, except that the predicate becomes part of the
        /// table query instead of being applied in memory.
        /// </summary>
        public virtual async Task<IEnumerable<T>> GetIEnumerable<T>(Expression<Func<T, bool>> whereClause) where T : IPdaEntity
        {
            return await mMobileServiceClient.CollisionLock.ExecuteLocked(async () => {
                try 
                {
                    return Preferences.Get("UseOnlineOnly", false) 
                    ? await mSyncService.Client.GetTable<T>().Where(whereClause).ToEnumerableAsync()
                    : await mSyncService.Client.GetSyncTable<T>().Where(whereClause).ToEnumerableAsync();
                }
                catch (MobileServiceInvalidOperationException msioe)
                {
                    mLogger.WriteDebug($"Invalid operation: {msioe.Message}");
                    mLogger.Error(msioe);
                }
                catch(Exception ex) {
                    mLogger.Error(ex);
                }

                return new List<T>();
            });
        }

        /// <summary>
        /// Take(1) limits the query to one row; no match, or an error, gives default.
        /// </summary>
        public virtual async Task<T> Get<T>(Expression<Func<T, bool>> whereClause) where T : IPdaEntity
        {
            return await mMobileServiceClient.CollisionLock.ExecuteLocked(async () => {
                try 
                {
                    return Preferences.Get("UseOnlineOnly", false) 
                    ? (await mSyncService.Client.GetTable<T>().Where(whereClause).Take(1).ToListAsync()).FirstOrDefault()
                    : (await mSyncService.Client.GetSyncTable<T>().Where(whereClause).Take(1).ToListAsync()).FirstOrDefault();
                }
                catch (MobileServiceInvalidOperationException msioe)
                {
                    mLogger.WriteDebug($"Invalid operation: {msioe.Message}");
                    mLogger.Error(msioe);
                }
                catch(Exception ex) {
                    mLogger.Error(ex);
                }

                return default;
            });
        }

        /// <summary>
        /// Always queries the server table, whatever UseOnlineOnly says.
        /// </summary>
        public virtual async Task<IEnumerable<T>> GetIEnumerableOnline<T>(Expression<Func<T, bool>> whereClause) where T : IPdaEntity
        {
            return await mMobileServiceClient.CollisionLock.ExecuteLocked(async () => {
                try 
                {
                    return await mSyncService.Client.GetTable<T>().Where(whereClause).ToEnumerableAsync();
                }
                catch (MobileServiceInvalidOperationException msioe)
                {
                    mLogger.WriteDebug($"Invalid operation: {msioe.Message}");
                    mLogger.Error(msioe);
                }
                catch(Exception ex) {
                    mLogger.Error(ex);
                }

                return await Task.FromResult(new List<T>());
            });
        }

        public virtual async Task<ObservableCollection<T>> GetObservableCollection<T>(Expression<Func<T, bool>> whereClause) where T : IPdaEntity
        {
            return new AsyncObservableCollection<T>(await GetList<T>(whereClause));
        }

        public virtual async Task<ObservableCollection<T>> GetOrderedObservableCollection<T, TKey>(Expression<Func<T, bool>> whereClause, Expression<Func<T, TKey>> orderBy) where T : IPdaEntity
        {
            return new AsyncObservableCollection<T>(await GetOrderedList(whereClause, orderBy));
        }

        public virtual async Task<List<T>> GetList<T>(Expression<Func<T, bool>> whereClause) where T : IPdaEntity
        {
            return new List<T>(await GetIEnumerable(whereClause));
        }

        public virtual async Task<AsyncObservableCollection<T>> GetAsyncObservableCollection<T>(Expression<Func<T, bool>> whereClause) where T : IPdaEntity
        {
            var l = await GetList(whereClause);
            return new AsyncObservableCollection<T>(l, l.Count);
        }
        public virtual async Task<EntityObservableCollection<T>> GetEntityObservableCollection<T>() where T : PdaEntity
        {
            return new EntityObservableCollection<T>(await GetIEnumerable<T>());
        }

        /// <summary>
        /// Turns the projection from Select into a new list.
        /// </summary>
        public virtual async Task<List<TO>> GetList<T, TO>(Expression<Func<T, bool>> whereClause, Expression<Func<T, TO>> selectClause) where T : IPdaEntity
        {
            return new List<TO>(await Select(whereClause, selectClause));
        }

        /// <summary>
        /// A null whereClause returns an empty list, not all rows. The sorting is part of the table
        /// query.
        /// </summary>
        public virtual async Task<List<T>> GetOrderedList<T, TKey>(Expression<Func<T, bool>> whereClause, Expression<Func<T, TKey>> orderBy) where T : IPdaEntity
        {
            return await mMobileServiceClient.CollisionLock.ExecuteLocked(async () => {
                try 
                {
                    if (whereClause != null) {
                        return Preferences.Get("UseOnlineOnly", false) 
                        ?  await mSyncService.Client.GetTable<T>().Where(whereClause).OrderBy(orderBy).ToListAsync()
                        :  await mSyncService.Client.GetSyncTable<T>().Where(whereClause).OrderBy(orderBy).ToListAsync();
                    }
                }
                catch (MobileServiceInvalidOperationException msioe)
                {
                    mLogger.WriteDebug($"Invalid operation: {msioe.Message}");
                    mLogger.Error(msioe);
                }
                catch(Exception ex) {
                    mLogger.Error(ex);
                }

                return new List<T>();
            });
        }

        /// <summary>
        /// Works like GetOrderedList, with the same null and error handling, but sorts in
        /// descending order.
        /// </summary>
        public virtual async Task<List<T>> GetOrderedListDecending<T, TKey>(Expression<Func<T, bool>> whereClause, Expression<Func<T, TKey>> orderBy)  where T : IPdaEntity
        {
            return await mMobileServiceClient.CollisionLock.ExecuteLocked(async () => {
                try 
                {
                    if (whereClause != null) {
                        return Preferences.Get("UseOnlineOnly", false) 
                        ? await mSyncService.Client.GetTable<T>().Where(whereClause).OrderByDescending(orderBy).ToListAsync()
                        : await mSyncService.Client.GetSyncTable<T>().Where(whereClause).OrderByDescending(orderBy).ToListAsync();
                    }
                }
                catch (MobileServiceInvalidOperationException msioe)
                {
                    mLogger.WriteDebug($"Invalid operation: {msioe.Message}");
                    mLogger.Error(msioe);
                }
                catch(Exception ex) {
                    mLogger.Error(ex);
                }

                return new List<T>();
            });
        }

        /// <summary>
        /// Runs raw SQL against the local SQLite store, whatever UseOnlineOnly says. It matches
        /// FilterPropertyName against many values in one query, ignoring case.
        /// </summary>
        public virtual async Task<IEnumerable<T>> GetBigFilteredList<T>(string FilterPropertyName, string[] FilterPropertyValues) where T : IPdaEntity
        {
            return await mMobileServiceClient.CollisionLock.ExecuteLocked(async () => {
                try 
                {
                    // Each value becomes a named parameter: ['a','b'] gives @p0='a', @p1='b' and
                    // the list text '@p0,@p1'.
                    var parameters = FilterPropertyValues.Select((c, i) => new KeyValuePair<string, object>("@p" + i, c)).ToDictionary(p => p.Key, p => p.Value);
                    var whereClause = string.Join(",", parameters.Keys); 
                    // Brackets quote the column, and any ']' in the name is doubled, so 'x]y'
                    // becomes '[x]]y]'.
                    var columnName = "[" + FilterPropertyName.Replace("]", "]]") + "]";
                    // The table name is the entity's type name, so the query reads as SELECT *
                    // FROM T WHERE [Col] collate NOCASE IN (@p0,@p1).
                    var result = await ((MobileServiceSQLiteStore)mSyncService.Store).ExecuteQueryAsync(typeof(T).Name, $"SELECT * FROM {typeof(T).Name} WHERE {columnName} collate NOCASE IN ({whereClause})", parameters);
                    var jsonSerializer = JsonSerializer.Create(mSyncService.Client.SerializerSettings);
                    // Rows are converted with the client's serializer settings, lazily, as the
                    // returned sequence is enumerated.
                    return result.Select(c => c.ToObject<T>(jsonSerializer));
                }
                catch (MobileServiceInvalidOperationException msioe)
                {
                    mLogger.WriteDebug($"Invalid operation: {msioe.Message}");
                    mLogger.Error(msioe);
                }
                catch(Exception ex) {
                    mLogger.Error(ex);
                }

                return new List<T>();
            });
        }

        /// <summary>
        /// Applies the filter and projection in the table query. When both clauses are null, no
        /// query runs and an empty list is returned.
        /// </summary>
        public virtual async Task<List<TO>> Select<T, TO>(Expression<Func<T, bool>> whereClause, Expression<Func<T, TO>> selectClause) where T : IPdaEntity
        {
            return await mMobileServiceClient.CollisionLock.ExecuteLocked(async () => {
                try 
                {
                    if(whereClause != null || selectClause != null)
                    return Preferences.Get("UseOnlineOnly", false) 
                        ? await mSyncService.Client.GetTable<T>().Where(whereClause).Select(selectClause).ToListAsync()
                        : await mSyncService.Client.GetSyncTable<T>().Where(whereClause).Select(selectClause).ToListAsync();
                }
                catch (MobileServiceInvalidOperationException msioe)
                {
                    mLogger.WriteDebug($"Invalid operation: {msioe.Message}");
                    mLogger.Error(msioe);
                }
                catch(Exception ex) 
                {
                    mLogger.Error(ex);
                }

                return new List<TO>();
            });
        }

        /// <summary>
        /// Writes the item straight into the server table, past the offline queue; false when the
        /// server can't be reached or refuses it.
        /// </summary>
        public virtual async Task<bool> SaveToServer<T>(T newItem) where T : IPdaEntity
        {
            try
            {
                // The item is serialized to a JObject with the client's own settings before the
                // untyped insert. This call does not take the CollisionLock.
                var jsonSerializer = JsonSerializer.Create(mSyncService.Client.SerializerSettings);
                await mSyncService.Client.GetTable<T>().InsertAsync(JObject.FromObject(newItem, jsonSerializer));
                return true;
            }
            catch(Exception ex)
            {
                mLogger.Error(ex);
            }

            return false;
        }

        /// <summary>
        /// Later calls use the new service's client and store. PreLoad results, ActiveModules and
        /// cache entries from the old service remain.
        /// </summary>
        public virtual void ChangeSyncService(ISyncService newSyncService)
        {
            mSyncService = newSyncService;
        }

        /// <summary>
        /// Runs the SQL synchronously on the current store, outside the CollisionLock.
        /// </summary>
        public virtual IList<JObject> ExecuteQuery(string sql)
        {
            return mSyncService.Store.ExecuteQuery(sql);
        }

        /// <summary>
        /// Clears the settings dictionary, drops some loaded lookups and resets the object cache.
        /// PDAInstellingenGD, CategorieOpties, PdaPermissionsModels and ActiveModules are left as
        /// they are.
        /// </summary>
        public virtual void Dispose() {
            PDAInstellingenGebruikerDevice?.Clear();
            SubObjectCategories = null;
            Licentie = null;
            CurrentEngineer = null;
            mObjectCache?.Reset();
        }
    }
}

/*
 * Declares the central data-access contract: loading, a replaceable sync service, and
 * configuration, licence and engineer properties. It also offers generic queries over IPdaEntity
 * types. Many of these queries filter, project or order with LINQ expression trees, and the
 * results come back as tasks of lists, enumerables or observable collections.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq.Expressions;
using System.Threading.Tasks;
using EvbeVo.v2.Client.Domain.Entities;
using EvbeVo.v2.Client.Extensions.Collections;
using EvbeVo.v2.Client.Shared.Common;
using EvbeVo.v2.Shared.Common.Models;
using Newtonsoft.Json.Linq;
using SharedConstantes = EvbeVo.v2.Shared.Common.Constantes;

namespace EvbeVo.v2.Client.BusinessLogic.Interfaces
{
    public interface IDataService : IDisposable
    {
        Task PreLoad(bool ConfigOnly);
        /// <summary>
        /// Swaps the sync service at runtime; it takes the ISyncService contract declared
        /// alongside.
        /// </summary>
        void ChangeSyncService(ISyncService newSyncService);

        List<PdaPermissionProperty> PdaPermissionsModels { get; set; }
        ConfigfileV2 ConfigFile { get; set; }
        Medewerker CurrentEngineer { get; }
        Licentie Licentie { get; }
        Dictionary<SharedConstantes.SettingPropertyName, object> PDAInstellingenGebruikerDevice { get; }
        SharedConstantes.TornevelModules[] ActiveModules { get; }
        List<SubObjectCategorie> SubObjectCategories { get; }
        List<StamtabelkenmerkCategorieOpties> CategorieOpties { get; }

        /// <summary>
        /// Predicates are typed as Expression&lt;Func&lt;T, bool&gt;&gt; rather than plain
        /// delegates, so an implementation can inspect or translate them instead of only invoking
        /// them in memory.
        /// </summary>
        Task<bool> Any<T>(Expression<Func<T, bool>> predicate) where T : IPdaEntity;
        Task<T> Get<T>(Expression<Func<T, bool>> whereClause) where T : IPdaEntity;
        /// <summary>
        /// Lookup by id has nullable Guid and string overloads; a string argument binds to the
        /// string overload.
        /// </summary>
        Task<T> Get<T>(Guid? id) where T : IPdaEntity;
        Task<T> Get<T>(string id) where T : IPdaEntity;
        Task<AsyncObservableCollection<T>> GetAsyncObservableCollection<T>() where T : IPdaEntity;
        Task<AsyncObservableCollection<T>> GetAsyncObservableCollection<T>(Expression<Func<T, bool>> whereClause) where T : IPdaEntity;
        /// <summary>
        /// The only member constrained to the concrete PdaEntity class rather than the IPdaEntity
        /// interface.
        /// </summary>
        Task<EntityObservableCollection<T>> GetEntityObservableCollection<T>() where T : PdaEntity;
        Task<IEnumerable<T>> GetIEnumerable<T>(Expression<Func<T, bool>> whereClause) where T : IPdaEntity;
        Task<IEnumerable<T>> GetIEnumerableOnline<T>(Expression<Func<T, bool>> whereClause) where T : IPdaEntity;
        Task<IEnumerable<T>> GetIEnumerable<T>() where T : IPdaEntity;
        Task<List<T>> GetList<T>() where T : IPdaEntity;
        Task<List<T>> GetList<T>(Expression<Func<T, bool>> whereClause) where T : IPdaEntity;
        /// <summary>
        /// Takes the same arguments and returns the same type as Select further down.
        /// </summary>
        Task<List<TO>> GetList<T, TO>(Expression<Func<T, bool>> whereClause, Expression<Func<T, TO>> selectClause) where T : IPdaEntity;
        /// <summary>
        /// The orderBy key selector fixes TKey; GetOrderedListDecending takes the same arguments.
        /// </summary>
        Task<List<T>> GetOrderedList<T, TKey>(Expression<Func<T, bool>> whereClause, Expression<Func<T, TKey>> orderBy) where T : IPdaEntity;
        Task<List<T>> GetOrderedListDecending<T, TKey>(Expression<Func<T, bool>> whereClause, Expression<Func<T, TKey>> orderBy) where T : IPdaEntity;
        Task<ObservableCollection<T>> GetOrderedObservableCollection<T, TKey>(Expression<Func<T, bool>> whereClause, Expression<Func<T, TKey>> orderBy) where T : IPdaEntity;
        Task<ObservableCollection<T>> GetObservableCollection<T>() where T : IPdaEntity;
        Task<ObservableCollection<T>> GetObservableCollection<T>(Expression<Func<T, bool>> whereClause) where T : IPdaEntity;
        Task<bool> SaveToServer<T>(T newItem) where T : IPdaEntity;
        Task<List<TO>> Select<T, TO>(Expression<Func<T, bool>> whereClause, Expression<Func<T, TO>> selectClause) where T : IPdaEntity;
        /// <summary>
        /// The filter field is named by a string and matched against an array of candidate values,
        /// so a misspelt property name is not caught at compile time.
        /// </summary>
        Task<IEnumerable<T>> GetBigFilteredList<T>(string FilterPropertyName, string[] FilterPropertyValues) where T : IPdaEntity;
        /// <summary>
        /// Synchronous, unlike the other queries: it takes a raw SQL string and returns the results
        /// as a list of JObject.
        /// </summary>
        IList<JObject> ExecuteQuery(string sql);
        /// <summary>
        /// force defaults to false; the result has the same type as the settable
        /// PdaPermissionsModels property.
        /// </summary>
        Task<List<PdaPermissionProperty>> GetPdaPermissionsModels(bool force = false);
    }
}

/*
 * Generic data access for any entity type T that derives from PdaEntity. Every read opens its own
 * PdaContext and runs inside the mobile service client's CollisionLock, disposing the context
 * before the result is returned. Inserts, updates and deletes go through the mobile service client
 * instead of the context. After each write, an activity is recorded on the tracker when the type
 * name of T is a key in ObjectsToTrack. UpdateAsync looks for an existing row first and falls back
 * to CreateAsync when none is found.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using EvbeVo.v2.Client.Interfaces.MobileService;
using EvbeVo.v2.Shared.Common.Models;
using EvbeVo.v2.Client.Data;
using EvbeVo.v2.Client.Domain.Services.Interfaces;
using EvbeVo.v2.Client.Domain.Services.Helpers.ActivityTracking;
using Microsoft.EntityFrameworkCore;
using Xamarin.Essentials;

namespace EvbeVo.v2.Client.Domain.Services
{
    /// <summary>
    /// T is constrained to PdaEntity, which supplies the Id, CreatedAt, UpdatedAt, Deleted and
    /// Version members used below.
    /// </summary>
    public class GenericDataService<T> : IGenericDataService<T>
        where T : PdaEntity
    {
        /// <summary>
        /// Supplies the CollisionLock that wraps every read, the id lookups through GetTable, and
        /// the insert, update and delete calls.
        /// </summary>
        private readonly IPdaMobileServiceClient mMobileServiceClient;
        /// <summary>
        /// Receives one activity per created, updated or deleted entity, built by OR-ing the flag
        /// stored for typeof(T).Name with the matching ActivityType.
        /// </summary>
        private readonly IActivityTracker mActivityTracker;
        public GenericDataService(IPdaMobileServiceClient mobileServiceClient, IActivityTracker activityTracker)
        {
            mMobileServiceClient = mobileServiceClient;
            mActivityTracker = activityTracker;
        }


        /// <summary>
        /// The context is created and disposed inside the locked delegate, so no context is shared
        /// between calls.
        /// </summary>
        public virtual Task<bool> AnyAsync(Expression<Func<T, bool>> predicate) =>
            mMobileServiceClient.CollisionLock.ExecuteLocked(async () =>
            {
                using var context = new PdaContext();
                return await context.Set<T>().AnyAsync(predicate);
            });

        public virtual async Task CreateAsync(T entity)
        {
            if (entity == null)
            {
                throw new ArgumentNullException(nameof(entity));
            }

            // CreatedAt and UpdatedAt read the clock separately, so the two values can differ by a
            // few ticks.
            entity.CreatedAt = DateTimeOffset.Now;
            entity.UpdatedAt = DateTimeOffset.Now;
            // A newly created entity always starts undeleted, whatever the caller passed.
            entity.Deleted = false;

            // Version is filled only when the caller left it null: the 8 bytes of the creation
            // time in Unix seconds, in the machine's byte order. CreatedAt was just set, so the
            // DateTimeOffset.Now fallback is not reached here.
            entity.Version ??= BitConverter.GetBytes((entity.CreatedAt ?? DateTimeOffset.Now).ToUnixTimeSeconds());

             await mMobileServiceClient.InsertAsync(entity);

            var typename = typeof(T).Name;

            // Tracking happens only after InsertAsync completes; if the insert throws, no Create
            // activity is recorded.
            if (mActivityTracker.ObjectsToTrack.ContainsKey(typename))
            {
                mActivityTracker.AddActivity(mActivityTracker.ObjectsToTrack[typename] | ActivityType.Create, entity.Id?.ToString());
            }
        }

        public async Task DeleteAsync(string id)
        {
            // The lookup runs under the lock, but the delete itself runs after the lock is
            // released. A missing id throws ArgumentException before anything is deleted or
            // tracked.
            var entityToDelete = await mMobileServiceClient.CollisionLock.ExecuteLockedAction(() =>
            {
                using var context =  new PdaContext();

                // The id is compared exactly as given, without the upper-casing that GetByIdAsync
                // applies.
                var entityToDelteCall = context.Set<T>().FirstOrDefault(e => e.Id == id);
                if (entityToDelteCall == null)
                {
                    throw new ArgumentException(nameof(id));
                }

                return entityToDelteCall;
            });

            await mMobileServiceClient.DeleteAsync(entityToDelete);

            string typeName  = typeof(T).Name;

            if (mActivityTracker.ObjectsToTrack.ContainsKey(typeName))
            {
                mActivityTracker.AddActivity(mActivityTracker.ObjectsToTrack[typeName] | ActivityType.Delete, id?.ToString());
            }
        }

        public async Task DeleteAsync(Expression<Func<T, bool>> predicate)
        {
            var entitiesToDelete = new List<T>();
            // All matching rows are loaded up front under the lock. They are then deleted one by
            // one outside it.
            entitiesToDelete = await mMobileServiceClient.CollisionLock.ExecuteLocked(async () =>
            {
                using var context =  new PdaContext();
                return await context.Set<T>().Where(predicate).ToListAsync();
            });

            if (entitiesToDelete.Any())
            {
                // Each entity is deleted and tracked in turn. If one delete throws, the entities
                // before it stay deleted and tracked.
                foreach (var entity in entitiesToDelete)
                {
                    await mMobileServiceClient.DeleteAsync(entity);

                    string typeName = typeof(T).Name;

                    if (mActivityTracker.ObjectsToTrack.ContainsKey(typeName))
                    {
                        mActivityTracker.AddActivity(mActivityTracker.ObjectsToTrack[typeName] | ActivityType.Delete, entity.Id?.ToString());
                    }
                }
            }

        }

        /// <summary>
        /// The entity is passed straight to the client without a null check or a lookup, then
        /// tracked by its Id.
        /// </summary>
        public async Task DeleteAsync(T entity)
        {
            await  mMobileServiceClient.DeleteAsync(entity);
            string typeName = typeof(T).Name;

            if (mActivityTracker.ObjectsToTrack.ContainsKey(typeName))
            {
                mActivityTracker.AddActivity(mActivityTracker.ObjectsToTrack[typeName] | ActivityType.Delete, entity.Id?.ToString());
            }
        }

        /// <summary>
        /// All matches are loaded into a list and the first one is returned, or null when the list
        /// is empty.
        /// </summary>
        public async Task<T> GetAsync(Expression<Func<T, bool>> predicate) => 
            (await GetAllAsync(predicate)).FirstOrDefault();

        /// <summary>
        /// Because the includes are typed as object, this call resolves to GetAllAsync with TKey
        /// set to object.
        /// </summary>
        public async Task<T> GetAsync(Expression<Func<T, bool>> predicate, params Expression<Func<T, object>>[] includes) => 
            (await GetAllAsync(predicate, includes)).FirstOrDefault();

        public Task<List<T>> GetAllAsync(Expression<Func<T, bool>> predicate) =>
            mMobileServiceClient.CollisionLock.ExecuteLocked(async () =>
            {
                using var context = new PdaContext();
                // AsNoTracking returns detached entities, so changes to them do nothing until they
                // are passed to UpdateAsync.
                return await context.Set<T>().Where(predicate).AsNoTracking()
                    .ToListAsync();
            });

        public Task<List<T>> GetAllAsync<TKey>(Expression<Func<T, bool>> predicate,params Expression<Func<T, TKey>>[] includes) =>
            mMobileServiceClient.CollisionLock.ExecuteLocked(async () =>
            {
                using var context = new PdaContext();
                IQueryable<T> query = context.Set<T>().Where(predicate);

                foreach (var includeExpression in includes)
                {
                    // Each include expression is added to the query in the order it was given.
                    query = query.Include(includeExpression);
                }

                return await query.AsNoTracking().ToListAsync();
            });

        public async Task<List<T>> GetAllAsync() =>
            await mMobileServiceClient.CollisionLock.ExecuteLocked(async () =>
                {

                    using var context = new PdaContext();
                    var query = context.Set<T>().AsNoTracking();
                    return await query.ToListAsync();
                });

        public async Task<List<T>> GetAllAsync(params Expression<Func<T, bool>>[] predicates) =>
            await mMobileServiceClient.CollisionLock.ExecuteLocked(async () =>
            {
                using var context = new PdaContext();
                // With no predicates, the whole table is returned by a query that does not use
                // AsNoTracking.
                if (!predicates.Any())
                {
                    return await context.Set<T>().ToListAsync();
                }

                IQueryable<T> query = context.Set<T>();
                foreach (var predicate in predicates)
                {
                    // Each extra Where narrows the query, so the predicates are combined with AND.
                    query = query.Where(predicate);
                }

                return await query.AsNoTracking().ToListAsync();
            });

        public async Task<List<T>> GetAllOrderByAsync<TKey>(Expression<Func<T, TKey>> keySelector,params Expression<Func<T, bool>>[] predicates) =>
            await mMobileServiceClient.CollisionLock.ExecuteLocked(async () =>
            {
                using var context = new PdaContext();

                IQueryable<T> query = context.Set<T>();

                foreach (var predicate in predicates)
                {
                    query = query.Where(predicate);
                }

                // Sorting is ascending and is applied after all the filters.
                query = query.OrderBy(keySelector);
                query.ToQueryString();
                return await query.AsNoTracking().ToListAsync();
            });

        /// <summary>
        /// A null id or one that is blank after ToString returns null. Otherwise the id is looked
        /// up through the client's table rather than PdaContext.
        /// </summary>
        public async Task<T> GetByIdAsync(object id)
        {
             return await mMobileServiceClient.CollisionLock.ExecuteLocked(async () =>
             {
                 if (id == null)
                 {
                     return null;
                 }

                 string idString = id.ToString();

                 if (string.IsNullOrWhiteSpace(idString))
                 {
                     return null;
                 }
                 //Check to see if it inherits the CustomIdEntity class, if so don't upper case the key
                 if (!typeof(ICustomIdPdaEntity).IsAssignableFrom(typeof(T)))
                 {
                     // For example, "ab12" becomes "AB12". Types implementing ICustomIdPdaEntity
                     // keep the id exactly as given.
                     idString = idString.ToUpperInvariant();
                 }

                 var result = await mMobileServiceClient.GetTable<T>().LookupAsync(idString);
                 return result;
             }
  
             );
        }

        /// <summary>
        /// Uses the same id normalisation as the overload above, but queries PdaContext directly so
        /// the includes can be applied. SingleOrDefaultAsync throws if more than one row has that
        /// id.
        /// </summary>
        public async Task<T> GetByIdAsync(object id,params Expression<Func<T, object>>[] includes)
        {           
            return await mMobileServiceClient.CollisionLock.ExecuteLocked(async () =>
            {
                if (id == null) return null;

                string idString = id.ToString();

                if (string.IsNullOrWhiteSpace(idString))
                {
                    return null;
                }
                //Check to see if it inherits the CustomIdEntity class, if so don't upper case the key
                if (!typeof(ICustomIdPdaEntity).IsAssignableFrom(typeof(T)))
                {
                    idString = idString.ToUpperInvariant();
                }

                using var context = new PdaContext();
                IQueryable<T> query = context.Set<T>();

                foreach (var includeExpression in includes)
                {
                    query = query.Include(includeExpression);
                }

                return await query.SingleOrDefaultAsync(e => e.Id == idString);
                
            });
        }

        /// <summary>
        /// The projection is part of the database query, so only the selected values are loaded.
        /// </summary>
        public async Task<List<PT>> SelectAsync<PT>(Expression<Func<T, bool>> predicate, Expression<Func<T, PT>> selectClause) =>
            await mMobileServiceClient.CollisionLock.ExecuteLocked(async () =>
            {
                using var context = new PdaContext();
                return await context.Set<T>().Where(predicate).Select(selectClause).ToListAsync();
            });
            

        public async Task<List<PT>> SelectAsync<PT>(Expression<Func<T, PT>> selectClause) =>
            await mMobileServiceClient.CollisionLock.ExecuteLocked(async () =>
            {
                using var context = new PdaContext();
                return await context.Set<T>().Select(selectClause).ToListAsync();
            });

        /// <summary>
        /// A null entity throws ArgumentException before any lookup.
        /// </summary>
        public async Task UpdateAsync(T entity)
        {
            if (entity == null)
            {
                throw new ArgumentException(nameof(entity));
            }


            // When the SaveOnChangeOnly preference is true (it defaults to false), an entity that
            // Equals the stored copy returns early, with no write and no activity.
            if (Preferences.Get("SaveOnChangeOnly", false))
            {
                var currentEntity = await GetByIdAsync(entity.Id); 
                if (currentEntity != null && currentEntity.Equals(entity))
                {
                    return;
                }
            }

            T existingEntity;

            // Types assignable to CustomIdPdaEntity are looked up by their mapped primary key
            // values. All other types are looked up by Id through GetByIdAsync.
            if ( typeof(CustomIdPdaEntity).IsAssignableFrom(typeof(T)))
            {
              
               existingEntity = await SingleById(entity);
            }
            else
            {
                existingEntity = await GetByIdAsync(entity.Id);
            }
            

            // A missing row turns the update into CreateAsync. That resets the timestamps and
            // Deleted flag and records a Create activity instead of an Update.
            if (existingEntity == null)
            {
                await CreateAsync(entity);
                return;
            }

            // Only UpdatedAt is refreshed here; CreatedAt and Version are sent as the caller
            // provided them.
            entity.UpdatedAt = DateTimeOffset.Now;

            await mMobileServiceClient.UpdateAsync(entity);

            var typename = typeof(T).Name;
            if (mActivityTracker.ObjectsToTrack.ContainsKey(typename))
            {
                mActivityTracker.AddActivity(mActivityTracker.ObjectsToTrack[typename] | ActivityType.Update, entity.Id?.ToString());
            }
        }

        /// <summary>
        /// Reads the primary key definition of T from the EF model, collects the entity's values
        /// for those key properties by reflection in key order, and passes them to FindAsync. For
        /// example, a key of (A, B) gives the array [entity.A, entity.B].
        /// </summary>
        private async Task<T> SingleById(T entity) =>
            await mMobileServiceClient.CollisionLock.ExecuteLocked( async () =>
            {
                using var context = new PdaContext();
                var properties = new List<object>();
                var entityType =  context.Model.GetEntityTypes().FirstOrDefault(x => x.ClrType == typeof(T));

                // Throws when T is not mapped as an entity type in PdaContext.
                if (entityType == null)
                    throw new Exception("Given type for TEntity is not of a table.");

                var tableName = entityType.GetTableName();
                var key = entityType.FindPrimaryKey();

                foreach (var property in key.Properties)
                {
               
                    var propInfo = entity.GetType().GetProperty(property.Name, property.ClrType);
                    // A key property without a matching CLR property of the same type is skipped,
                    // which leaves the value array shorter than the key.
                    if (propInfo == null) 
                        continue;

                    var value = propInfo.GetValue(entity, null);
                    properties.Add(value);
                }

                var result =  await context.Set<T>().FindAsync(properties.ToArray());
                return result;

            });

        public async Task<int> MaxAsync(Expression<Func<T, bool>> predicate, Expression<Func<T, int?>> maxPredicate) =>
            await mMobileServiceClient.CollisionLock.ExecuteLocked(async () =>
            {
                using var context = new PdaContext();
                IQueryable<T> query = context.Set<T>().Where(predicate);

                // Any runs as a separate synchronous query, so an empty match returns 0 without
                // calling MaxAsync.
                if (! query.Any())
                {
                    return 0;
                }

                // When every selected value is null, the maximum is null and becomes 0; for
                // example, the values {null, 3, 7} give 7.
                return (await query.MaxAsync(maxPredicate)).GetValueOrDefault();
            });

    }
}

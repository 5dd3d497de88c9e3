using EvbeVo.v2.Shared.Common.Models;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace EvbeVo.v2.Client.Domain.Services.Interfaces
{
    public interface IGenericDataService<T> where T : IPdaEntity
    {
        #region Task<bool>
        /// <summary>
        /// Hiermee kun je bepalen of er records zijn waarop deze query van toe passing is.
        /// </summary>
        /// <param name="predicate">De query</param>
        /// <returns>True als er records zijn, anders false.</returns>
        Task<bool> AnyAsync(Expression<Func<T, bool>> predicate);
        #endregion

        #region Task
        /// <summary>
        /// Create
        /// </summary>
        /// <param name="entity">The entity.</param>
        /// <returns>
        /// Task
        /// </returns>
        Task CreateAsync(T entity);
        #endregion

        #region Task<T>
        /// <summary>
        /// Get single.
        /// </summary>
        /// <param name="predicate">The predicate.</param>
        /// <returns>
        /// Task
        /// </returns>
        Task<T> GetAsync(Expression<Func<T, bool>> predicate);

        /// <summary>
        /// Each include is a navigation property that is loaded with the result.
        /// </summary>
        Task<T> GetAsync(Expression<Func<T, bool>> predicate, params Expression<Func<T, object>>[] includes);

        Task<T> GetByIdAsync(object id);
        /// <summary>
        /// The id is typed as object, so the caller has to pass a value of the key's actual type.
        /// </summary>
        Task<T> GetByIdAsync(object id, params Expression<Func<T, object>>[] includes);
        #endregion

        #region Task<List<T>>
        /// <summary>
        /// Get.
        /// </summary>
        /// <param name="predicate">The predicate.</param>
        /// <returns>
        /// Task
        /// </returns>
        Task<List<T>> GetAllAsync(Expression<Func<T, bool>> predicate);

		/// <summary>
		/// Because includes share the single TKey type, navigations of different types cannot be
		/// mixed in one call.
		/// </summary>
		Task<List<T>> GetAllAsync<TKey>(Expression<Func<T, bool>> predicate, params Expression<Func<T, TKey>>[] includes);

		/// <summary>
		/// Several predicates may be given; how they combine is left to the implementation.
		/// </summary>
		Task<List<T>> GetAllAsync(params Expression<Func<T, bool>>[] predicate);

		/// <summary>
		/// Sorts by keySelector after the predicates are applied.
		/// </summary>
		Task<List<T>> GetAllOrderByAsync<TKey>(Expression<Func<T, TKey>> keySelector,params Expression<Func<T, bool>>[] predicates);

		Task<List<T>> GetAllAsync();
        #endregion

        #region Task
        /// <summary>
        /// Update a single entity
        /// </summary>
        /// <param name="entity">The entity.</param>
        /// <returns>
        /// Task
        /// </returns>
        Task UpdateAsync(T entity);
        #endregion

        #region Task<List<PT>>
        /// <summary>
        /// Select.
        /// </summary>
        /// <typeparam name="PT">The type of the t.</typeparam>
        /// <param name="predicate">The predicate.</param>
        /// <param name="selectClause">The select clause.</param>
        /// <returns>
        /// Task
        /// </returns>
        Task<List<PT>> SelectAsync<PT>(Expression<Func<T, bool>> predicate, Expression<Func<T, PT>> selectClause);

        /// <summary>
        /// Select.
        /// </summary>
        /// <typeparam name="PT">The type of the t.</typeparam>
        /// <param name="selectClause">The select clause.</param>
        /// <returns>
        /// Task
        /// </returns>
        Task<List<PT>> SelectAsync<PT>(Expression<Func<T, PT>> selectClause);
        #endregion

        #region Task
        /// <summary>
        /// Delete
        /// </summary>
        /// <param name="id">the id</param>
        /// <returns>
        /// Task
        /// </returns>
        Task DeleteAsync(string id);

        /// <summary>
        /// Delete.
        /// </summary>
        /// <param name="entity">The entity.</param>
        /// <returns>
        /// Task
        /// </returns>
        Task DeleteAsync(T entity);

        /// <summary>
        /// Delete.
        /// </summary>
        /// <param name="predicate">The predicate.</param>
        /// <returns>
        /// Task
        /// </returns>
        Task DeleteAsync(Expression<Func<T, bool>> predicate);
        #endregion


        /// <summary>
        /// The projection is nullable int so that the maximum over the matching rows can be
        /// expressed; what is returned when no row matches is left to the implementation.
        /// </summary>
        Task<int> MaxAsync(Expression<Func<T, bool>> predicate, Expression<Func<T, int?>> maxPredicate);
    }
}

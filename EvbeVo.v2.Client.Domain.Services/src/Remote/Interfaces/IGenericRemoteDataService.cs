/*
 * Declares a minimal remote data contract for any T. It creates an entity and fetches every entity
 * that matches an expression predicate.
 */
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace EvbeVo.v2.Client.Domain.Services.Remote.Interfaces
{
    public interface IGenericRemoteDataService<T>
    {
        Task Create(T entity);
        Task<IEnumerable<T>> GetAll(Expression<System.Func<T, bool>> predicate);

    }
}

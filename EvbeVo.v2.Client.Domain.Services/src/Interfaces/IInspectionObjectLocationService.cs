using EvbeVo.v2.Client.Domain.Entities;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace EvbeVo.v2.Client.Domain.Services.Interfaces
{
    public interface IInspectionObjectLocationService : IGenericDataService<KeuringsObjectLokatie>
    {
        #region List<InspectionObjectLocation>
        /// <summary>
        /// Gets the filtered root locations for relation asynchronously.
        /// </summary>
        /// <param name="relationId">The relation identifier.</param>
        /// <param name="searchText">The search text.</param>
        /// <returns></returns>
        Task<List<KeuringsObjectLokatie>> GetFilteredRootLocationsForRelationAsync(Guid relationId, string searchText);

        /// <summary>
        /// Gets the root locations for relation asynchronously.
        /// </summary>
        /// <param name="relationId">The relation identifier.</param>
        /// <returns></returns>
        Task<List<KeuringsObjectLokatie>> GetRootLocationsForRelationAsync(Guid relationId);

        /// <summary>
        /// Gets the sub locations for location asynchronously.
        /// </summary>
        /// <param name="parentId">The parent identifier.</param>
        /// <returns></returns>
        Task<List<KeuringsObjectLokatie>> GetSubLocationsForLocationAsync(Guid parentId);

        /// <summary>
        /// Each element of searchText is matched against the location path.
        /// </summary>
        Task<List<KeuringsObjectLokatie>> GetFilteredRootLocationsForRelationByKeuringsobjectLokatiepad(Guid relationId, string[] searchText);

        /// <summary>
        /// Returns the ancestors of the given location.
        /// </summary>
        Task<List<KeuringsObjectLokatie>> GetParentLocations(KeuringsObjectLokatie location);

        /// <summary>
        /// Returns every level below the location, unlike GetSubLocationsForLocationAsync, which
        /// takes a parent id.
        /// </summary>
        Task<List<KeuringsObjectLokatie>> GetAllSubLocationsAsync(KeuringsObjectLokatie location);
        #endregion
    }
}

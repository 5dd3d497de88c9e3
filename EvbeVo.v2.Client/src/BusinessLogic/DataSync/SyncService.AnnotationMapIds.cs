using EvbeVo.v2.Client.BusinessLogic.Interfaces;
using EvbeVo.v2.Client.Data;
using EvbeVo.v2.Client.Domain.Entities;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace EvbeVo.v2.Client.BusinessLogic.DataSync
{
    public partial class SyncService : ISyncService
    {
        #region NietOndernomen

        /// <summary>
        /// Haalt de ids (annotatiemaps.annotatiemapid) op van de aan de relatie van de serviceorder gekoppelde annotatiemaps. 
        /// </summary>
        /// <param name="serviceOrder">De serviceorder waarvan de relatie wordt gebruikt</param>
        /// <returns>List with Ids van aan de serviceorder gekoppelde annotatiemaps</returns>
        private async Task<List<Guid>> GetAnnotationMapIdsToStop(ServiceOrder serviceOrder)
        {
            // The context is disposed when the method returns, so the returned ids stay usable but
            // no tracked entities remain.
            using (var context = new PdaContext(false)) // Don't set lastsyncdate
            {
                // Whole AnnotationMap rows are loaded and projected to ids in memory after
                // ToListAsync. A customer with no maps yields an empty list, never null. A null
                // serviceOrder throws before any query runs.
                return (await context.AnnotationMaps.Where(x => x.RelatieId ==
                serviceOrder.RelatieId).ToListAsync())
                           .Select(x => x.AnnotationMapId)
                           .ToList();
            }
        }

        #endregion
    }
}

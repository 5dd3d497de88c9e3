/*
 * Counts the inspection objects on a service order from its non-deleted inspection results, using
 * the shared PdaContext per call. One method returns a single distinct-object total. The other
 * returns per-object tallies for one relation, limited to objects whose category passes the
 * sub-object category filters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using EvbeVo.v2.Client.Data;
using EvbeVo.v2.Client.Domain.Services.Helpers;
using EvbeVo.v2.Client.Domain.Services.Interfaces;
using Microsoft.EntityFrameworkCore;
using System.Threading.Tasks;
using EvbeVo.v2.Client.Domain.Entities;

namespace EvbeVo.v2.Client.Domain.Services
{
    public partial class ServiceOrderService : GenericDataService<ServiceOrder>, IServiceOrderService
    {
        /// <summary>
        /// Filters by ServiceOrderId only and disposes its own context after the count completes.
        /// </summary>
        public async Task<int> GetTotalObjectCountFromRelatie(Guid id)
        {
            using (var context = new PdaContext(false))
            {
                // Drops objects whose category is a sub-object category or is marked
                // NietMeetellen, then counts each KeuringsObjectId once even if it has several
                // results. This is the opposite selection from the sub-category query below.
                return await context.KeuringsResultaat
                 .Where(k => k.ServiceOrderId == id
                     && k.Deleted != true
                     && !context.SubObjectCategorie.Any(s => s.SubObjectCategorieId == k.InspectionObject.Categorieid)
                     && !context.StamtabelkenmerkCategorieOpties.Any(s => s.NietMeetellen
                         && (Guid?)s.KenmerkId == k.InspectionObject.Categorieid))
                     .Select(k => k.InspectionObject.KeuringsObjectId)
                     .Distinct()
                     .CountAsync();
            }
        }

        /// <summary>
        /// Yields one ServiceOrderCount per object with base inspection results that also passes
        /// the category filters; objects failing either query are omitted, so an empty list is
        /// possible.
        /// </summary>
        public async Task<List<ServiceOrderCount>> GetAllFromOrganisationAsync(Guid id, Guid relatieId, bool showSubcategories,
            CancellationToken cancellationToken)
        {
            using (var context = new PdaContext())
            {
                // With showSubcategories false, a sub-category qualifies only when it disallows
                // inspection-less use or sets BouwjaarIsMeetkundigeLevensduurBepalend.
                var query = context.KeuringsResultaat
                 .Where(k => k.ServiceOrderId == id
                     && k.Deleted != true && k.InspectionObject.RelatieId == relatieId
                     && context.SubObjectCategorie.Any(s => s.SubObjectCategorieId == k.InspectionObject.Categorieid &&
                             (showSubcategories == true || s.AllowWithoutInspection != true || s.BouwjaarIsMeetkundigeLevensduurBepalend == true))
                     && context.StamtabelkenmerkCategorieOpties.Any(s => s.NietMeetellen != true
                         && (Guid?)s.KenmerkId == k.InspectionObject.Categorieid))
                     .Select(k => k.InspectionObject.KeuringsObjectId);

                // Results with an AanvullendeKeuringId are excluded, so the tallies cover base
                // inspections only.
                var queryCompleted = context.KeuringsResultaat.Where(x => x.ServiceOrderId == id &&
                    x.InspectionObject.RelatieId == relatieId &&
                    x.AanvullendeKeuringId == null && x.Deleted != true)
                    .GroupBy(x => new { x.KeuringsObjectId });

                // Both queries are executed into memory before matching, which happens
                // client-side.
                var queryTotal = await query.ToListAsync(cancellationToken);

                var queryCompletedCount = await queryCompleted.ToListAsync(cancellationToken);
                var queryTotalDistinct = queryTotal.Select(x => x).Distinct();

                var list = new List<ServiceOrderCount>();
                foreach (var keuringsObject in queryCompletedCount)
                {
                    if (queryTotalDistinct.Contains(keuringsObject.Key.KeuringsObjectId))
                    {
                        var count = new ServiceOrderCount();
                        count.KeuringsObjectId = keuringsObject.Key.KeuringsObjectId;
                        count.AanvullendeKeuringId = null;
                        // Counts per group, e.g. three results with one Deleted and one
                        // TasdateDelta with VeroorzaaktDoor 1 give Count 2, CountDelta 1,
                        // CountWaarvanVeroorzaaktDoor1 1.
                        count.Count = keuringsObject.Count(x => x.Status != StatusCode.Deleted);
                        count.CountDelta = keuringsObject.Count(x => x.Status != StatusCode.Deleted && x.TasdateDelta == true);
                        count.CountWaarvanVeroorzaaktDoor1 = keuringsObject.Count(x => x.Status != StatusCode.Deleted && x.VeroorzaaktDoor == 1);
                        count.CountWaarvanVeroorzaaktDoor2 = keuringsObject.Count(x => x.Status != StatusCode.Deleted && x.VeroorzaaktDoor == 2);
                        list.Add(count);
                    }
                }

                return list;
            }
        }
    }
}

/*
 * Reads service orders and their related data for the client, and each method opens its own
 * PdaContext and disposes it before returning. SearchAsync filters orders by free text and by
 * caller predicates, counts the matches, then sorts and pages them and passes the page through
 * JoinKeuzelijst. GetServiceOrderById loads one order. When the order's appointment is in any
 * state other than the idle one, it first clears temporary used material, resets the appointment
 * to idle and marks the order's inspection results before saving. The material-usage query loads
 * rows from the database and then totals them in memory, while the category check is a plain
 * comparison with no database access.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using EvbeVo.v2.Client.Data;
using EvbeVo.v2.Client.Domain.Entities;
using EvbeVo.v2.Client.Domain.Services.Helpers;
using Microsoft.EntityFrameworkCore;

namespace EvbeVo.v2.Client.Domain.Services
{
    using Interfaces;

    public partial class ServiceOrderService : GenericDataService<ServiceOrder>, IServiceOrderService
    {
        /// <summary>
        /// Returns one page of matching orders together with the total number of matches. The text
        /// filter compares upper-cased order texts and relation and head relation fields against
        /// the upper-cased search text. It also matches head relation numbers whose RelatieSoortId
        /// is 1. Every predicate is added on top of the text filter, and one sort direction applies
        /// to all keys.
        /// </summary>
        public async Task<QueryResult<ServiceOrder>> SearchAsync<TKey>(
            string searchText,
            int take,
            int skip,
            Expression<Func<ServiceOrder, bool>>[] predicates,
            List<Expression<Func<ServiceOrder, TKey>>> orderByKeys,
            bool ascendingOrder)
        {
            using (var pdaContext = new PdaContext())
            {
                // Count all query results
                var countQuery = pdaContext.ServiceOrder
                .Where(serviceOrder =>
                    serviceOrder.KlachtOmschrijving.ToUpper().Contains(searchText.ToUpper())
                    || serviceOrder.Nummer.ToUpper().Contains(searchText.ToUpper())
                    || serviceOrder.OpmerkingenMonteur.ToUpper().Contains(searchText.ToUpper())
                    || serviceOrder.Opmerkingen.ToUpper().Contains(searchText.ToUpper())
                    || serviceOrder.Relatie.Bezoekplaats.ToUpper().Contains(searchText.ToUpper())
                    || serviceOrder.Relatie.Bezoekadres.ToUpper().Contains(searchText.ToUpper())
                    || serviceOrder.Relatie.Bezoekpostcode.ToUpper().Contains(searchText.ToUpper())
                    || serviceOrder.Relatie.Naam.ToUpper().Contains(searchText.ToUpper())
                    || serviceOrder.Relatie.HoofdRelatie.Naam.ToUpper().Contains(searchText.ToUpper())
                    || serviceOrder.Relatie.HoofdRelatie.RelatieSoortNummers
                        .Any(n => n.RelatieSoortId == 1L &&
                              n.Nummer.Contains(searchText.ToUpper())));

                // Filter query results
                foreach (var predicate in predicates)
                {
                    // Each Where adds an AND condition, so an empty array leaves the count
                    // covering the text match alone.
                    countQuery = countQuery.Where(predicate);
                }

                // The count is taken after filtering but before sorting and paging, so it is the
                // total of all matches: 230 matches with take 20 still report 230.
                var count = countQuery.Count();

                // Sort query results
                IOrderedQueryable<ServiceOrder> query = null;
                // The first key starts the ordering and every later key only breaks ties, in list
                // order; keys [Nummer, Naam] ascending yield OrderBy(Nummer).ThenBy(Naam).
                foreach (var orderByKey in orderByKeys)
                {
                    if (query == null)
                    {
                        query = ascendingOrder
                            ? countQuery.OrderBy(orderByKey)
                            : countQuery.OrderByDescending(orderByKey);
                    }
                    else
                    {
                        if (ascendingOrder)
                        {
                            query = query.ThenBy(orderByKey);
                        }
                        else
                        {
                            query = query.ThenByDescending(orderByKey);
                        }
                    }
                }

                // Include navigation properties
                var pagedQuery = query
                    .Skip(skip)
                    .Take(take)
                    .Include(s => s.Relatie)
                    .ThenInclude(s => s.HoofdRelatie)
                    .Include(s => s.TicketType)
                    .Include(s => s.Afspraak)
                    .Include(s => s.Afspraak.State)
                    .Include(s => s.Afspraak.Activity);

                // Paging runs after sorting, so skip 40 with take 20 yields matches 41 to 60 in
                // sorted order. The paged query and this same context go to JoinKeuzelijst, which
                // is awaited before the context is disposed at the end of the using block.
                var serviceOrders = await JoinKeuzelijst(pagedQuery, pdaContext);

                // Return paged query results
                return new QueryResult<ServiceOrder>(serviceOrders, count);
            }
        }

        public async Task<List<ServiceOrderKeuringsObjectCategorie>> GetRealObjectCategoriesWithDescriptionAsync(Guid serviceOrderId)
        {
            using (var pdaContext = new PdaContext())
            {
                // Loads every category row linked to the order with no navigation properties
                // included; an order with no categories yields an empty list.
                var dbResult = await pdaContext.ServiceOrderKeuringsObjectCategorie
                    .Where(x => x.ServiceOrderId == serviceOrderId)
                    .ToListAsync();
                return dbResult;
            }
        }

        public bool CategoryAlreadyContainsInspectionObject(ServiceOrderKeuringsObjectCategorie c,
            KeuringsObject inspectionObject)
        {
            // True when the object has no category or its category differs from c's; false only
            // when both ids are equal. Categories 5 and 5 give false, 5 and 7 give true, and a
            // null object category gives true.
            var result = inspectionObject.Categorieid == null ||
                           c.KeuringsObjectCategorieId != inspectionObject.Categorieid;
            return result;
        }

        public async Task<List<MaterialCount>> GetMaterialUsageByServiceOrder(Guid serviceOrderId, CancellationToken cancellationToken)
        {
            using (var pdaContext = new PdaContext())
            {
                // The projection runs in the database. A missing article id becomes an empty
                // string and a missing amount becomes 0, so the in-memory sum never sees null.
                var usedMaterialGroup = await pdaContext.ServiceOrderArtikelGemonteerd.Where(usedMat =>
                        usedMat.InspectionResult.OrderId == serviceOrderId)
                    .Select(material => new MaterialCount()
                    {
                        Number = material.ArtikelGemonteerdId ?? "",
                        Description = material.Omschrijving,
                        Amount = material.Aantal ?? 0,
                        ArticleGroupId = material.ArtikelGemonteerd.ArtikelGroepId.ToString(),
                        ArticleGroupDescription = material.ArtikelGemonteerd.ArticleGroep.Omschrijving
                    })
                    .ToListAsync(cancellationToken);

                // The grouping runs in memory after the load. Rows with the same number,
                // description and group are summed into one line, whatever their amounts.
                // For example, amounts 2, 2 and 3 give one line of 7.
                var query = from currMat in usedMaterialGroup
                            group currMat by new { currMat.Number, currMat.Description, currMat.ArticleGroupDescription } into g
                            select new MaterialCount()
                            {
                                // ArticleGroupId is not part of the group key and is not set on
                                // the grouped lines, and every line gets Receipted set to NEE.
                                Number = g.Key.Number,
                                Description = g.Key.Description,
                                ArticleGroupDescription = g.Key.ArticleGroupDescription,
                                Amount = g.Sum(x => x.Amount),
                                Receipted = "NEE"
                            };
                return query.ToList();
            }
        }

        public async Task<ServiceOrder> GetServiceOrderById(Guid id, CancellationToken cancellationToken)
        {
            using (var pdaContext = new PdaContext())
            {
                // Include navigation properties
                var query = pdaContext.ServiceOrder
                    .Where(s => s.Id == id)
                    .Include(s => s.Relatie)
                    .ThenInclude(s => s.HoofdRelatie)
                    .Include(s => s.TicketType)
                    .Include(s => s.Afspraak)
                    .Include(s => s.Afspraak.State)
                    .Include(s => s.Afspraak.Activity)
                    .Take(1);

                ServiceOrder serviceOrder;

                // The idle state is looked up by its description matching
                // Afspraak.Status.stateIdle, before the order itself is read; its Id drives both
                // the state check and the reset below.
                var idleService = pdaContext.AfspraakStatus.FirstOrDefault(i => string.Equals(i.Omschrijving, EvbeVo.v2.Client.Domain.Services.Helpers.Afspraak.Status.stateIdle));

                try
                {
                    // Any exception from this first read triggers one retry of the same query
                    // through ThreadManager.ExecuteFuncOnUiThreadAsync; an exception from the
                    // retry propagates to the caller.
                    serviceOrder = await query.FirstOrDefaultAsync(cancellationToken);
                }
                catch (Exception)
                {
                    serviceOrder =
                        await ThreadManager.ExecuteFuncOnUiThreadAsync(async () => await query.FirstOrDefaultAsync(cancellationToken));
                }

                // An unknown id ends here with null, before any state change, deletion or save.
                if (serviceOrder == null) return null;

                if (serviceOrder.Afspraak != null && serviceOrder.Afspraak.State != null)
                {
                    // An appointment whose state differs from idle is reset. Temporary used
                    // material for the order is deleted first, and then the appointment and all of
                    // the order's inspection results are updated and written by one
                    // SaveChangesAsync call.
                    if (serviceOrder.Afspraak.StateId != idleService.Id)
                    {
                        await DeleteTemporaryUsedMaterial(serviceOrder.Id);
                        var afspraak = serviceOrder.Afspraak;
                        if (afspraak != null)
                        {
                            afspraak.State = idleService;
                            afspraak.StateId = idleService.Id;
                            pdaContext.Update(afspraak);

                            var inspectionResults = pdaContext.KeuringsResultaat.Where(x => x.ServiceOrderId == serviceOrder.Id);
                            foreach (var result in inspectionResults)
                            {
                                // Every inspection result of the order gets status 1500, whatever
                                // its current status.
                                result.Status = 1500;
                                pdaContext.Update(result);
                            }

                        }

                        await pdaContext.SaveChangesAsync(cancellationToken);

                        serviceOrder.Afspraak.State = idleService;
                        serviceOrder.Afspraak.StateId = idleService.Id;
                    }
                }
                // Return Entity
                return await JoinKeuzelijst(serviceOrder, pdaContext);

            }

        }
    }
}

using EvbeVo.v2.Client.Data;
using EvbeVo.v2.Client.Domain.Entities;
using EvbeVo.v2.Client.Domain.Services.Helpers;
using EvbeVo.v2.Client.Domain.Services.Interfaces;
using EvbeVo.v2.Client.Extensions;
using EvbeVo.v2.Client.Interfaces.MobileService;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Query;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace EvbeVo.v2.Client.Domain.Services
{
    public partial class ServiceOrderService : GenericDataService<ServiceOrder>, IServiceOrderService
    {
        private readonly IGenericDataService<ServiceOrderKeuringsObjectCategorie> mServiceOrderCategoryService;
        private readonly IPdaMobileServiceClient mMobileServiceClient;

        public ServiceOrderService(IPdaMobileServiceClient mobileServiceClient, IActivityTracker activityTracker, IGenericDataService<ServiceOrderKeuringsObjectCategorie> serviceOrderCategoryService) : base(mobileServiceClient, activityTracker)
        {
            mServiceOrderCategoryService = serviceOrderCategoryService ?? throw new ArgumentNullException(nameof(serviceOrderCategoryService));
            mMobileServiceClient = mobileServiceClient ?? throw new ArgumentNullException(nameof(mobileServiceClient));
        }

        public async Task<QueryResult<ServiceOrder>> GetFilterdServiceOrders<TKey>(string searchText, List<System.Linq.Expressions.Expression<Func<ServiceOrder, TKey>>> orderByKeys, bool ascendingOrder, int skip, int take, params System.Linq.Expressions.Expression<Func<ServiceOrder, bool>>[] predicates)
        {
            // Every database access in this service runs through CollisionLock.ExecuteLocked, so
            // local queries do not overlap with other work that takes the same lock.
            return await mMobileServiceClient.CollisionLock.ExecuteLocked(async () =>
            {
                // The context is created by hand and disposed in the finally block, so it is
                // released even when a query throws inside the lock.
                var context = new PdaContext();
                
                try
                {
                    var result = context.ServiceOrder as IQueryable<ServiceOrder>;

                    //Filter op Text
                    if (!String.IsNullOrWhiteSpace(searchText))
                    {
                        // Order number matches on its start only, while street and place match
                        // anywhere. Both sides are lowercased, so the match ignores case.
                        result = result.Where(u => u.OrderNummer.ToLower().StartsWith(searchText.ToLower())
                     || u.Straat.ToLower().Contains(searchText.ToLower())
                     || u.Plaats.ToLower().Contains(searchText.ToLower()));
                    }

                    //Filter op specifieke property
                    foreach (var predicate in predicates)
                    {
                        // Predicates combine with AND, because each one wraps the previous query.
                        result = result.Where(predicate);
                    }

                    // Count before sorting and paging, so totalCount covers every row that passed
                    // the filters and not just the page returned.
                    var totalCount = await result.CountAsync(); // note - calculate this before paging is calculated.

                    //Specifieke sorrt order
                    IOrderedQueryable<ServiceOrder> orderedResult = null;
                    // The first key becomes ORDER BY and each later key a THEN BY, in list order.
                    // ascendingOrder sets the direction for every key; per-key directions are not
                    // supported.
                    foreach (var key in orderByKeys)
                    {
                        if (orderedResult == null)
                            orderedResult = ascendingOrder ? result.OrderBy(key) : result.OrderByDescending(key); //ORDER by
                        else
                        {
                            if (ascendingOrder)
                            {
                                orderedResult = orderedResult.ThenBy(key); //THEN by
                            }
                            else orderedResult = orderedResult.ThenByDescending(key); //THEN by
                        }
                    }

                    result = orderedResult;

                    // Includes go after Skip/Take, so related rows are loaded only for the page.
                    // The cast works because the last Include targets Afspraak.Activity, whose
                    // type is AfspraakActiviteit.
                    var query = result.Skip(skip).Take(take).Include(s => s.Relatie).Include(s => s.TicketType).Include(s => s.Afspraak).Include(s => s.Afspraak.State).Include(s => s.Afspraak.Activity) as IIncludableQueryable<ServiceOrder, AfspraakActiviteit>;

                    // JoinKeuzelijst still queries this context, so it has to finish before the
                    // finally block disposes it.
                    return new QueryResult<ServiceOrder>(
                        await JoinKeuzelijst(query, context),
                        totalCount);
                }
                finally
                {
                    context?.Dispose();
                }
            });
        }

        /// <summary>
        /// Same as the overload above, without the free-text search. The context is disposed by the
        /// using block instead of a finally.
        /// </summary>
        public async Task<QueryResult<ServiceOrder>> GetFilterdServiceOrders<TKey>(List<System.Linq.Expressions.Expression<Func<ServiceOrder, TKey>>> orderByKeys, bool ascendingOrder, int skip, int take, params System.Linq.Expressions.Expression<Func<ServiceOrder, bool>>[] predicates)
        {
            return await mMobileServiceClient.CollisionLock.ExecuteLocked(async () =>
            {
                using (var context = new PdaContext())
                {
                    var result = context.ServiceOrder as IQueryable<ServiceOrder>;

                    //Filter op specifieke property
                    foreach (var predicate in predicates)
                    {
                        result = result.Where(predicate);
                    }

                    // Count before sorting and paging, for the same reason as in the search
                    // overload.
                    var totalCount = await result.CountAsync(); // note - calculate this before paging is calculated.

                    //Specifieke sorrt order
                    IOrderedQueryable<ServiceOrder> orderedResult = null;
                    foreach (var key in orderByKeys)
                    {
                        if (orderedResult == null)
                            orderedResult = ascendingOrder ? result.OrderBy(key) : result.OrderByDescending(key); //ORDER by
                        else
                        {
                            if (ascendingOrder)
                            {
                                orderedResult = orderedResult.ThenBy(key); //THEN by
                            }
                            else orderedResult = orderedResult.ThenByDescending(key); //THEN by
                        }
                    }

                    result = orderedResult;

                    var query = result.Skip(skip).Take(take).Include(s => s.Relatie).Include(s => s.TicketType).Include(s => s.Afspraak).Include(s => s.Afspraak.State).Include(s => s.Afspraak.Activity) as IIncludableQueryable<ServiceOrder, AfspraakActiviteit>;

                    return new QueryResult<ServiceOrder>(
                        await JoinKeuzelijst(query, context),
                        totalCount);
                }
            });
        }

        /// <summary>
        /// Loads the page, then replaces each order's Afspraak.Activity with the Keuzelijst entry
        /// whose Id equals Activity.Code. When no entry matches, the included Activity stays. This
        /// runs one extra query per order, so a page of 20 costs 20 lookups.
        /// </summary>
        private async Task<List<ServiceOrder>> JoinKeuzelijst<T>(IIncludableQueryable<ServiceOrder, T> query, PdaContext context)
        {
            //get the list then try to get any extra stuff
            var likesList = await query.ToListAsync();

            foreach (var like in likesList)
            {
                //try to get the extra info from the keuzelijst
                var keuzelijst = await context.Keuzelijst.FirstOrDefaultAsync(k => k.Id == like.Afspraak.Activity.Code);
                // Only replaced when found, so a missing Keuzelijst entry never clears the
                // Activity.
                if (keuzelijst != null) like.Afspraak.Activity = keuzelijst;
            }

            return likesList;
        }

        public async Task<ServiceOrder> GetByIdIncluding(string id)
        {
            return await mMobileServiceClient.CollisionLock.ExecuteLocked(async () =>
            {
                using (var context = new PdaContext())
                {
                    // Loads the same related data as the paged queries, but without the Keuzelijst
                    // replacement. Returns null when no order has this id.
                    var queryResult = context.ServiceOrder.Include(s => s.Relatie)
                        .Include(s => s.TicketType)
                        .Include(s => s.Afspraak)
                        .Include(s => s.Afspraak.State)
                        .Include(s => s.Afspraak.Activity)
                        .Where(s => s.Id == id);

                    return await queryResult.FirstOrDefaultAsync();

                }
            });
        }

        public async Task<List<MaterialCount>> GetUsedMaterialsAndServicesForServiceOrder(Guid serviceOrderId, CancellationToken cancellationToken = new CancellationToken())
        {
            var serviceOrder = await GetByIdAsync(serviceOrderId.ToString());
            return await mMobileServiceClient.CollisionLock.ExecuteLocked(async () =>
            {
                using (var context = new PdaContext())
                {
                    return await context.MaterialCount.Where(m => m.ServiceOrderId == serviceOrderId)
                    .ToListAsync(cancellationToken);
                }
            }, cancellationToken);
        }

        public async Task<List<UnitsPerServiceOrder>> GetAmountOfInspectionObjectsForServiceOrders(List<Guid> serviceOrderIds)
        {
            return await mMobileServiceClient.CollisionLock.ExecuteLocked(async () =>
            {
                using (var context = new PdaContext())
                {
                    // Only rows with a non-zero AmountOfUnits for one of the given orders are
                    // returned. An empty id list gives an empty result.
                    var servicOrders = context.UnitsPerServiceOrder.Where(un => serviceOrderIds.Any(id => id == un.ServiceOrderId && un.AmountOfUnits != 0));
                    
                    // ToList runs synchronously inside the lock. Task.FromResult only wraps it to
                    // fit the async delegate.
                    return await Task.FromResult(servicOrders.ToList());
                }

            });
        }

        // check if of there are the planned amoount of inspections done on an service order
        public async Task<bool> IsAmountofPlannedInpsectionObjectsLargerThanInpectedObjects(Guid id)
        {
            // Planned and inspected totals are read under two separate lock acquisitions, so a
            // write between them can leave the two numbers from different moments.
            int amountOfPlannedInspectionObjects = await GetPlannedAmountOfInspectionObjectsForServiceOrder(id);

            int amountOfInpectedObjects = await GetInpectedAmountOfInspectionObjectsForServiceOrder(id);

            // True only when strictly more objects are planned than inspected. Equal totals, and
            // no rows at all (both sums 0), give false.
            return amountOfPlannedInspectionObjects > amountOfInpectedObjects;
        }

        public async Task<int> GetPlannedAmountOfInspectionObjectsForServiceOrder(Guid id)
        {
            return await mMobileServiceClient.CollisionLock.ExecuteLocked(async () =>
            {
                using (var context = new PdaContext())
                {
                    // Rows with State 2 are left out of the planned total, the same filter
                    // GetPlannedObjectsForServiceOrder uses. With no matching rows the sum is 0.
                    return await context.ServiceOrderKeuringsObjectCategorieen.Where(u => u.ServiceOrderId == id && u.State != 2).SumAsync(u => u.Aantal);

                }
            });
        }

        private async Task<int> GetInpectedAmountOfInspectionObjectsForServiceOrder(Guid id)
        {
            return await mMobileServiceClient.CollisionLock.ExecuteLocked(async () =>
            {
                using (var context = new PdaContext())
                {
                    // Sums every UnitsPerServiceOrder row of the order, zero rows included, which
                    // add nothing.
                    return await context.UnitsPerServiceOrder.Where(c => c.ServiceOrderId == id).Select(c => c.AmountOfUnits).SumAsync();
                }
            });
            
        }

        /// <summary>
        /// Gets the counts for the number of units performed for a particular service order
        /// </summary>
        /// <param name="id">Guid of the service order</param>
        public async Task<List<ServiceOrderCount>> GetPlannedObjectsForServiceOrder(Guid id, Guid relatieId, bool showSubcategories, CancellationToken cancellationToken)
        {
            return await mMobileServiceClient.CollisionLock.ExecuteLocked(async () =>
            {
                using (var context = new PdaContext())
                {
                    // One entry per category row, not per distinct category. Two rows with the
                    // same Categorie produce two identical ServiceOrderCount entries.
                    List<string> objectTypes = await context.ServiceOrderKeuringsObjectCategorieen.Where(u => u.ServiceOrderId == id && u.State != 2)
                        .Select(u => u.Categorie).ToListAsync(cancellationToken);

                    var serviceOrderCounts = new List<ServiceOrderCount>();
                    foreach (var o in objectTypes)
                    {
                        var serviceOrderCount = new ServiceOrderCount();

                        serviceOrderCount.TotalLocatieAmount = await GetLocatieAmount(id, relatieId, o, showSubcategories, cancellationToken);
                        // relatieId is matched against both RelatieId and LocatieId, so objects
                        // count whether they hang off the relation itself or off a location with
                        // that id.
                        serviceOrderCount.CurrentLocatieAmount = await context.KeuringsObject
                            .Where(k => k.ServiceOrderId == id && (k.RelatieId == relatieId || k.LocatieId == relatieId) && k.Category == o)
                            .CountAsync(cancellationToken);

                        //get subcategory categories
                        if (showSubcategories)
                        {
                            // Distinct ObjectType values within this category. Each one gets its
                            // own planned and current count below.
                            var subCategories = await context.KeuringsObject
                            .Where(k => k.ServiceOrderId == id && (k.RelatieId == relatieId || k.LocatieId == relatieId) && k.Category == o)
                            .Select(k => k.ObjectType.Waarde)
                            .Distinct()
                            .ToListAsync(cancellationToken);

                            foreach (var subCategory in subCategories)
                            {
                                var subCategoryCount = new ServiceOrderCountSubCategory();
                                subCategoryCount.SubCategory = subCategory;
                                subCategoryCount.TotalLocatieSubAmount = await GetLocatieSubAmount(id, relatieId, subCategory);


                                // Same filter as the category count plus the subtype, so the
                                // subcategory counts add up to CurrentLocatieAmount.
                                subCategoryCount.CurrentLocatieSubAmount = await context.KeuringsObject
                               .Where(k => k.ServiceOrderId == id 
                               && (k.RelatieId == relatieId || k.LocatieId == relatieId) 
                               && k.Category == o 
                               && k.ObjectType.Waarde == subCategory)
                               .CountAsync(cancellationToken);

                                serviceOrderCount.LocationSubAmounts.Add(subCategoryCount);
                            }
                        }
                        serviceOrderCounts.Add(serviceOrderCount);
                    }

                    return serviceOrderCounts;
                }
            });
        }

        public async Task<List<AdditionalActionsExecutedCount>> GetAdditionalActionsExecutedCountForServiceOrder(Guid id)
        {
            return await mMobileServiceClient.CollisionLock.ExecuteLocked(async () =>
            {
                using (var context = new PdaContext())
                {
                    return await context.AdditionalActionsExecuted.Where(a => a.ServiceOrderId == id).ToListAsync();
                }
            });
        }

        public async Task<List<FollowupCount>> GetFollowupActionsForServiceOrder(Guid id, CancellationToken cancellationToken = new CancellationToken())
        {
            return await mMobileServiceClient.CollisionLock.ExecuteLocked(async () =>
           {
               using (var context = new PdaContext())
               {
                   return await context.FollowupActionsCount.Where(a => a.ServiceOrderId == id).ToListAsync();
               }
           }, cancellationToken);
        }

        public async Task<List<TemporaryCount>> GetTemporaryReplacementCountsForServiceOrder(Guid id, CancellationToken cancellationToken = new CancellationToken())
        {
            return await mMobileServiceClient.CollisionLock.ExecuteLocked(async () =>
            {
                using (var context = new PdaContext())
                {
                    return await context.TemporaryCount.Where(t => t.ServiceOrderId == id).ToListAsync(cancellationToken);
                }
            }, cancellationToken);
        }

        public async Task<List<PartsRequest>> GetPartsRequestsForServiceOrder(Guid id, CancellationToken cancellationToken = new CancellationToken())
        {
            return await mMobileServiceClient.CollisionLock.ExecuteLocked(async () =>
            {
                using (var context = new PdaContext())
                {
                    // InspectionObject is included twice so that both ObjectType and ObjectKind
                    // are loaded through ThenInclude.
                    return await context.PartsRequest.Where(p => p.SoId == id)
                        .Include(p => p.InspectionObject)
                        .ThenInclude(p => p.ObjectType)
                        .Include(p => p.InspectionObject)
                        .ThenInclude(p => p.ObjectKind)
                        .Include(p => p.Article)
                        .ToListAsync(cancellationToken);
                }
            }, cancellationToken);
        }

        public async Task<List<KeuringsResultaatVervangenOnderdeel>> GetReplacedPartsForServiceOrder(Guid id, CancellationToken cancellationToken = new CancellationToken())
        {
            return await mMobileServiceClient.CollisionLock.ExecuteLocked(async () =>
            {
                using (var context = new PdaContext())
                {
                    return await context.KeuringsResultaatVervangenOnderdeel.Where(k => k.ServiceOrderId == id)
                        .Include(k => k.InspectionResult)
                        .Include(k => k.InspectionResult.InspectionObject)
                        .Include(k => k.InspectionResult.InspectionObject.ObjectType)
                        .Include(k => k.InspectionResult.InspectionObject.ObjectKind)
                        .ToListAsync(cancellationToken);
                }
            }, cancellationToken);
        }

        public async Task AddMissingCategoriesToServiceOrder(KeuringsObject inspectionObject, Guid serviceOrderId)
        {
            // Fetches every category row of the order and does the duplicate check in memory.
            var categorie = await mServiceOrderCategoryService.GetAllAsync(s => s.ServiceOrderId == serviceOrderId, s => s.ServiceOrderId);
            // A category counts as present only when task, relation, location, unit type, unit
            // kind and order all match. TaskId is compared through the Guid's string form, and the
            // inspection object's type and kind are lowercased first.
            if (!categorie.Any(t => t.TaskId.ToString() == inspectionObject.TaskId
               && t.RelatieId == inspectionObject.RelatieId
               && t.LocatieId == inspectionObject.LocatieId
               && t.UnitType == inspectionObject.ObjectType.Waarde.ToLower()
               && t.UnitKind == inspectionObject.ObjectKind.Waarde.ToLower()
               && t.ServiceOrderId == serviceOrderId))
            {
                // new Guid throws when TaskId is not a valid Guid, and the cast throws when
                // LocatieId is null. Either way nothing is added.
                ServiceOrderKeuringsObjectCategorie cat = new ServiceOrderKeuringsObjectCategorie
                {
                    ServiceOrderId = serviceOrderId,
                    TaskId = new Guid(inspectionObject.TaskId),
                    RelatieId = inspectionObject.RelatieId,
                    LocatieId = (Guid)inspectionObject.LocatieId,
                    Categorie = inspectionObject.Category,
                    UnitType = inspectionObject.ObjectType.Waarde,
                    UnitKind = inspectionObject.ObjectKind.Waarde
                };
                // The check and the add are not inside one lock. Two calls at the same time for
                // the same object can both add a row.
                await mServiceOrderCategoryService.AddAsync(cat);
            }
        }
    }
}

/*
 * Reads service orders and the figures tied to one order from PdaContext: paged order lists, used
 * materials, planned and inspected objects, temporary replacements, parts requests and replaced
 * parts. Most public methods open their own short-lived PdaContext inside
 * mMobileServiceClient.CollisionLock.ExecuteLocked, so the reads here are serialised through the
 * lock that the mobile service client owns. The paged list queries filter, count, sort, page and
 * include related data in that order. They then hand the page to JoinKeuzelijst, which fills in
 * activity descriptions from Keuzelijst using the same context. Some counts come from helper
 * methods that run while the lock is held.
 */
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
        /// <summary>
        /// Its CollisionLock wraps the database work of most methods here. The same client is also
        /// passed to the base service.
        /// </summary>
        private readonly IPdaMobileServiceClient mMobileServiceClient;

        /// <summary>
        /// A null serviceOrderCategoryService or mobileServiceClient throws ArgumentNullException.
        /// activityTracker is only passed on to the base class.
        /// </summary>
        public ServiceOrderService(IPdaMobileServiceClient mobileServiceClient, IActivityTracker activityTracker, IGenericDataService<ServiceOrderKeuringsObjectCategorie> serviceOrderCategoryService) : base(mobileServiceClient, activityTracker)
        {
            mServiceOrderCategoryService = serviceOrderCategoryService ?? throw new ArgumentNullException(nameof(serviceOrderCategoryService));
            mMobileServiceClient = mobileServiceClient ?? throw new ArgumentNullException(nameof(mobileServiceClient));
        }

        /// <summary>
        /// Returns one page of service orders plus the total number that match, so a caller can
        /// work out how many pages there are. The steps run as text search, then every predicate
        /// (chained Where calls combine them as AND), then the count, then sorting, paging and
        /// includes. Example: 45 matching orders with skip 40 and take 20 give 5 orders and a
        /// totalCount of 45.
        /// </summary>
        public async Task<QueryResult<ServiceOrder>> GetFilterdServiceOrders<TKey>(string searchText, List<System.Linq.Expressions.Expression<Func<ServiceOrder, TKey>>> orderByKeys, bool ascendingOrder, int skip, int take, params System.Linq.Expressions.Expression<Func<ServiceOrder, bool>>[] predicates)
        {
            return await mMobileServiceClient.CollisionLock.ExecuteLocked(async () =>
            {
                // Disposed in the finally block only after JoinKeuzelijst has finished, because
                // that method still runs queries on this context.
                var context = new PdaContext();
                
                try
                {
                    var result = context.ServiceOrder as IQueryable<ServiceOrder>;

                    //Filter op Text
                    if (!String.IsNullOrWhiteSpace(searchText))
                    {
                        // Order number matches on its start only, while the relation's name,
                        // visiting street and place match anywhere. Both sides are lowercased, so
                        // the match ignores case.
                        result = result.Where(u => u.Nummer.ToLower().StartsWith(searchText.ToLower())
                     || u.Relatie.Naam.ToLower().Contains(searchText.ToLower())
                     || u.Relatie.Bezoekadres.ToLower().Contains(searchText.ToLower())
                     || u.Relatie.Bezoekplaats.ToLower().Contains(searchText.ToLower()));
                    }

                    //Filter op specifieke property
                    foreach (var predicate in predicates)
                    {
                        result = result.Where(predicate);
                    }

                    var totalCount = await result.CountAsync(); // note - calculate this before paging is calculated.

                    //Specifieke sorrt order
                    IOrderedQueryable<ServiceOrder> orderedResult = null;
                    // All keys sort in the same direction. The first key becomes OrderBy or
                    // OrderByDescending, and each later key becomes ThenBy or ThenByDescending.
                    // With keys k1, k2 and ascendingOrder false, this gives ORDER BY k1 DESC, k2
                    // DESC.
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

                    // Paging is applied to the sorted query, so Skip and Take cut the same rows
                    // for the same sort keys.
                    result = orderedResult;

                    // The Includes load Relatie, TicketType and the appointment with its State and
                    // Activity, and only for the rows of this page. The cast gives JoinKeuzelijst
                    // the includable query type it takes.
                    var query = result.Skip(skip).Take(take).Include(s => s.Relatie).Include(s => s.TicketType).Include(s => s.Afspraak).Include(s => s.Afspraak.State).Include(s => s.Afspraak.Activity) as IIncludableQueryable<ServiceOrder, AfspraakActiviteit>;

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
        /// Follows the same path as the overload above, only without the text search. The count
        /// still covers every row that passes the predicates, before paging.
        /// </summary>
        public async Task<QueryResult<ServiceOrder>> GetFilterdServiceOrders<TKey>(List<System.Linq.Expressions.Expression<Func<ServiceOrder, TKey>>> orderByKeys, bool ascendingOrder, int skip, int take, params System.Linq.Expressions.Expression<Func<ServiceOrder, bool>>[] predicates)
        {
            return await mMobileServiceClient.CollisionLock.ExecuteLocked(async () =>
            {
                // The using block ends only after JoinKeuzelijst has been awaited, so its
                // Keuzelijst lookups still have an open context.
                using (var context = new PdaContext())
                {
                    var result = context.ServiceOrder as IQueryable<ServiceOrder>;

                    //Filter op specifieke property
                    foreach (var predicate in predicates)
                    {
                        result = result.Where(predicate);
                    }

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
        /// Loads the page, then gives each order's Afspraak.Activity the descriptions of the
        /// Keuzelijst entry whose Id equals the activity's Id. When no entry matches, or the order
        /// has no appointment (a delivery order made on the device), the included Activity stays
        /// as it is. This runs one extra query per order, so a page of 20 costs 20 lookups.
        /// </summary>
        private async Task<List<ServiceOrder>> JoinKeuzelijst<T>(IIncludableQueryable<ServiceOrder, T> query, PdaContext context)
        {
            //get the list then try to get any extra stuff
            var likesList = await query.ToListAsync();

            // The context passed in must be the one that produced the query and must still be
            // open. Each order with an Activity triggers a Keuzelijst lookup on it.
            foreach (var like in likesList)
            {
                //try to get the extra info from the keuzelijst
                if (like.Afspraak?.Activity == null) continue;
                var keuzelijst = await context.Keuzelijst.FirstOrDefaultAsync(k => k.Id == like.Afspraak.Activity.Id);
                // Only taken over when found, so a missing Keuzelijst entry never clears the
                // Activity.
                if (keuzelijst != null) (like.Afspraak.Activity.Omschrijving, like.Afspraak.Activity.ThirdLanguageDescription) = (keuzelijst.Omschrijving, keuzelijst.ThirdLanguageDescription);
            }

            // The new descriptions exist only on the returned objects. SaveChanges is not called
            // here, and the callers dispose the context without saving.
            return likesList;
        }

        /// <summary>
        /// Loads one order with the same related data as the paged lists, but without the
        /// Keuzelijst descriptions that JoinKeuzelijst adds. Returns null when no order has this
        /// id.
        /// </summary>
        public async Task<ServiceOrder> GetByIdIncluding(string id)
        {
            return await mMobileServiceClient.CollisionLock.ExecuteLocked(async () =>
            {
                using (var context = new PdaContext())
                {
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
            // The order is read before the lock is taken. Its ServiceOrderId selects the part
            // rows, and its MandaatBedrag is copied into every result.
            var serviceOrder = await GetByIdAsync(serviceOrderId.ToString());
            return await mMobileServiceClient.CollisionLock.ExecuteLocked(async () =>
            {
                using (var context = new PdaContext())
                {
                    // GetMaterialCount opens its own PdaContext and does not take the lock itself.
                    // Here it runs while this method holds the lock.
                    return await GetMaterialCount(serviceOrder, cancellationToken);
                }
            }, cancellationToken);
        }

        /// <summary>
        ///     Gets the material count.
        /// </summary>
        /// <param name="serviceOrder">The service order.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>Task{List`1}</returns>
        public async Task<List<MaterialCount>> GetMaterialCount(ServiceOrder serviceOrder,
            CancellationToken cancellationToken)
        {
            List<MaterialCount> materialCounts;
            // This context is created with false, unlike the other contexts in this class, and
            // lives only for the two queries below.
            using (var context = new PdaContext(false))
            {
                // First set: replaced-part rows linked directly to the order through their own
                // ServiceOrderId. Missing amount, discount or price become 0.
                materialCounts = await context.KeuringsResultaatVervangenOnderdeel
                    .Where(k => k.ServiceOrderId != null && k.ServiceOrderId.Value == serviceOrder.ServiceOrderId)
                    .Select(k => new MaterialCount
                    {
                        Id = k.ServiceOrderId.ToString(),
                        Amount = k.Aantal ?? 0,
                        Discount = k.Kortingspercentage ?? 0,
                        Price = k.Verkoopprijs ?? 0,
                        ArticleNumber = k.Artikelnummer,
                        Omschrijving = k.Omschrijving,
                        MandateAmount = serviceOrder.MandaatBedrag
                    }).ToListAsync(cancellationToken);

                // Second set: rows without their own ServiceOrderId that belong to an inspection
                // result on the order, skipping rows whose KeuringsResultaatId is Guid.Empty. Id
                // is taken from the inspection result, so it holds the same order id as the first
                // set and the two sets merge when grouped.
                var extraMaterialCounts = await context.KeuringsResultaatVervangenOnderdeel
                    .Where(k => k.ServiceOrderId == null && k.KeuringsResultaatId != Guid.Empty &&
                                k.InspectionResult.ServiceOrderId != null && k.InspectionResult.ServiceOrderId.Value == serviceOrder.ServiceOrderId)
                    .Select(k => new MaterialCount
                    {
                        Id = k.InspectionResult.ServiceOrderId.ToString(),
                        Amount = k.Aantal ?? 0,
                        Discount = k.Kortingspercentage ?? 0,
                        Price = k.Verkoopprijs ?? 0,
                        ArticleNumber = k.Artikelnummer,
                        Omschrijving = k.Omschrijving,
                        MandateAmount = serviceOrder.MandaatBedrag
                    }).ToListAsync(cancellationToken);

                // Both sets are combined in memory before grouping, so a part recorded both
                // directly and through an inspection result ends up in one line.
                materialCounts.AddRange(extraMaterialCounts);
            }

            // One line per order, article number, description and discount. Amounts are added up,
            // and the price comes from the first row of the group. Example: two rows for the same
            // article at discount 10, with amounts 2 and 3 and prices 5 and 6, give one line with
            // amount 5 and price 5. The same article with another discount stays a separate line.
            return materialCounts.GroupBy(m => new { m.Id, m.ArticleNumber, m.Omschrijving, m.Discount })
                .Select(g => new MaterialCount
                {
                    Id = g.Key.Id,
                    Amount = g.Sum(k => k.Amount),
                    Discount = g.Key.Discount,
                    Price = g.First().Price,
                    ArticleNumber = g.Key.ArticleNumber,
                    Omschrijving = g.Key.Omschrijving,
                    MandateAmount = serviceOrder.MandaatBedrag
                }).ToList();
        }

        public async Task<List<UnitsPerServiceOrder>> GetAmountOfInspectionObjectsForServiceOrders(List<Guid> serviceOrderIds)
        {
            return await mMobileServiceClient.CollisionLock.ExecuteLocked(async () =>
            {
                using (var context = new PdaContext())
                {
                    // Only rows with a non-zero count for one of the given orders are returned. An
                    // empty id list gives an empty result.
                    var servicOrders = (await GetActiveKeuringsObjectenCountForServiceOrders(serviceOrderIds)).Where(un => un.Count != 0);
                    
                    return await Task.FromResult(servicOrders.ToList());
                }

            });
        }

        // check if of there are the planned amoount of inspections done on an service order
        public async Task<bool> IsAmountofPlannedInpsectionObjectsLargerThanInpectedObjects(Guid id)
        {
            // Each count takes the lock on its own. The two counts are read one after the other,
            // not inside a single locked section.
            int amountOfPlannedInspectionObjects = await GetPlannedAmountOfInspectionObjectsForServiceOrder(id);

            int amountOfInpectedObjects = await GetInpectedAmountOfInspectionObjectsForServiceOrder(id);

            // Example: 5 planned objects and 3 inspected give true. When all 5 are inspected, or
            // no objects are planned, the result is false.
            return amountOfPlannedInspectionObjects > amountOfInpectedObjects;
        }

        public async Task<int> GetPlannedAmountOfInspectionObjectsForServiceOrder(Guid id)
        {
            return await mMobileServiceClient.CollisionLock.ExecuteLocked(async () =>
            {
                using (var context = new PdaContext())
                {
                    // One view row per active object of a category planned on the order. With
                    // no matching rows the count is 0.
                    return await context.ServiceOrderPlannedObjectsViews.Where(u => u.ServiceOrderId == id).CountAsync();

                }
            });
        }

        private async Task<int> GetInpectedAmountOfInspectionObjectsForServiceOrder(Guid id)
        {
            return await mMobileServiceClient.CollisionLock.ExecuteLocked(async () =>
            {
                using (var context = new PdaContext())
                {
                    // The planned objects that have at least one counted inspection result on
                    // the order.
                    return await context.ServiceOrderPlannedObjectsViews.Where(c => c.ServiceOrderId == id && c.AantalUitgevoerd > 0).CountAsync();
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
                // Per kind of object: the active objects of the relation in the categories
                // planned on the order, and how many of them have a counted inspection result.
                return await GetObjectCountAsync(id, relatieId, null, showSubcategories, cancellationToken);
            });
        }

        public async Task<List<AdditionalActionsExecutedCount>> GetAdditionalActionsExecutedCountForServiceOrder(Guid id)
        {
            return await mMobileServiceClient.CollisionLock.ExecuteLocked(async () =>
            {
                using (var context = new PdaContext())
                {
                    // The counts come from AdditionalActionExecutedCount, which runs while the
                    // lock is held.
                    return await AdditionalActionExecutedCount(id);
                }
            });
        }

        public async Task<List<FollowupCount>> GetFollowupActionsForServiceOrder(Guid id, CancellationToken cancellationToken = new CancellationToken())
        {
            return await mMobileServiceClient.CollisionLock.ExecuteLocked(async () =>
           {
               using (var context = new PdaContext())
               {
                   // The counts come from GetFollowupsCounts, which runs while the lock is held.
                   // The token is passed only to ExecuteLocked.
                   return await GetFollowupsCounts(id);
               }
           }, cancellationToken);
        }

        public async Task<List<TemporaryCount>> GetTemporaryReplacementCountsForServiceOrder(Guid id, CancellationToken cancellationToken = new CancellationToken())
        {
            return await mMobileServiceClient.CollisionLock.ExecuteLocked(async () =>
            {
                using (var context = new PdaContext())
                {
                    // Only inspection results on this order with TijdelijkeVervanging set to true,
                    // sorted by object number. The filter makes TemporaryReplacement always the
                    // string form of true.
                    return await context.KeuringsResultaat
                        .Where(i => i.ServiceOrderId == id && i.TijdelijkeVervanging != null && (bool)i.TijdelijkeVervanging)
                        .OrderBy(i => i.InspectionObject.Nummmer)
                        .Select(i => new TemporaryCount
                        {
                            Number = i.InspectionObject.Nummmer,
                            Category = !Globals.UseThirdLanguage ? i.InspectionObject.ObjectCategory.Omschrijving : i.InspectionObject.ObjectCategory.ThirdLanguageDescription ??
                                       i.InspectionObject.ObjectCategory.Omschrijving,
                            Kind = !Globals.UseThirdLanguage ? i.InspectionObject.ObjectKind.Omschrijving : i.InspectionObject.ObjectKind.ThirdLanguageDescription ??
                                   i.InspectionObject.ObjectKind.Omschrijving,
                            ServiceOrderId = i.ServiceOrderId.ToString(),
                            TemporaryReplacement = i.TijdelijkeVervanging.ToString(),
                            LocationPath = i.InspectionObject.Lokatiepad
                        }).ToListAsync(cancellationToken);
                }
            }, cancellationToken);
        }

        public async Task<List<PartsRequest>> GetPartsRequestsForServiceOrder(Guid id, CancellationToken cancellationToken = new CancellationToken())
        {
            return await mMobileServiceClient.CollisionLock.ExecuteLocked(async () =>
            {
                using (var context = new PdaContext())
                {
                    // InspectionObject is included twice because each ThenInclude continues from
                    // the Include just before it. This is how both ObjectType and ObjectKind of
                    // the same object get loaded.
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
                    // Only rows whose own ServiceOrderId equals id are returned. Rows linked to
                    // the order only through their inspection result, which GetMaterialCount also
                    // counts, are not part of this list.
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
            // The order gets a category row for the object's category when it has none yet.
            await AddKeuringsObjectToServiceOrder(serviceOrderId, inspectionObject);
        }
    }
}

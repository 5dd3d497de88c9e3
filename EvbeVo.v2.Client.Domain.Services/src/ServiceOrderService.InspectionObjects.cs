/*
 * Links inspection objects to service orders through per-order category rows and counts the active
 * inspection objects per order. AddKeuringsObjectToServiceOrder reads an order's existing category
 * links and adds a link only for a category that is not yet present.
 * GetActiveKeuringsObjectenCountForServiceOrders counts, for each linked category, the active
 * objects of the order's relation, leaving out sub-object categories, then adds the counts up per
 * order.
 */
using EvbeVo.v2.Client.Data;
using EvbeVo.v2.Client.Domain.Entities;
using EvbeVo.v2.Client.Domain.Services.Helpers;
using EvbeVo.v2.Client.Domain.Services.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;

namespace EvbeVo.v2.Client.Domain.Services
{
    public partial class ServiceOrderService : GenericDataService<ServiceOrder>, IServiceOrderService
    {
        public async Task AddKeuringsObjectToServiceOrder(Guid serviceOrderId, KeuringsObject inspectionObject)
        {
            // The existing links are read inside CollisionLock.ExecuteLocked, using a context
            // created and disposed within that call.
            var subobjectCategories = await mMobileServiceClient.CollisionLock.ExecuteLocked(async () =>
            {
                using (var context = new PdaContext())
                {
                    return await context.ServiceOrderKeuringsObjectCategorie.Where(x => x.ServiceOrderId == serviceOrderId).ToListAsync();
                }
            });

            // An object without a category adds nothing, and any existing row for the category
            // blocks a new one, since Deleted is not filtered here.
            if (inspectionObject.Categorieid != null && subobjectCategories.All(x => x.KeuringsObjectCategorieId != inspectionObject.Categorieid)) {
                // The same Guid fills both Id and its string form EFId, and the frequency falls
                // back to 12 when KeuringsFrequentie is null.
                var id = Guid.NewGuid();
                await mServiceOrderCategoryService.CreateAsync(new ServiceOrderKeuringsObjectCategorie
                {
                    CreatedAt = DateTimeOffset.Now,
                    Deleted = false,
                    EFId = id.ToString(),
                    Id = id,
                    KeuringsObjectCategorieId = inspectionObject.Categorieid.Value,
                    KeuringsObjectFrequentie = inspectionObject.KeuringsFrequentie ?? 12,
                    RelatieId = inspectionObject.RelatieId,
                    ServiceOrderId = serviceOrderId,
                    UpdatedAt = DateTimeOffset.Now
                });
            }
        }

        /// <summary>
        /// Aantal keuringsobjecten dat reeds gekeurd is en nog moet worden aan de hand van de ServiceOrderKeuringsObjectCategorie en de ServiceOrder
        /// </summary>
        public async Task<List<UnitsPerServiceOrder>> GetActiveKeuringsObjectenCountForServiceOrders(IEnumerable<Guid> serviceOrderIds) 
        {
            using (var context = new PdaContext())
            {
                // Sub-object category ids are loaded into memory first so the count below can
                // exclude objects in those categories.
                var subobjectCategories = await context.SubObjectCategorie.Where(x => x.SubObjectCategorieId.HasValue).Select(x => x.SubObjectCategorieId.Value).ToListAsync();
                // Yields one row per category link of the requested orders, each counting active
                // objects of that category owned by the order's relation.
                var source = (from q in context
                                  .ServiceOrderKeuringsObjectCategorie
                                  .Where(x => serviceOrderIds.Contains(x.ServiceOrderId))
                              select new UnitsPerServiceOrder
                              {
                                  Id = q.ServiceOrderId.ToString(),
                                  Count = ((int?)context
                                    .KeuringsObject
                                    .Count(x => x.RelatieId == q.ServiceOrder.RelatieId
                                                  && x.Categorieid == q.KeuringsObjectCategorieId
                                                  && x.Actief
                                                  && x.Categorieid.HasValue
                                                  && !subobjectCategories.Contains(x.Categorieid.Value)))
                              }).ToListAsync();
                // Rows are merged per order id, so links counting 3 and 5 give 8; orders without
                // any category link are absent from the list.
                List<UnitsPerServiceOrder> list = (await source).GroupBy(q => q.Id).Select(x => new UnitsPerServiceOrder()
                {
                    Id = x.Key,
                    Count = x.Sum(q => q.Count)
                }).ToList();
                return list;
            }
        }
    }
}

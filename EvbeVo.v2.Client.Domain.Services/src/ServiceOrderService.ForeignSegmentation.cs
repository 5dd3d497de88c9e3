/*
 * Loads service orders from a caller-built include query and attaches to each order's relation the
 * Keuzelijst row whose LijstId equals the relation's CustSegmentationId. When no Keuzelijst row
 * has GroepId 1030, the query runs as given and no segmentation is attached.
 */
using System.Threading.Tasks;

namespace EvbeVo.v2.Client.Domain.Services
{
    using EvbeVo.v2.Client.Data;
    using EvbeVo.v2.Client.Interfaces.MobileService;
    using EvbeVo.v2.Client.Domain.Entities;
    using EvbeVo.v2.Client.Domain.Services.Interfaces;
    using System.Collections.Generic;
    using System.Linq;
    using System;
    using Microsoft.EntityFrameworkCore;
    using Microsoft.EntityFrameworkCore.Query;

    public partial class ServiceOrderService : GenericDataService<ServiceOrder>, IServiceOrderService
    {

        public async Task<List<ServiceOrder>> GetAllAsyncWithSegmentationandLexo<T>(PdaContext context, IIncludableQueryable<ServiceOrder, T> query)
        {
            // The flag is true when group 1030 has no rows, which takes the plain path.
            var checkSegmentationHasData = context.Keuzelijst.Where(x => x.GroepId == 1030).Any() == false;
            if (checkSegmentationHasData)
            {
                var result = await query
                    .ToListAsync();
                return result;
            }
                
            var joinQuery = query.GroupJoin(context.Keuzelijst,
                so => so.Relatie.CustSegmentationId,
                kl => kl.LijstId,
                (so, kl) => new { so, kl });

            // GroupJoin followed by SelectMany with DefaultIfEmpty acts as a left join, so orders
            // without a matching row are kept with a null kl.
            var result2 = await joinQuery.SelectMany(x => x.kl.DefaultIfEmpty(), (x, y) => new { so = x.so, kl = y }).ToListAsync();
            result2.ForEach(x => {
                if (x?.so?.Relatie != null)
                {
                    // Orders with no match get a null Segmentation.
                    x.so.Relatie.Segmentation = x.kl;
                }
            });

            return result2.Select(x => x.so).ToList();
        }
    }
}

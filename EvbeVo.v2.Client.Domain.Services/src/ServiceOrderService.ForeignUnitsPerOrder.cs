/*
 * Reads, from a fresh PdaContext, every service order whose Units is above zero and returns each
 * as a UnitsPerServiceOrder with its Id, unit count and whether its KeuringsProcesStap equals
 * enumKeuringsProces.gestart; the work takes two queries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using EvbeVo.v2.Client.Data;
using EvbeVo.v2.Client.Domain.Entities;
using EvbeVo.v2.Client.Domain.Services.Helpers;
using EvbeVo.v2.Client.Domain.Services.Interfaces;
using Microsoft.EntityFrameworkCore;

namespace EvbeVo.v2.Client.Domain.Services;

/// <summary>
///     Class ServiceOrderService.
///     Implements the <see cref="T:EvbeVo.v2.Client.Domain.Services.Interfaces.IServiceOrderService" />
/// </summary>
/// <seealso
///     cref="T:EvbeVo.v2.Client.Domain.Services.Interfaces.IServiceOrderService" />
public partial class ServiceOrderService : GenericDataService<ServiceOrder>, IServiceOrderService
{
    /// <summary>
    ///     Gets the units per service order.
    /// </summary>
    /// <param name="cancellationToken">The cancellation token.</param>
    /// <returns>Task{List`1}.</returns>
    public async Task<List<UnitsPerServiceOrder>> GetUnitsPerServiceOrder(CancellationToken cancellationToken)
    {
        // The context is created per call and disposed asynchronously when the method returns, so
        // nothing is shared between calls.
        await using var context = new PdaContext();

        // A Units of null or zero fails the filter, so such orders are left out.
        List<Guid> serviceOrderIds = await context.ServiceOrder.Where(so => so.Units > 0).Select(so => so.serviceOrderId).ToListAsync(cancellationToken);
        // The collected serviceOrderId values become a Contains filter; an empty list yields no
        // rows.
        List<UnitsPerServiceOrder> unitsPerServiceOrders = await context.ServiceOrder.Where(so => serviceOrderIds.Contains(so.serviceOrderId)).Select(so => new UnitsPerServiceOrder
        {
            ServiceOrderId = so.Id,
            Units = so.Units ?? 0,
            HasActiveInspectionResultId = so.KeuringsProcesStap.HasValue && so.KeuringsProcesStap.Value == (int)enumKeuringsProces.gestart
        }).ToListAsync(cancellationToken);

        return unitsPerServiceOrders;
    }
}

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
    ///     Gets the material count.
    /// </summary>
    /// <param name="serviceOrder">The service order.</param>
    /// <param name="cancellationToken">The cancellation token.</param>
    /// <returns>Task{List`1}</returns>
    public async Task<List<MaterialCount>> GetMaterialCount(ServiceOrder serviceOrder,
        CancellationToken cancellationToken)
    {
        // Every returned item repeats the mandate amount of the order passed in; it is not summed.
        List<MaterialCount> materialCounts;
        using (var context = new PdaContext(false))
        {
            // Parts booked directly on this service order. Missing quantity, discount or price
            // become 0, so they add nothing to the totals.
            materialCounts = await context.KeuringsResultaatVervangenOnderdeel
                .Where(k => k.ServiceOrderId != null && k.ServiceOrderId.Value == serviceOrder.serviceOrderId)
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

            // Picks parts that have no service order of their own but hang under an inspection
            // result of this order. Rows that set ServiceOrderId directly are excluded here, so
            // they are counted only once.
            var extraMaterialCounts = await context.KeuringsResultaatVervangenOnderdeel
                .Where(k => k.ServiceOrderId == null && k.KeuringsResultaatId != Guid.Empty &&
                            k.InspectionResult.ServiceOrderId != null && k.InspectionResult.ServiceOrderId.Value == serviceOrder.serviceOrderId)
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

            // Both sets are merged before grouping so that the same article from both sources
            // yields a single total.
            materialCounts.AddRange(extraMaterialCounts);
        }

        // Rows that differ only in price fall into one group, and that group takes the price of
        // whichever row comes first. Example: rows of 2 and 3 units at 10 and 12 give Amount 5 at
        // Price 10 or 12, depending on row order.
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

    /// <summary>
    ///     Gets the units per service order.
    /// </summary>
    /// <param name="cancellationToken">The cancellation token.</param>
    /// <returns>Task{List`1}.</returns>
    public async Task<List<UnitsPerServiceOrder>> GetUnitsPerServiceOrder(CancellationToken cancellationToken)
    {
        await using var context = new PdaContext();

        // Only orders with Units above 0 are kept; a null Units value fails the filter and is left
        // out.
        List<Guid> serviceOrderIds = await context.ServiceOrder.Where(so => so.Units > 0).Select(so => so.serviceOrderId).ToListAsync(cancellationToken);
        // An inspection counts as running only when KeuringsProcesStap is set and equals gestart.
        List<UnitsPerServiceOrder> unitsPerServiceOrders = await context.ServiceOrder.Where(so => serviceOrderIds.Contains(so.serviceOrderId)).Select(so => new UnitsPerServiceOrder
        {
            ServiceOrderId = so.Id,
            Units = so.Units ?? 0,
            HasActiveInspectionResultId = so.KeuringsProcesStap.HasValue && so.KeuringsProcesStap.Value == (int)enumKeuringsProces.gestart
        }).ToListAsync(cancellationToken);

        return unitsPerServiceOrders;
    }
}

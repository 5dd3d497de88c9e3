/*
 * Makes a sub-order by cloning a service order, giving the copy a new identity, a derived number
 * and a link to its parent, then awaiting the inherited CreateAsync.
 */
using EvbeVo.v2.Client.Data;
using EvbeVo.v2.Client.Domain.Entities;
using EvbeVo.v2.Client.Domain.Services.Helpers;
using EvbeVo.v2.Client.Domain.Services.Interfaces;
using EvbeVo.v2.Shared.Common;
using EvbeVo.v2.Client.Extensions.Helper;
using Microsoft.EntityFrameworkCore;
using System;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore.Query;

namespace EvbeVo.v2.Client.Domain.Services
{
    public partial class ServiceOrderService : GenericDataService<ServiceOrder>, IServiceOrderService
    {
        public async Task<ServiceOrder> CreateSubOrderForServiceOrder(ServiceOrder order)
        {
            var newOrder = order.Clone();

            // One Guid fills both keys, as a string in Id and as a Guid in ServiceOrderId, so the
            // two match.
            var id = Guid.NewGuid();
            newOrder.Id = id.ToString();
            newOrder.ServiceOrderId = id;
            // The suffix is fixed, so parent number 1234 gives 1234.01.
            newOrder.Nummer = order.Nummer + ".01";
            // The parent is referenced by its ServiceOrderId, not its string Id.
            newOrder.MoederServiceOrderId = order.ServiceOrderId;
            newOrder.CreatedAt = DateTimeOffset.Now;
            newOrder.UpdatedAt = DateTimeOffset.Now;
            newOrder.TypeBon = Constantes.sServiceLeveringBon;
            // The parent's remarks and check status are cleared on the copy.
            newOrder.OpmerkingenMonteur = string.Empty;
            newOrder.Opmerkingen = string.Empty;
            newOrder.ControleVoltooid = false;
            
            await CreateAsync(newOrder);

            return newOrder;
        }
    }
}

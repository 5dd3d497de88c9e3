/*
 * Declares the asynchronous contract for KeuringsResultaat records on top of
 * IGenericDataService<KeuringsResultaat>. It covers finding the most recent result for an object
 * within a service order, choosing a Constantes.KeuringsType, creating and copying results, and
 * handling replaced parts and articles for a service order.
 */
using EvbeVo.v2.Client.Domain.Entities;
using EvbeVo.v2.Shared.Common;
using static EvbeVo.v2.Shared.Common.Constantes;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace EvbeVo.v2.Client.Domain.Services.Interfaces
{
    public interface IInspectionResultService : IGenericDataService<KeuringsResultaat>
    {
        Task<KeuringsResultaat> GetMostRecentInspectionResultForInspectionObject(Guid inspectionObjectId, Guid serviceOrderId);

        /// <summary>
        /// orderType is a nullable Guid, so callers may ask for a type without one.
        /// </summary>
        Task<Constantes.KeuringsType> DetermineInspectionType(Guid inspectionObjectId, Guid? orderType);

        Task<List<Keuzelijst>> GetInspectionResultStatuses();

        /// <summary>
        /// The caller supplies the KeuringsType as an argument. fixedState and isExecuteProposal
        /// both default to false.
        /// </summary>
        Task<KeuringsResultaat> CreateInspectionResult(
            Licentie license,
            KeuringsObject inspectionObject, Medewerker engineer, Guid serviceOrderId, Guid? warehouseId,
            KeuringsStatus inspectionStatus, bool onlyRecord, DateTimeOffset inspectionDate,
            Constantes.KeuringsType inspectionType, bool fixedState = false, bool isExecuteProposal = false);

        /// <summary>
        /// The delete and add methods share the same nullable service order, category and kind ids.
        /// Only the add method also needs an engineer id and a non-null warehouse id.
        /// </summary>
        Task DeleteDefaultReplacedPartAsync(Guid inspectionResultId, Guid? serviceOrderId,
            Guid? categoryId, Guid? kindId);

        Task AddDefaultReplacedPartsAsync(Guid engineerId, Guid warehouseId, Guid inspectionResultId, Guid? serviceOrderId, Guid? categoryId,
            Guid? kindId);

        Task<KeuringsResultaat> Copy(KeuringsResultaat resultToCopy, KeuringsObject inspectionObject, Guid? serviceOrderId);

        Task<List<KeuringsResultaatVervangenOnderdeel>> GetReplacedParts(Guid inspectionResultId);

        Task<bool> OrderHasArticlesToMove(Guid orderId);

        /// <summary>
        /// Takes the whole original ServiceOrder but only the id of the destination.
        /// OrderHasArticlesToMove takes the order id and can be asked first.
        /// </summary>
        Task MoveArticlesToDeliveryOrder(ServiceOrder originalServiceOrder, Guid destinationServiceOrderId);
    }
}

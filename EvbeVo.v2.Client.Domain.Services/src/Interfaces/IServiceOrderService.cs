/*
 * Declares the asynchronous contract for ServiceOrder records on top of
 * IGenericDataService<ServiceOrder>. It covers filtered, paged queries and per-order lookups of
 * materials, counts, actions and parts. It also covers changes such as adding missing categories
 * or creating a sub order. Several lookups take an optional CancellationToken that defaults to
 * default(CancellationToken).
 */
using EvbeVo.v2.Client.Domain.Entities;
using EvbeVo.v2.Client.Domain.Services.Helpers;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Threading;

namespace EvbeVo.v2.Client.Domain.Services.Interfaces
{
    public interface IServiceOrderService : IGenericDataService<ServiceOrder>
    {
        Task<List<MaterialCount>> GetUsedMaterialsAndServicesForServiceOrder(Guid serviceOrderId, CancellationToken cancellationToken = default);
        /// <summary>
        /// Takes a list of service order ids and returns UnitsPerServiceOrder entries for all of
        /// them in one call.
        /// </summary>
        Task<List<UnitsPerServiceOrder>> GetAmountOfInspectionObjectsForServiceOrders(List<Guid> serviceOrderIds);

        /// <summary>
        /// Returns a QueryResult&lt;ServiceOrder&gt; for the page chosen by skip and take. All
        /// orderByKeys share one TKey and one ascendingOrder flag, so every key expression must
        /// return that same type. The params predicates may be left empty.
        /// </summary>
        Task<QueryResult<ServiceOrder>> GetFilterdServiceOrders<TKey>(string searchText,
            List<Expression<Func<ServiceOrder, TKey>>> orderByKeys,
            bool ascendingOrder, int skip, int take, params Expression<Func<ServiceOrder, bool>>[] predicates);

        /// <summary>
        /// Same paged query without a searchText argument.
        /// </summary>
        Task<QueryResult<ServiceOrder>> GetFilterdServiceOrders<TKey>(
            List<Expression<Func<ServiceOrder, TKey>>> orderByKeys,
            bool ascendingOrder, int skip, int take, params Expression<Func<ServiceOrder, bool>>[] predicates);

        /// <summary>
        /// Takes the id as a string, unlike the Guid ids used elsewhere in this interface.
        /// </summary>
        Task<ServiceOrder> GetByIdIncluding(string id);

        Task<bool> IsAmountofPlannedInpsectionObjectsLargerThanInpectedObjects(Guid id);

        Task<int> GetPlannedAmountOfInspectionObjectsForServiceOrder(Guid id);

        /// <summary>
        /// Needs both the service order id and relatieId, plus a showSubcategories flag.
        /// </summary>
        Task<List<ServiceOrderCount>> GetPlannedObjectsForServiceOrder(Guid id, Guid relatieId,
            bool showSubcategories, CancellationToken cancellationToken = default(CancellationToken));

        Task<List<AdditionalActionsExecutedCount>> GetAdditionalActionsExecutedCountForServiceOrder(Guid id);

        Task<List<FollowupCount>> GetFollowupActionsForServiceOrder(Guid id, CancellationToken cancellationToken = default(CancellationToken));

        Task<List<TemporaryCount>> GetTemporaryReplacementCountsForServiceOrder(Guid id, CancellationToken cancellationToken = default(CancellationToken));

        Task<List<PartsRequest>> GetPartsRequestsForServiceOrder(Guid id, CancellationToken cancellationToken = default(CancellationToken));

        Task<List<KeuringsResultaatVervangenOnderdeel>> GetReplacedPartsForServiceOrder(Guid id, CancellationToken cancellationToken = default(CancellationToken));

        Task AddMissingCategoriesToServiceOrder(KeuringsObject inspectionObject, Guid serviceOrderId);
        /// <summary>
        /// Takes the parent ServiceOrder object, not its id, and returns the new ServiceOrder.
        /// </summary>
        Task<ServiceOrder> CreateSubOrderForServiceOrder(ServiceOrder order);
    }
}

/*
 * Declares the asynchronous contract for KeuringsObject records on top of
 * IGenericDataService<KeuringsObject>. It covers creating main and sub objects, looking up used
 * categories and earlier KeuringsResultaat entries by service order or relation, copying one
 * object or many, and updating locations. Every member returns a Task, so callers must await it.
 * CreateNewSubObject is the only creation method that takes an existing object, the parent,
 * instead of an id.
 */
using EvbeVo.v2.Client.Domain.Entities;
using EvbeVo.v2.Client.Domain.Services.Helpers;
using static EvbeVo.v2.Shared.Common.Constantes;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace EvbeVo.v2.Client.Domain.Services.Interfaces
{
    public interface IInspectionObjectService : IGenericDataService<KeuringsObject>
    {
        Task<KeuringsObject> CreateNewMainObject(Guid relationId);
        Task<KeuringsObject> CreateNewSubObject(KeuringsObject parent);

        Task<List<AdditionalActionsFromObject>> GetPlannedAdditionalActionsForRelation(Guid relationId, CancellationToken cancellationToken = default);

        Task<List<StamtabelKeuringsObjectKenmerk>> GetUsedCategoriesForServiceOrder(Guid serviceOrderId);

        Task<List<StamtabelKeuringsObjectKenmerk>> GetUsedCategoriesForRelatie(Guid relationId);

        /// <summary>
        /// The by-state lookups take an int stateId and the by-followup-action lookups take a Guid.
        /// The relation-wide variants take both serviceOrderId and relationId.
        /// </summary>
        Task<List<KeuringsResultaat>> GetPreviousInspectionResultByStateForInspectionObjectsPartOfServiceOrder(Guid serviceOrderId, int stateId);

        Task<List<KeuringsResultaat>> GetPreviousInspectionResultByStateForAllInspectionObjectOfRelation(Guid serviceOrderId, Guid relationId, int stateId);

        Task<List<KeuringsResultaat>> GetPreviousInspectionResultByFollowupActionForInspectionObjectsPartOfServiceOrder(Guid serviceOrderId, Guid followupActionId);

        Task<List<KeuringsResultaat>> GetPreviousInspectionResultByFollowupActionForAllInspectionObjectOfRelation(Guid serviceOrderId, Guid relationId, Guid followupActionId);

        Task<bool> ShowAmountOfObject();

        Task<List<ReparatieStatus>> GetRepairStatuses();

        Task<List<SubObjectCategorie>> GetSubObjectCategories();

        /// <summary>
        /// CopyBulkAsync returns no result. The counter is an EventHandler&lt;int&gt; and
        /// eventSender is its sender argument; both default to null, so callers may omit them.
        /// </summary>
        Task CopyBulkAsync(Licentie license, Guid inspectionObjectId, Guid serviceOrderId, Guid relationId, Medewerker engineer, Guid? warehouseId, int amount, string number, bool basedOnChecklist, KeuringsStatus status, EventHandler<int> counter = null, object eventSender = null);

        /// <summary>
        /// Returns a tuple of the new KeuringsObject and a completed flag, so callers should check
        /// the flag as well as the object. The build year, loop route number and number default to
        /// null, copySubObjects defaults to true and bulkCopy to false.
        /// </summary>
        Task<(KeuringsObject newKeuringsObject, bool completed)> Copy(KeuringsObject original, bool addCopyText, bool increaseWalkingNumber, Guid serviceOrderId, Guid relationId, short? newBuildYear = null, int? newLoopRouteNumber = null, string newNumber = null, bool copySubObjects = true, bool bulkCopy = false);

        Task<bool> IsMissingServiceOrderCategories(KeuringsObject inspectionObject, Guid serviceOrderId);

        /// <summary>
        /// Returns a string rather than the updated location. activeKeuringsObjectLokatieId is
        /// nullable and defaults to null.
        /// </summary>
        Task<string> UpdateKeuringsobjectLocations(KeuringsObjectLokatie currentKeuringsObjectLokatie, Guid? activeKeuringsObjectLokatieId = null);
    }
}

/*
 * Declares bill-of-materials actions for an inspection object. It resolves the object's profile
 * id, adds list actions to an inspection result (optionally deleting the current articles), and
 * adjusts characteristics given an old and a new object.
 */
using EvbeVo.v2.Client.Domain.Entities;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace EvbeVo.v2.Client.Domain.Services.Interfaces
{
    public interface IBomListActionService
    {
        Task<Guid> GetBomProfileIdAsync(KeuringsObject currentObject);
        Task<bool> AddListActionsAsync(KeuringsResultaat inspectionResult, List<Guid> additionalActionIds, KeuringsObject currentObject, Guid? warehouseId, bool deleteCurrentArticles, Guid engineerId);
        Task<bool> AlterCharacteristicsBasedOnArticle(KeuringsObject oldInspectionObject, KeuringsObject newInspectionObject);
    }
}

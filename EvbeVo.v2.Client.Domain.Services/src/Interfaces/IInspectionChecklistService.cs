/*
 * Read-only lookups for checklist data: additional actions by category and type id or by id, one
 * answer by id, and the answers for one or more answer group ids.
 */
using EvbeVo.v2.Client.Domain.Entities;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace EvbeVo.v2.Client.Domain.Services.Interfaces
{
    public interface IInspectionChecklistService
    {
        Task<List<KeuringsCheckListExtraHandelingen>> GetAdditionalActionsByCategoryAndType(Guid category, Guid type);
        Task<KeuringsCheckListExtraHandelingen> GetAdditionalAction(Guid id);
        Task<KeuringsCheckListAntwoord> GetChecklistAnswer(Guid answerId);

        Task<List<KeuringsCheckListAntwoord>> GetChecklistAnswersByGroupId(params Guid[] answerGroupIds);
    }
}

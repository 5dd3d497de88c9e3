/*
 * Declares the contract for KeuringsResultaatCheckList records on top of IGenericDataService. It
 * reads the checklist for one inspection result id and adds an additional action with two flags.
 */
using EvbeVo.v2.Client.Domain.Entities;
using System.Collections.Generic;
using System.Threading.Tasks;
using System;

namespace EvbeVo.v2.Client.Domain.Services.Interfaces
{
    public interface IInspectionResultChecklistService : IGenericDataService<KeuringsResultaatCheckList>
    {
        Task<List<KeuringsResultaatCheckList>> GetChecklist(Guid inspectionResultId);

        Task<KeuringsResultaatCheckList> AddAdditionalActionAsync(Guid additionalActionId,
            Guid inspectionResultId, bool required, bool answerAlwaysCorrect);
    }
}

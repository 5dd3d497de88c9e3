/*
 * Reads inspection checklist data through three injected generic data services: extra actions
 * linked to a category and type, single extra actions, and checklist answers by answer id or group
 * id. Each method builds a filter predicate and hands it to the matching service. Only the
 * category-and-type lookup awaits its query, because it must project the matched link rows onto
 * their related action before returning.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using EvbeVo.v2.Client.Domain.Entities;
using EvbeVo.v2.Client.Domain.Services.Interfaces;

namespace EvbeVo.v2.Client.Domain.Services
{
    public class InspectionChecklistService : IInspectionChecklistService
    {
        private readonly IGenericDataService<KeuringsCheckListExtraHandelingenPerSoortCategorie> mInspectionAdditionalActionService;
        private readonly IGenericDataService<KeuringsCheckListExtraHandelingen> mAdditionalActionService;
        private readonly IGenericDataService<KeuringsCheckListAntwoord> mChecklistAnswerService;

        public InspectionChecklistService(
            IGenericDataService<KeuringsCheckListExtraHandelingenPerSoortCategorie> inspectionAdditionalActionService,
            IGenericDataService<KeuringsCheckListExtraHandelingen> additionalActionService,
            IGenericDataService<KeuringsCheckListAntwoord> checklistAnswerService)
        {
            // Each dependency is checked once here, so the methods below use the fields without
            // null checks.
            mInspectionAdditionalActionService = inspectionAdditionalActionService ?? throw new ArgumentNullException(nameof(inspectionAdditionalActionService));
            mAdditionalActionService = additionalActionService ?? throw new ArgumentNullException(nameof(additionalActionService));
            mChecklistAnswerService = checklistAnswerService ?? throw new ArgumentNullException(nameof(checklistAnswerService));
        }

        public async Task<List<KeuringsCheckListExtraHandelingen>> GetAdditionalActionsByCategoryAndType(Guid category, Guid type)
        {
            // The query runs on the category-type link entity, not on the actions. The second
            // lambda names the AdditionalAction navigation, and Select then maps each matching
            // link row to that action.
            return (await mInspectionAdditionalActionService.GetAllAsync<KeuringsCheckListExtraHandelingen>(
                    e => e.CategorieId == category && e.SoortId == type,
                    i => i.AdditionalAction))
                .Select(x => x.AdditionalAction)
                .ToList();
        }

        public Task<KeuringsCheckListExtraHandelingen> GetAdditionalAction(Guid id)
        {
            return mAdditionalActionService.GetAsync(e => e.Id == id);
        }

        public Task<KeuringsCheckListAntwoord> GetChecklistAnswer(Guid answerId)
        {
            // Matches on AntwoordId rather than an Id property, unlike GetAdditionalAction.
            return mChecklistAnswerService.GetAsync(x => x.AntwoordId == answerId);
        }

        public Task<List<KeuringsCheckListAntwoord>> GetChecklistAnswersByGroupId(params Guid[] answerGroupIds)
        {
            // The params array becomes a list that the filter checks with Contains. Called with no
            // ids, the list is empty and no answer matches.
            var answerIds = answerGroupIds.ToList();
            return mChecklistAnswerService.GetAllAsync(x => answerIds.Contains(x.AntwoordGroepId.Value));
        }
    }
}

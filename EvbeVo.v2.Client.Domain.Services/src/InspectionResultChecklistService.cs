/*
 * Reads and creates checklist rows that belong to an inspection result, on top of the generic data
 * service base. Reading returns every row whose inspection result id matches. Adding builds a new
 * row from an additional action fetched through the checklist service. It fills in the question
 * and approved-answer text in the active language, then applies the required flag and then the
 * always-correct flag, in that order, before storing the row.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using EvbeVo.v2.Client.Domain.Entities;
using EvbeVo.v2.Client.Domain.Services.Helpers;
using EvbeVo.v2.Client.Interfaces.MobileService;
using EvbeVo.v2.Client.Domain.Services.Interfaces;

using EvbeVo.v2.Shared.Common;
using EvbeVo.v2.Shared.Common.Models;

namespace EvbeVo.v2.Client.Domain.Services
{
    public class InspectionResultChecklistService : GenericDataService<KeuringsResultaatCheckList>, IInspectionResultChecklistService
    {
        private readonly IInspectionChecklistService mInspectionChecklistService;
        private readonly IGenericDataService<StamtabelKeuringsResultaatActie> mRootTableInspectionResultActionService;


        #region Constructor
        public InspectionResultChecklistService(
            IPdaMobileServiceClient mobileServiceClient,
            IActivityTracker activityTracker,
            IInspectionChecklistService inspectionChecklistService,
            IGenericDataService<StamtabelKeuringsResultaatActie> rootTableInspectionResultActionService
        ) : base(mobileServiceClient, activityTracker)
        {
            // Both dependencies are checked here, so a null argument throws ArgumentNullException
            // before any method can use it.
            mInspectionChecklistService = inspectionChecklistService ?? throw new ArgumentNullException(nameof(inspectionChecklistService));
            mRootTableInspectionResultActionService = rootTableInspectionResultActionService ?? throw new ArgumentNullException(nameof(rootTableInspectionResultActionService));
        }
        #endregion

        #region Get
        public Task<List<KeuringsResultaatCheckList>> GetChecklist(Guid inspectionResultId)
        {
            return GetAllAsync(x => x.KeuringsResultaatId == inspectionResultId);
        }
        #endregion

        #region Add
        public async Task<KeuringsResultaatCheckList> AddAdditionalActionAsync(Guid additionalActionId, Guid inspectionResultId, bool required, bool answerAlwaysCorrect)
        {
            var additionalAction = await mInspectionChecklistService.GetAdditionalAction(additionalActionId);
            // An unknown additional action id creates nothing, and the caller receives null.
            if (additionalAction == null) return null;

            // One Guid supplies both the string Id and CheckListId, so the two always refer to the
            // same value.
            var checkListId = Guid.NewGuid();

            KeuringsCheckListAntwoord standardAnswer = null;
            // The standard answer is fetched only when the action names one. Otherwise
            // standardAnswer stays null, and the null-conditional reads below produce null text.
            if (additionalAction.StandaardAntwoordId != null)
            {
                standardAnswer = await mInspectionChecklistService
                    .GetChecklistAnswer((Guid)additionalAction.StandaardAntwoordId);
            }

            // The default row is optional, marked good with status 10, and has sort order -1. Each
            // text uses the third-language description when that mode is on and falls back to the
            // default text when that description is null.
            var newInspectionResultChecklistItem = new KeuringsResultaatCheckList()
            {
                Id = checkListId.ToString(),
                CheckListId = checkListId,
                KeuringsResultaatId = inspectionResultId,
                AntwoordGroepId = additionalAction.AntwoordGroepId,
                ExtraHandelingId = additionalActionId,
                Sorteervolgorde = -1,
                Vraag = Globals.UseThirdLanguage ? additionalAction.ThirdLanguageDescription ?? additionalAction.ChecklistVraag : additionalAction.ChecklistVraag,
                IsGroeperingsTitel = false,
                Antwoord = String.Empty,
                Optioneel = true,
                AntwoordGoedgekeurd = Globals.UseThirdLanguage 
                ? standardAnswer?.ThirdLanguageDescription ?? standardAnswer?.Omschrijving
                : standardAnswer?.Omschrijving,
                AntwoordIsGoed = Constantes.KEURINGSRESULTAAT_STATUS_GOED,
                StatusId = 10
            };

            // A required row becomes non-optional and is marked as fault with status 20, so it
            // stays open until it is answered.
            if (required)
            {
                newInspectionResultChecklistItem.Antwoord = String.Empty;
                newInspectionResultChecklistItem.Optioneel = false;
                newInspectionResultChecklistItem.AntwoordGoedgekeurd = Globals.UseThirdLanguage
                ? standardAnswer?.ThirdLanguageDescription ?? standardAnswer?.Omschrijving
                : standardAnswer?.Omschrijving;
                newInspectionResultChecklistItem.AntwoordIsGoed = Constantes.KEURINGSRESULTAAT_STATUS_FOUT;
                newInspectionResultChecklistItem.StatusId = 20;
            }

            // This block runs after the required block, so if both flags are set, the answer is
            // prefilled with the standard answer text while status 20 and the fault mark remain.
            if (answerAlwaysCorrect)
            {
                newInspectionResultChecklistItem.Antwoord = Globals.UseThirdLanguage
                ? standardAnswer?.ThirdLanguageDescription ?? standardAnswer?.Omschrijving
                : standardAnswer?.Omschrijving;

                // The action is looked up by an exact match on a fixed description literal. If no
                // row matches, action is null and Actie ends up null.
                var action = await mRootTableInspectionResultActionService
                    .GetAsync(x => x.Omschrijving == "Uitgevoerd");
                newInspectionResultChecklistItem.Actie = Globals.UseThirdLanguage
                ? action?.ThirdLanguageDescription ?? action?.Omschrijving
                : action?.Omschrijving;
            }

            // The row is returned only after CreateAsync completes, so a storage failure surfaces
            // to the caller instead of an unsaved row.
            await CreateAsync(newInspectionResultChecklistItem);

            return newInspectionResultChecklistItem;
        }
        #endregion
    }
}

/*
 * Builds and maintains the checklist rows of an inspection result, which are stored through the
 * inherited data service. CreateChecklistAsync turns the current question templates of a group
 * into result rows. It prefills each row's answer, evaluates it with DetermineChecklistItemStatus,
 * and then adds rows for additional actions that are due on the inspection object. The field
 * mInspectionResultStatus is reset to the good status at the start of a checklist build and
 * lowered by AddQuestion whenever a row does not evaluate as good. Later,
 * RemoveQuestionsBasedOnAnswer and AddQuestionsBasedOnAnswer prune or add the direct follow-up
 * questions of an answered question, and CopyChecklist duplicates all rows onto another result.
 */
using EvbeVo.v2.Client.Domain.Entities;
using EvbeVo.v2.Client.Domain.Services.Helpers;
using EvbeVo.v2.Client.Domain.Services.Interfaces;
using EvbeVo.v2.Client.Extensions.Helper;
using EvbeVo.v2.Client.Interfaces.MobileService;
using EvbeVo.v2.Shared.Common;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;

namespace EvbeVo.v2.Client.Domain.Services
{
    public class ChecklistService : GenericDataService<KeuringsResultaatCheckList>, IChecklistService
    {
        private readonly IGenericDataService<KeuringsCheckListVraag> mInspectionChecklistQuestionService;
        private readonly IGenericDataService<KeuringsCheckListGroep> mChecklistGroupService;
        private readonly IGenericDataService<KeuringsCheckListAntwoord> mChecklistAnswerService;
        private readonly IGenericDataService<KeuringsCheckListAntwoordEenheid> mChecklistAnswerUnitService;
        private readonly IGenericDataService<KeuringsCheckListExtraHandelingen> mChecklistAdditionalActionService;
        private readonly IAdditionalActionService mAdditionalActionService;


        /// <summary>
        /// Overall status of the checklist being built. CreateChecklistAsync resets it, and
        /// AddQuestion sets it to the wrong status from whichever method calls it, including
        /// AddQuestionsBasedOnAnswer.
        /// </summary>
        private string mInspectionResultStatus;
        /// <summary>
        /// In-memory cache of groups already loaded by GetChecklistGroupAsync, kept for the
        /// lifetime of this service instance.
        /// </summary>
        private readonly List<KeuringsCheckListGroep> mChecklistGroups = new List<KeuringsCheckListGroep>();

        public ChecklistService(
            IGenericDataService<KeuringsCheckListVraag> inspectionChecklistQuestionService,
            IGenericDataService<KeuringsCheckListGroep> checklistGroupService,
            IGenericDataService<KeuringsCheckListAntwoord> checklistAnswerService,
            IGenericDataService<KeuringsCheckListAntwoordEenheid> checklistAnswerUnitService,
            IAdditionalActionService additionalActionService,
            IGenericDataService<KeuringsCheckListExtraHandelingen> checklistAdditionalActionService,
            IPdaMobileServiceClient client,
            IActivityTracker tracker
        ) : base(client, tracker)
        {
            mInspectionChecklistQuestionService = inspectionChecklistQuestionService;
            mChecklistGroupService = checklistGroupService;
            mChecklistAnswerService = checklistAnswerService;
            mChecklistAnswerUnitService = checklistAnswerUnitService;
            mAdditionalActionService = additionalActionService;
            mChecklistAdditionalActionService = checklistAdditionalActionService;
        }

        /// <summary>
        /// Looks in the cache first and asks the group data service only when the cache has no
        /// match. A group that is not found at either place yields null and is not cached.
        /// </summary>
        public async Task<KeuringsCheckListGroep> GetChecklistGroupAsync(Guid groupId)
        {
            var group = mChecklistGroups.FirstOrDefault(q => q.GroepId == groupId);
            if (group == null)
            {
                group = await mChecklistGroupService
                    .GetAsync(q => q.GroepId == groupId);
            }

            if (group != null)
            {
                mChecklistGroups.Add(group);
            }
            return group;
        }

        /// <summary>
        /// Returns the good status only if every created row evaluated as good and no additional
        /// action was due. Otherwise it returns the wrong status.
        /// </summary>
        public async Task<string> CreateChecklistAsync(KeuringsObject inspectionObject, Guid inspectionGroupId, Guid inspectionResultId)
        {
            // Must be reset before the loop, because AddQuestion only ever lowers this field to
            // the wrong status.
            mInspectionResultStatus = Constantes.KEURINGSRESULTAAT_STATUS_GOED;

            // Only current (non-historic) questions of the group are used, ordered by Volgorde, so
            // a parent question must come before its follow-ups to control them.
            var questions = await mInspectionChecklistQuestionService
                .GetAllOrderByAsync(q => q.Volgorde,
                    q => q.GroepId == inspectionGroupId && (q.Historie == false || q.Historie == null));

            // All answers belonging to an answer group are loaded once. The loop uses them to look
            // up the answer text that a follow-up question requires from its parent.
            var answers = await mChecklistAnswerService.GetAllAsync(x => x.AntwoordGroepId.HasValue);

            var defaultAnswerIds = questions
                .Where(x => x.StandaardAntwoordId.HasValue)
                .Select(q => q.StandaardAntwoordId.Value)
                .ToList();

            var defaultUnitIds = questions
                .Where(x => x.EenheidId.HasValue)
                .Select(q => q.EenheidId.Value)
                .ToList();


            // Default answers and units are fetched in one call each, instead of once per
            // question, and handed to AddQuestion.
            var defaultAnswers = await mChecklistAnswerService
                .GetAllAsync(x => defaultAnswerIds.Contains(x.AntwoordId));

            var defaultUnits = await mChecklistAnswerUnitService
                .GetAllAsync(x => defaultUnitIds.Contains(x.EenheidId));

            List<KeuringsResultaatCheckList> addedItems = new List<KeuringsResultaatCheckList>();
            foreach (KeuringsCheckListVraag question in questions)
            {
                // A follow-up question is tested against its parent only when the parent row was
                // already added in this run. If no parent row was added, the question falls to the
                // else branch and is added without condition.
                if (question.ParentId.HasValue
                    && question.ParentAnswerId.HasValue
                    && addedItems.Any(q => q.CheckListVraagId == question.ParentId))
                {
                    var parentQuestion = addedItems.FirstOrDefault(x => x.CheckListVraagId == question.ParentId);
                    var parentAnswer = answers.FirstOrDefault(x => x.AntwoordId == question.ParentAnswerId);
                    // The parent's prefilled answer text is compared with the required answer's
                    // text in the active language. For example, a parent prefilled with "Ja" lets
                    // through a child whose ParentAnswerId points at "Ja" and skips a child
                    // pointing at "Nee". If the required answer is not found, the comparison is
                    // with null, and the parent's non-null answer text never matches it.
                    if (parentQuestion.Antwoord
                        == (Globals.UseThirdLanguage
                            ? parentAnswer?.ThirdLanguageDescription ?? parentAnswer?.Omschrijving
                            : parentAnswer?.Omschrijving)
                       )
                    {
                        addedItems.Add(await AddQuestion(question, inspectionResultId, defaultAnswers, defaultUnits));
                    }
                }
                else
                {
                    addedItems.Add(await AddQuestion(question, inspectionResultId, defaultAnswers, defaultUnits));
                }
            }

            // Any due additional action marks the whole result as wrong, whatever the question
            // rows evaluated to.
            if (await DetermineCreatingAdditionalAction(inspectionObject.KeuringsObjectId, inspectionResultId))
            {
                mInspectionResultStatus = Constantes.KEURINGSRESULTAAT_STATUS_FOUT;
            }

            return mInspectionResultStatus;
        }

        /// <summary>
        /// De waarde van het vraagantwoord en de decimale eenheid worden ingevuld
        /// </summary>
        private void DetermineAnswerAndUnit(KeuringsCheckListVraag checklistQuestion,
            KeuringsResultaatCheckList inspectionResultQuestion,
            List<KeuringsCheckListAntwoord> defaultAnswers,
            List<KeuringsCheckListAntwoordEenheid> defaultUnits)
        {
            string antwoordOmschr = string.Empty;
            if (checklistQuestion.StandaardAntwoordId.HasValue)
            {
                KeuringsCheckListAntwoord answer = defaultAnswers
                    .FirstOrDefault(x => x.AntwoordId == checklistQuestion.StandaardAntwoordId);

                antwoordOmschr =
                    (Globals.UseThirdLanguage
                         ? answer?.ThirdLanguageDescription ?? answer?.Omschrijving
                         : answer?.Omschrijving)
                     ?? string.Empty;
                
            }

            // When GeenStandaardAntwoordInvullen is true, the default text is not shown as the
            // answer, but it is still used below to build the approved answer. The empty answer
            // then evaluates as wrong.
            if (checklistQuestion.GeenStandaardAntwoordInvullen == true)
            {
                inspectionResultQuestion.Antwoord = string.Empty;
            }

            else
            {
                inspectionResultQuestion.Antwoord = antwoordOmschr;
            }

            // The approved answer joins the default text, the condition and the condition value.
            // For a question with default "Goed" and no condition this gives "Goed", so the
            // prefilled answer matches it. A numeric question with no default and condition "="
            // with value 5 gives "=5".
            if (inspectionResultQuestion.AntwoordIsInformatief != null && inspectionResultQuestion.AntwoordIsInformatief.Value)
                inspectionResultQuestion.AntwoordGoedgekeurd = string.Empty;
            else
                inspectionResultQuestion.AntwoordGoedgekeurd = antwoordOmschr + checklistQuestion.Conditie +
                                                               checklistQuestion.ConditieWaarde;

            // The unit text is set only when the question has a unit. A unit id missing from
            // defaultUnits leaves Eenheid null.
            if (checklistQuestion.EenheidId.HasValue)
            {
                var unit = defaultUnits.FirstOrDefault(x => x.EenheidId == checklistQuestion.EenheidId);
                inspectionResultQuestion.Eenheid = unit?.Omschrijving;
            }
        }

        /// <summary>
        /// Sets AntwoordIsGoed and StatusId on the row and returns the status text. StatusId is 10
        /// for good, 20 for wrong or empty, and 30 for a number that cannot be parsed. The one
        /// exception is formula-only rows, which are left untouched.
        /// </summary>
        public string DetermineChecklistItemStatus(KeuringsResultaatCheckList question)
        {
            var isCorrect = false;

            // Optional rows are always good, whatever their answer.
            if (question.Optioneel == true)
            {
                question.AntwoordIsGoed = Constantes.KEURINGSRESULTAAT_STATUS_GOED;
                question.StatusId = 10;
                return question.AntwoordIsGoed;
            }

            // Formula-only rows are not evaluated here. The method returns whatever AntwoordIsGoed
            // already holds and leaves StatusId as it is.
            if (question.ShowOnlyFormula == true)
            {
                return question.AntwoordIsGoed;
            }

            // Rows with an answer group are judged by text. The answer must be non-empty and equal
            // the approved answer built in DetermineAnswerAndUnit.
            if (question.AntwoordGroepId != null && question.AntwoordGroepId.HasValue)
            {
                if ((question.Antwoord != string.Empty) && ((question.ExtraHandelingId == null && question.Optioneel == true) || (question.Antwoord == question.AntwoordGoedgekeurd)))
                {
                    isCorrect = true;
                }
            }
            else
            {
                // Rows without an answer group are treated as numeric, and an empty answer counts
                // as a syntax error with status 20.
                if (question.Antwoord == string.Empty)
                {
                    question.AntwoordIsGoed = "syntax fout";
                    question.StatusId = 20;
                    return Constantes.KEURINGSRESULTAAT_STATUS_FOUT;
                }
                else
                {
                    // A decimal comma is turned into a point before parsing. The value is parsed
                    // with the invariant culture, so the point is always the decimal separator.
                    // A null answer reaches this line and fails to parse, which gives
                    // status 30.
                    question.Antwoord = (question.Antwoord)?.Replace(",", ".");
                    bool success = decimal.TryParse(question.Antwoord, NumberStyles.Number, CultureInfo.InvariantCulture, out var answeredValue);
                    if (!success)
                    {
                        question.AntwoordIsGoed = "syntax fout";
                        question.StatusId = 30;
                        return (Constantes.KEURINGSRESULTAAT_STATUS_FOUT);
                    }
                    else
                    {
                        // The parsed value is compared with ConditieWaarde. Any other condition
                        // text, including null, leaves isCorrect false, so the row becomes wrong
                        // with status 20. For example, "3,5" with ">=" and 3 is normalized to
                        // "3.5" and parses to 3.5, which is at least 3, so the row is good.
                        switch (question.Conditie)
                        {
                            case "=":
                                isCorrect = answeredValue == question.ConditieWaarde;
                                break;
                            case ">=":
                                isCorrect = answeredValue >= question.ConditieWaarde;
                                break;
                            case "<=":
                                isCorrect = answeredValue <= question.ConditieWaarde;
                                break;
                            case "<>":
                                isCorrect = answeredValue != question.ConditieWaarde;
                                break;
                                
                        }
                    }
                }
            }

            if (isCorrect)
            {
                question.AntwoordIsGoed = Constantes.KEURINGSRESULTAAT_STATUS_GOED;
                question.StatusId = 10;
            }
            else
            {
                question.AntwoordIsGoed = Constantes.KEURINGSRESULTAAT_STATUS_FOUT;
                question.StatusId = 20;
            }

            return question.AntwoordIsGoed;
        }

        /// <summary>
        /// Returns true when at least one additional action of the inspection object qualifies.
        /// Definitions and default answers are fetched in batches first, then matched per action.
        /// </summary>
        private async Task<bool> DetermineCreatingAdditionalAction(Guid inspectionObjectId, Guid inspectionResultId)
        {
            bool returnValue = false;
            var additionalActions = await mAdditionalActionService.GetList(inspectionObjectId);

            var additionalActionIds = additionalActions.Select(q => q.EhId).ToList();
            var additionalActionsChecklists = await mChecklistAdditionalActionService.GetAllAsync(x=>additionalActionIds.Contains(x.Id));

            var additionalActionAnswerIds = additionalActionsChecklists
                .Where(x => x.StandaardAntwoordId.HasValue)
                .Select(q => q.StandaardAntwoordId.Value)
                .ToList();
         
            var defaultsAnswers = await mChecklistAnswerService.GetAllAsync(q => additionalActionAnswerIds.Contains(q.AntwoordId));

            foreach (var action in additionalActions)
            {
                // An action qualifies when Verschil is not greater than zero, unless Repeterend is
                // exactly false and Uitgevoerd has a value. For example, Verschil -2 and repeating
                // qualifies, Verschil 5 does not, and a non-repeating action that was already
                // carried out does not.
                if (!(action.Verschil > 0) && !(action.Repeterend is false && action.Uitgevoerd.HasValue))
                {
                    // Due actions are created as required, with answerAlwaysCorrect false. Each
                    // one therefore starts as an empty, wrong row with status 20.
                    await CreateAdditionalActionAsync
                    (
                        additionalActionsChecklists.FirstOrDefault(q => q.Id == action.EhId),
                        defaultsAnswers, inspectionResultId
                        , true,false
                    );
                    returnValue = true;
                }
            }
            
            return returnValue;
        }


        /// <summary>
        /// Loads the action definition and its default answer by id, then delegates to the
        /// overload. An unknown id creates nothing.
        /// </summary>
        public async Task CreateAdditionalActionAsync(Guid additionalActionId, Guid inspectionResultId, bool actionRequired, bool answerAlwaysCorrect)
        {
            KeuringsCheckListExtraHandelingen additionalAction = await mChecklistAdditionalActionService.GetAsync(q => q.Id == additionalActionId);
            if (additionalAction == null)
                return;
            
            KeuringsCheckListAntwoord defaultAnswer = await mChecklistAnswerService
                .GetAsync(x =>x.AntwoordId == additionalAction.StandaardAntwoordId);
         
            // If no default answer is found, the list holds a single null. The lookup in the
            // overload below skips null entries, so the approved answer then stays null.
            await CreateAdditionalActionAsync(additionalAction, new List<KeuringsCheckListAntwoord> { defaultAnswer }, inspectionResultId, actionRequired, answerAlwaysCorrect);
        }
        /// <summary>
        /// Creates one result row for an additional action and stores it at once. The row is not
        /// passed through DetermineChecklistItemStatus and does not change mInspectionResultStatus.
        /// </summary>
        public async Task CreateAdditionalActionAsync(KeuringsCheckListExtraHandelingen additionalAction, List<KeuringsCheckListAntwoord> defaultAnswers, Guid inspectionResultId, bool actionRequired, bool answerAlwaysCorrect)
        {
            if (additionalAction == null)
                return;

            var guid = Guid.NewGuid();
            // The string Id and CheckListId share one new Guid. ExtraHandelingId links the row to
            // its action, and Sorteervolgorde -1 lies below any non-negative Volgorde copied by
            // AddQuestion.
            KeuringsResultaatCheckList additionalActionQuestion = new KeuringsResultaatCheckList()
            {
                Id = guid.ToString(),
                CheckListId = guid,
                KeuringsResultaatId = inspectionResultId,
                AntwoordGroepId = additionalAction.AntwoordGroepId,
                ExtraHandelingId = additionalAction.Id,
                Sorteervolgorde = -1,
                
                Vraag = Globals.UseThirdLanguage ? (additionalAction.ThirdLanguageDescription ?? additionalAction.Omschrijving) : additionalAction.Omschrijving,
                IsGroeperingsTitel = false
            };

            
            // Null entries are skipped, which is what the single-null list from the id-based
            // overload relies on.
            KeuringsCheckListAntwoord dac = defaultAnswers.FirstOrDefault(x => x != null && x.AntwoordId == additionalAction.StandaardAntwoordId);
            
            string antwoordOmschr = Globals.UseThirdLanguage ? (dac?.ThirdLanguageDescription ?? dac?.Omschrijving) : dac?.Omschrijving;

            // A required action starts as a non-optional wrong row with status 20. A non-required
            // one is optional and good with status 10. In both cases the answer is empty and the
            // approved answer is the default text.
            if (actionRequired)
            {
                additionalActionQuestion.Antwoord = string.Empty;
                additionalActionQuestion.Optioneel = false;
                additionalActionQuestion.AntwoordGoedgekeurd = antwoordOmschr;
                additionalActionQuestion.AntwoordIsGoed = Constantes.KEURINGSRESULTAAT_STATUS_FOUT;
                additionalActionQuestion.StatusId = 20;
                
            }
            else
            {
                additionalActionQuestion.Antwoord =string.Empty;
                additionalActionQuestion.Optioneel = true;
                additionalActionQuestion.AntwoordGoedgekeurd = antwoordOmschr;
                additionalActionQuestion.AntwoordIsGoed = Constantes.KEURINGSRESULTAAT_STATUS_GOED;
                additionalActionQuestion.StatusId = 10;
            }

            // Prefills the answer with the approved text, so a later evaluation in the
            // answer-group branch finds a match. The status fields set above are not recomputed
            // here, and a missing default answer leaves the answer null.
            if (answerAlwaysCorrect)
            {
                additionalActionQuestion.Antwoord = antwoordOmschr;
            }

            await CreateAsync(additionalActionQuestion);
        }
        
        /// <summary>
        /// Deletes the rows of direct follow-up questions that belong to a different answer than
        /// the one now chosen, and returns their question ids so the caller can update its list.
        /// For example, with children A (needs "Ja") and B (needs "Nee"), choosing "Ja" while B is
        /// in currentQuestionIds deletes B and returns [B]. Deeper descendants are not visited.
        /// </summary>
        public async Task<List<Guid>> RemoveQuestionsBasedOnAnswer(List<Guid> currentQuestionIds, KeuringsResultaatCheckList currentQuestion, KeuringsCheckListAntwoord answer)
        {
            var qu = await mInspectionChecklistQuestionService.GetAsync(x => x.VraagId == currentQuestion.CheckListVraagId);
            // An unknown question returns an empty list.
            if (qu == null)
                return new List<Guid>();
            
            var questions = await mInspectionChecklistQuestionService.GetAllAsync(x => x.ParentId == currentQuestion.CheckListVraagId);
            if (!questions.Any())
                return new List<Guid>();
            
            // Children with a null ParentAnswerId also differ from the chosen answer, so they are
            // selected for removal too.
            var question = questions.Where(x => x.ParentAnswerId != answer.AntwoordId)
                .Select(x => x.VraagId)
                .ToList();

            // Only follow-ups that are currently shown are deleted, and the result keeps the order
            // of currentQuestionIds.
            var cqids = currentQuestionIds.Where(question.Contains).ToList();
            if (!cqids.Any())
                return new List<Guid>();
            
            // Each delete is awaited in turn, so the ids are returned only after the deletes
            // finish, and a failed delete is reported to the caller.
            foreach (var x in cqids) { await DeleteAsync(q => q.CheckListVraagId == x); }

            return cqids;
        }

        /// <summary>
        /// Adds rows for the direct follow-up questions that belong to the chosen answer. The rows
        /// are added to the same inspection result as the answered question, and the new rows are
        /// returned.
        /// </summary>
        public async Task<List<KeuringsResultaatCheckList>> AddQuestionsBasedOnAnswer(List<Guid> currentQuestionIds, KeuringsResultaatCheckList currentQuestion,   KeuringsCheckListAntwoord answer)
        {
            var qu = await mInspectionChecklistQuestionService.GetAsync(x => x.VraagId == currentQuestion.CheckListVraagId);
            // Same rule as when removing questions: if the question is unknown, no follow-up
            // questions are added.
            if (qu == null)
                return new List<KeuringsResultaatCheckList>();
            
            var questions = await mInspectionChecklistQuestionService.GetAllAsync(x => x.ParentId == currentQuestion.CheckListVraagId);
            if (!questions.Any())
                return new List<KeuringsResultaatCheckList>();
            
            // Only children whose ParentAnswerId equals the chosen answer are added.
            var question = questions.Where(x => x.ParentAnswerId == answer.AntwoordId).ToList();

            var questionIds = question.Select(x => x.VraagId).ToList();

            // If any of these children is already shown, nothing is added at all. This prevents
            // duplicate rows when the same answer is chosen twice.
            if (currentQuestionIds.Any(questionIds.Contains))
                return new List<KeuringsResultaatCheckList>();

            // Default answers and units are gathered from all children, not only the matching
            // ones, which is a superset of what AddQuestion needs.
            var defaultAnswerIds = questions
                .Where(x => x.StandaardAntwoordId.HasValue)
                .Select(q => q.StandaardAntwoordId.Value)
                .ToList();

            var defaultUnitIds = questions
                .Where(x => x.EenheidId.HasValue)
                .Select(q => q.EenheidId.Value)
                .ToList();


            var defaultAnswers = await mChecklistAnswerService
                .GetAllAsync(x => defaultAnswerIds.Contains(x.AntwoordId));

            var defaultUnits = await mChecklistAnswerUnitService
                .GetAllAsync(x => defaultUnitIds.Contains(x.EenheidId));

            var addedItems = new List<KeuringsResultaatCheckList>();
            foreach (var q in question)
            {
                addedItems.Add( await AddQuestion(q, currentQuestion.KeuringsResultaatId, defaultAnswers, defaultUnits));
            }

            return addedItems;
        }

        /// <summary>
        /// Copies the template fields onto a new row with a fresh Guid, fills its answer and unit,
        /// evaluates it, stores it and returns it.
        /// </summary>
        private async Task<KeuringsResultaatCheckList> AddQuestion(KeuringsCheckListVraag question, Guid inspectionResultId,
            List<KeuringsCheckListAntwoord> defaultAnswers, List<KeuringsCheckListAntwoordEenheid> defaultUnits)
        {
            var guid = Guid.NewGuid();
            KeuringsResultaatCheckList questionToAdd = new KeuringsResultaatCheckList()
            {
                Id = guid.ToString(),
                CheckListId = guid,
                KeuringsResultaatId = inspectionResultId,
                Sorteervolgorde = (short?)question.Volgorde,
                
                Vraag = Globals.UseThirdLanguage ? (question.ThirdLanguageDescription ?? question.Omschrijving) : question.Omschrijving,
                VraagGelezen = false,
                Optioneel = question.Optioneel ?? false,
                Historieverloop = false,
                Conditie = question.Conditie,
                ConditieWaarde = question.ConditieWaarde,
                AntwoordGroepId = question.AntwoordGroepId,
                IngesteldeWaarde = question.IngesteldeWaarde,
                FoutMargeBovengrens = question.FoutMargeBovengrens,
                FoutMargeOndergrens = question.FoutMargeOndergrens,
                FoutMargeIsPercentage = question.FoutMargeIsPercentage,
                RegelId = question.RegelId,
                GroepId = question.VraagGroepId,
                ShowOnlyFormula = question.ShowOnlyFormula,
                FormuleOndergrens = question.FormuleOndergrens,
                FormuleBovengrens = question.FormuleBovengrens,
                FormuleIngesteldeWaarde = question.FormuleIngesteldeWaarde,
                IsGroeperingsTitel = question.IsGroeperingsTitel ?? false,
                CheckListVraagId = question.VraagId,
                AntwIsDate  = question.AntwIsDate,
                AntwIsDecimal = question.AntwIsDecimal
                
            };

            // Must run before the evaluation, because DetermineChecklistItemStatus compares the
            // answer with the approved answer that is set here.
            DetermineAnswerAndUnit(question, questionToAdd, defaultAnswers, defaultUnits);

            var questionStatus = DetermineChecklistItemStatus(questionToAdd);

            // Any status other than good, including the untouched value of a formula-only row,
            // lowers the shared result status.
            if (questionStatus != Constantes.KEURINGSRESULTAAT_STATUS_GOED)
            {
                mInspectionResultStatus = Constantes.KEURINGSRESULTAAT_STATUS_FOUT;
            }

            // The row is stored with the status already set, so the stored record holds its
            // evaluation.
            await CreateAsync(questionToAdd);


            return questionToAdd;

        }

        /// <summary>
        /// Duplicates every checklist row of one inspection result onto another. Answers and
        /// statuses are kept as cloned and are not evaluated again.
        /// </summary>
        public async Task CopyChecklist(Guid originalInspectionResultId, Guid newInspectionResultId)
        {
            var checklist =
                await GetAllAsync(x => x.KeuringsResultaatId == originalInspectionResultId);
            foreach (KeuringsResultaatCheckList resultCheckItem in checklist)
            {
                // Each clone gets a new Guid for both Id and CheckListId, so the copies do not
                // take over the ids of the original rows.
                KeuringsResultaatCheckList checklistItem = resultCheckItem.Clone();
                Guid guid = Guid.NewGuid();
                checklistItem.Id = guid.ToString();
                checklistItem.CheckListId = guid;
                // Moves the copy to the new result and stamps both timestamps with the current
                // time, because the copies are new records.
                checklistItem.KeuringsResultaatId = newInspectionResultId;

                checklistItem.CreatedAt = DateTimeOffset.Now;
                checklistItem.UpdatedAt = DateTimeOffset.Now;

                await CreateAsync(checklistItem);
            }
        }
    }
}

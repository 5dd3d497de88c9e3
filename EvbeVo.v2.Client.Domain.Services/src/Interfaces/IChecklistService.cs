/*
 * Checklist data service over KeuringsResultaatCheckList. It creates a checklist for an inspection
 * object and result, adds additional actions, and reports an item's status as a string.
 * RemoveQuestionsBasedOnAnswer and AddQuestionsBasedOnAnswer both take the current question ids,
 * the question just answered and its answer. The first returns question ids to drop and the second
 * returns new question records. CopyChecklist copies the checklist from one inspection result to
 * another.
 */
using EvbeVo.v2.Client.Domain.Entities;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace EvbeVo.v2.Client.Domain.Services.Interfaces
{
    public interface IChecklistService : IGenericDataService<KeuringsResultaatCheckList>
    {
        #region Task<KeuringsCheckListGroep>
        Task<KeuringsCheckListGroep> GetChecklistGroupAsync(Guid groupId);
        #endregion

        #region Task<string>
        Task<string> CreateChecklistAsync(KeuringsObject inspectionObject, Guid inspectionGroupId, Guid inspectionResultId);
        #endregion

        #region Task
        Task CreateAdditionalActionAsync(KeuringsCheckListExtraHandelingen additionalAction, List<KeuringsCheckListAntwoord> defaultAnswers, Guid inspectionResultId, bool actionRequired, bool answerAlwaysCorrect);
        /// <summary>
        /// Overload taking only the action id, instead of the action entity together with its
        /// default answers.
        /// </summary>
        Task CreateAdditionalActionAsync(Guid additionalActionId, Guid inspectionResultId, bool actionRequired, bool answerAlwaysCorrect);
        #endregion

        #region string
        string DetermineChecklistItemStatus(KeuringsResultaatCheckList question);
        #endregion

        #region Task<List<Guid>>
        /// <summary>
        /// Kijkt of er vragen uit de lijst verwijderd moeten worden.
        /// </summary>
        /// <param name="currentQuestionIds"></param>
        /// <param name="currentQuestion"></param>
        /// <param name="answer"></param>
        /// <returns></returns>
        Task<List<Guid>> RemoveQuestionsBasedOnAnswer(List<Guid> currentQuestionIds, KeuringsResultaatCheckList currentQuestion, KeuringsCheckListAntwoord answer);
        /// <summary>
        /// Returns checklist records rather than ids, unlike RemoveQuestionsBasedOnAnswer.
        /// </summary>
        Task<List<KeuringsResultaatCheckList>> AddQuestionsBasedOnAnswer(List<Guid> currentQuestionIds, KeuringsResultaatCheckList currentQuestion, KeuringsCheckListAntwoord answer);
        #endregion

        #region Task
        Task CopyChecklist(Guid originalInspectionResultId, Guid newInspectionResultId);
        #endregion
    }
}

/*
 * Wraps a KeuringsCheckListAntwoord for display, with a language-dependent Description that also
 * decides equality.
 */
using System;
using EvbeVo.v2.Client.Domain.Entities;
using EvbeVo.v2.Client.Domain.Services.Helpers;

namespace EvbeVo.v2.Client.ViewModels.Shared
{
    public class ChecklistQuestionAnswerModel
    {
        public KeuringsCheckListAntwoord ChecklistAnswer { get; set; }
        /// <summary>
        /// Falls back to Omschrijving when the third-language text is null;
        /// Globals.UseThirdLanguage is read on every access.
        /// </summary>
        public string Description => Globals.UseThirdLanguage ? ChecklistAnswer?.ThirdLanguageDescription ?? ChecklistAnswer?.Omschrijving : ChecklistAnswer?.Omschrijving;
        public ChecklistQuestionAnswerModel()
        {

        }

        public ChecklistQuestionAnswerModel(KeuringsCheckListAntwoord checklistAnswer)
        {
            ChecklistAnswer = checklistAnswer;
        }

        public override bool Equals(object obj)
        {
            if (!(obj is ChecklistQuestionAnswerModel))
            {
                return false;
            }

            // Equality compares Description strings. A null Description on either model gives
            // false, and because Description follows Globals.UseThirdLanguage, the result can
            // change when that setting changes.
            return ((obj as ChecklistQuestionAnswerModel).Description?.Equals(Description)) == true;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}

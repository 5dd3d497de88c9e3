/*
 * Wraps a StamtabelKeuringsResultaatActie for display, with a language-dependent Description that
 * also serves as the basis for equality between models.
 */
using System;
using EvbeVo.v2.Client.Domain.Entities;
using EvbeVo.v2.Client.Domain.Services.Helpers;

namespace EvbeVo.v2.Client.ViewModels.Shared
{
    public class ChecklistActionModel
    {
        public StamtabelKeuringsResultaatActie ChecklistAction { get; set; }
        /// <summary>
        /// Reads Globals.UseThirdLanguage on every access, so the text can change without the model
        /// changing.
        /// </summary>
        public string Description => Globals.UseThirdLanguage ? ChecklistAction?.ThirdLanguageDescription ?? ChecklistAction?.Omschrijving : ChecklistAction?.Omschrijving;
        public ChecklistActionModel()
        {

        }

        public ChecklistActionModel(StamtabelKeuringsResultaatActie checklistAction)
        {
            ChecklistAction = checklistAction;
        }


        public override bool Equals(object obj)
        {
            if (!(obj is ChecklistActionModel))
            {
                return false;
            }

            // Two models are equal when their Descriptions match as strings. If this model's or
            // the other model's Description is null, the result is false, so two models with null
            // descriptions are never equal.
            return ((obj as ChecklistActionModel).Description?.Equals(Description)) == true;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}

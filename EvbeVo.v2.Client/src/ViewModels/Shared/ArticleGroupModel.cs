/*
 * Wraps a StamtabelArtikelGroep for display and gives the description in the current language.
 */
using EvbeVo.v2.Client.Domain.Entities;
using EvbeVo.v2.Client.Domain.Services.Helpers;

namespace EvbeVo.v2.Client.ViewModels.Shared
{
    public class ArticleGroupModel
    {
        public StamtabelArtikelGroep ArticleGroup { get; set; }
        /// <summary>
        /// When Globals.UseThirdLanguage is on, a null ThirdLanguageDescription falls back to
        /// Omschrijving; a null ArticleGroup gives null either way.
        /// </summary>
        public string Description => Globals.UseThirdLanguage ? ArticleGroup?.ThirdLanguageDescription ?? ArticleGroup?.Omschrijving : ArticleGroup?.Omschrijving;
        public ArticleGroupModel()
        {

        }

        public ArticleGroupModel(StamtabelArtikelGroep articleGroup)
        {
            this.ArticleGroup = articleGroup;
        }
    }
}

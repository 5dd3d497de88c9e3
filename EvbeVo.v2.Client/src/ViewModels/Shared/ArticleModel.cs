/*
 * Wraps a StamtabelArtikelen for display and gives the description in the current language.
 */
using EvbeVo.v2.Client.Domain.Entities;
using EvbeVo.v2.Client.Domain.Services.Helpers;

namespace EvbeVo.v2.Client.ViewModels.Shared
{
    public class ArticleModel
    {
        public StamtabelArtikelen Article { get; set; }
        /// <summary>
        /// With Globals.UseThirdLanguage on, a null ThirdLanguageDescription falls back to
        /// Omschrijving; a null Article gives null.
        /// </summary>
        public string Description => Globals.UseThirdLanguage ? Article?.ThirdLanguageDescription ?? Article?.Omschrijving : Article?.Omschrijving;
        public ArticleModel()
        {
            
        }

        public ArticleModel(StamtabelArtikelen article)
        {
            this.Article = article;
        }
    }
}

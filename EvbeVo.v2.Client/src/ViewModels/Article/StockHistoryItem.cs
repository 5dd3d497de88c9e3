/*
 * Display row for a stock history list, built from one stock mutation record plus a lookup of its
 * article. The values are copied once at creation time.
 */
using System;
using System.ComponentModel;
using EvbeVo.v2.Client.Domain.Services.Interfaces;
using EvbeVo.v2.Client.Domain.Entities;
using EvbeVo.v2.Shared.Common.Models;
using System.Threading.Tasks;

namespace EvbeVo.v2.Client.ViewModels.Article
{
    public class StockHistoryItem: INotifyPropertyChanged
    {
        public DateTime Timestamp { get; set; }
        
        public string CurrentStock { get; set; }

        public string Mutation { get; set; }

        public string ArticleNr { get; set; }

        public string ArticleName { get; set; }

        /// <summary>
        /// The article is fetched by the mutation's ArtikelId. If the lookup returns null, the
        /// null-conditional operators leave both ArticleName and ArticleNr null, while the stock,
        /// mutation and timestamp still come from the mutation record.
        /// </summary>
        public static async Task<StockHistoryItem> FromMutatie(VoorraadMutatie c, IGenericDataService<StamtabelArtikelen> articleService)
        {
            var article = await articleService.GetByIdAsync(c.ArtikelId);
            return new StockHistoryItem
            {
                ArticleName = article?.Omschrijving,
                ArticleNr = article?.Nummer.ToString(),
                CurrentStock = c.huidigeVoorraad.ToString(),
                Mutation = c.mutatie,
                Timestamp = c.mutatieDatum
            };
        }

        /// <summary>
        /// The properties are plain auto-properties that do not raise this event.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
    }
}

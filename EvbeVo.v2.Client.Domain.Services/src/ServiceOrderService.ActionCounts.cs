using EvbeVo.v2.Client.Data;
using EvbeVo.v2.Client.Domain.Entities;
using EvbeVo.v2.Client.Domain.Services.Helpers;
using EvbeVo.v2.Shared.Common.Helpers;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using EvbeVo.v2.Client.Domain.Services.Interfaces;

namespace EvbeVo.v2.Client.Domain.Services
{
    public partial class ServiceOrderService : GenericDataService<ServiceOrder>, IServiceOrderService
    {
        /// <summary>
        /// Haalt het aantal uitgevoerde Extra handelingen per jaar op voor de opgegeven serviceorder.
        /// </summary>
        public async Task<List<AdditionalActionsExecutedCount>> AdditionalActionExecutedCount(Guid id)
        {
            // Task.Run runs the query on a thread-pool thread instead of the caller's thread.
            return await Task.Run(async () =>
            {
                using (var context = new PdaContext(false))
                {
                    // The Include is needed because the description is read after the query has
                    // run. An order with no matching results gives an empty list.
                    var resultaten = await context.KeuringsResultaat
                        .Where(k => k.ServiceOrderId == id && k.InspectionResultCheckList.Antwoord == "Ja" && k.InspectionResultCheckList.ExtraHandelingId != null)
                        .Include(k => k.InspectionResultCheckList.AdditionalAction)
                        .ToListAsync();

                    // Grouping runs in memory because the key reads Globals.UseThirdLanguage and
                    // falls back to the standard description when the third-language text is null.
                    // Results without an inspection date are counted under year 0, shown as "0".
                    // ServiceOrderId is the same for every row, so only description and year split
                    // the groups.
                    var list = resultaten
                        .GroupBy(k =>
                            new
                            {
                                ServiceOrderId = k.ServiceOrderId,
                                Omschrijving = Globals.UseThirdLanguage
                                    ? k.InspectionResultCheckList.AdditionalAction.ThirdLanguageDescription ?? k.InspectionResultCheckList.AdditionalAction.Omschrijving
                                    : k.InspectionResultCheckList.AdditionalAction.Omschrijving,
                                Year = k.Keuringsdatum.HasValue ? k.Keuringsdatum.Value.Year : 0
                            })
                        .Select(g => new AdditionalActionsExecutedCount() { Action = g.Key.Omschrijving, Year = g.Key.Year.ToString(), Count = g.Count() })
                        .ToList();

                    // The list is fully built before the context is disposed.
                    return list;
                }
            });
        }

        /// <summary>
        /// Haalt het aantal uitgevoerde aanvullende acties per jaar op voor de opgegeven serviceorder.
        /// </summary>
        public async Task<List<FollowupCount>> GetFollowupsCounts(Guid id)
        {
            return await Task.Run(async () =>
            {
                using (var context = new PdaContext(false))
                {
                    // This grouping runs in memory: the dates are stored as unix seconds, whose year
                    // the database can't take. A missing inspection date counts under
                    // year 0, and an empty description is replaced by the action Id as text. Only
                    // the count of each group's elements is used.
                    var list = (await context.KeuringsResultaat
                        .Where(k => k.ServiceOrderId == id &&
                            k.InspectionResultCheckList.AdditionalAction != null)
                        .Include(k => k.InspectionResultCheckList.AdditionalAction)
                        .ToListAsync())
                            .GroupBy(k =>
                                new
                                {
                                    Omschrijving = k.InspectionResultCheckList.AdditionalAction.Omschrijving,
                                    Id = k.InspectionResultCheckList.AdditionalAction.Id,
                                    Year = k.Keuringsdatum.HasValue ? k.Keuringsdatum.Value.Year : 0
                                },
                                k => k.Keuringsdatum.Value.Year,
                                (g, y) => new FollowupCount() { Id = (Guid)g.Id, Omschrijving = (string.IsNullOrEmpty(g.Omschrijving) ? g.Id.ToString() : g.Omschrijving), Jaar = g.Year, Total = y.Count() })
                        .OrderBy(field => field.Omschrijving)
                        .ToList();

                    return list;
                }
            });
        }
    }
}

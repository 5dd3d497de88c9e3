/*
 * Fills two cart view models for the current inspection result: the replaced-parts cart comes from
 * the article service and the advice cart from part requests in the data service. Replaced parts
 * get their article number and description from one batch article query. Advice lines are built
 * one per request, each with its own article lookup. If any requests exist, an empty or "none"
 * follow-up action becomes the quote action. Any exception is logged and swallowed, which can
 * leave the carts partly filled.
 */
using Caliburn.Micro;
using EvbeVo.v2.Client.BusinessLogic;
using EvbeVo.v2.Client.BusinessLogic.Interfaces;
using EvbeVo.v2.Client.Domain.Entities;
using EvbeVo.v2.Client.Domain.Services.Helpers;
using EvbeVo.v2.Client.Domain.Services.Interfaces;
using EvbeVo.v2.Client.Extensions.Collections;
using EvbeVo.v2.Shared.Common;
using DynamicData;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace EvbeVo.v2.Client.ViewModels.KeuringsResultaat
{
    public partial class KeuringsResultaatViewModel : CYSANOScreen
    {
        public async Task LoadShoppingCarts()
        {
            try
            {
                // If any of the three is null, neither cart is cleared or reloaded, so the earlier
                // contents stay.
                if (CurrentKeuringsResultaat != null && VervangenShoppingCartViewModel != null && AdviesShoppingCartViewModel != null)
                {
                    // Caliburn.Micro's ConductWith ties the child screen's activation and
                    // deactivation to this view model.
                    VervangenShoppingCartViewModel.ConductWith(this);

                    // Clearing first keeps a reload from duplicating lines, and the cart shows
                    // empty while the lookup is awaited.
                    VervangenShoppingCartViewModel.ShoppingCart.Clear();
                    List<KeuringsResultaatVervangenOnderdeel> replacedParts = await mArticleService.GetReplacedPartsByInspectionIdOrServiceOrderId(CurrentKeuringsResultaat.KeuringsResultaatId, CurrentKeuringsResultaat.ServiceOrderId);
                    // Only parts with an ArtikelId get article details; every replaced part is
                    // added, including those without article details.
                    if (replacedParts != null && replacedParts.Any())
                    {
                        // Three parts, two of them with an ArtikelId, give one article query for
                        // those two ids.
                        List<Guid> articleIds = replacedParts.Where(x => x.ArtikelId.HasValue).Select(x => x.ArtikelId.Value).ToList();
                        var articles = await mArticleService.GetAllAsync(x => articleIds.Contains(x.ArtikelId));

                        replacedParts.ForEach((x) =>
                        {
                            // A part whose article is not found keeps its own number and
                            // description.
                            var article = articles.FirstOrDefault(y => y.ArtikelId == x.ArtikelId);
                            if (article != null)
                            {
                                x.Artikelnummer = article.Nummer;
                                x.Omschrijving = article.Omschrijving;
                            }
                        });

                        // Parts are added in the order the service returned them.
                        VervangenShoppingCartViewModel.ShoppingCart?.AddRange(replacedParts);
                    }

                    // Only requests whose KrId equals the current inspection result id and whose
                    // TypeId is 45 are loaded.
                    var parts = await DataService.GetAsyncObservableCollection<PartsRequest>(x => x.KrId == CurrentKeuringsResultaat.KeuringsResultaatId && x.TypeId == 45);

                    AdviesShoppingCartViewModel.ConductWith(this);
                    AdviesShoppingCartViewModel.ShoppingCart.Clear();
                    if (parts != null)
                    {
                        foreach (var part in parts)
                        {
                            // The article is fetched per part, one call each; a missing article
                            // leaves the description empty.
                            var article = await DataService.Get<StamtabelArtikelen>(part.ArtikelId);
                            var sc = new KeuringsResultaatVervangenOnderdeel
                            {
                                Omschrijving = !Globals.UseThirdLanguage ? article?.Omschrijving : article?.ThirdLanguageDescription,
                                ArtikelId = part.ArtikelId,
                                Artikelnummer = part.ArtNummer,
                                Datum = part.Datum,
                            };

                            if (part.KrId.HasValue)
                                sc.KeuringsResultaatId = part.KrId.Value;
                            sc.ServiceOrderId = part.SoId;
                            // A request with no quantity counts as one item.
                            sc.Aantal = part.ArtAantal ?? 1;
                            sc.VervangenOnderdeelId = part.Id;
                            sc.Artikel = article;
                            AdviesShoppingCartViewModel.ShoppingCart.Add(sc);
                        }
                        // The source requests are kept next to the built lines. The as-cast yields
                        // null if the collection is another type, and then the check below is
                        // false.
                        AdviesShoppingCartViewModel.ShoppingCartParts = parts as AsyncObservableCollection<PartsRequest>;

                        if (AdviesShoppingCartViewModel.ShoppingCartParts?.Any() ?? false)
                        {
                            // An action the user already chose, other than "none", is kept. If the
                            // list has no quote action, FirstOrDefault sets the selection to null.
                            if (SelectedVervolgActie == null || SelectedVervolgActie.VervolgAktieId == Constantes.VERVOLGAKTIE_GEEN)
                                SelectedVervolgActie = VervolgAktieList.FirstOrDefault(c => c.VervolgAktieId == Constantes.VERVOLGAKTIE_OFFERTE);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The error is not rethrown, so awaiting callers see normal completion.
                Logger.WriteError(ex, "LoadShoppingCart");
            }
        }
    }
}

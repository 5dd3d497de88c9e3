/*
 * Builds and manages the material lines of a service order, both replaced-part lines
 * (KeuringsResultaatVervangenOnderdeel) and parts requests, starting from articles
 * (StamtabelArtikelen) read through the inherited generic data service. Adding an article creates
 * a main line, can create extra lines for articles whose Productline matches a code derived from
 * the customer's type, and creates one line per component of a composed article, with quantities
 * scaled by the requested amount. The customer-type code is found by reading the relation, then
 * its Keuzelijst entry in group Type_klanten, then the entry with the same Snelcode in group
 * ProductCodes. Other methods read lines back per inspection result or service order, turn parts
 * requests into cart lines, look up article characteristics from a scanned number, and pass
 * create, update and delete calls to the injected services.
 */
namespace EvbeVo.v2.Client.Domain.Services;

using EvbeVo.v2.Client.Interfaces.MobileService;
using Data.Extensions;
using Entities;
using Enumerators;
using Interfaces;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

/// <summary>
/// The Article service.
/// </summary>
public class ArticleService : GenericDataService<StamtabelArtikelen>, IArticleService
{
    /// <summary>
    /// Per-entity data services; articles themselves go through the inherited GetAsync and
    /// GetAllAsync, while these cover composed-product links, replaced-part lines, parts requests,
    /// relations, choice lists, article characteristics, settings and service orders.
    /// </summary>
    private readonly IGenericDataService<ArtikelSamenGesteldProduct> _composedProductService;
    private readonly IGenericDataService<KeuringsResultaatVervangenOnderdeel> _inspectionResultReplacedPartsService;
    private readonly IGenericDataService<PartsRequest> _partsRequestService;
    private readonly IGenericDataService<Relatie> _relationService;
    private readonly IGenericDataService<Keuzelijst> mKeuzelijstService;
    private readonly IGenericDataService<StamtabelArtikelPerSoortCategorie> mArtikelKenmerkService;
    private readonly IPdaSettingsService mPdaSettingsService;
    private readonly IServiceOrderService mServiceOrderService;

    /// <summary>
    /// The mobile client and activity tracker go to the base class; every other dependency is only
    /// stored for use by the methods below.
    /// </summary>
    public ArticleService(
        IPdaMobileServiceClient mobileServiceClient,
        IActivityTracker activityTracker,
        IGenericDataService<ArtikelSamenGesteldProduct> composedProductService,
        IGenericDataService<KeuringsResultaatVervangenOnderdeel> inspectionResultReplacedPartsService,
        IGenericDataService<PartsRequest> partsRequestService,
        IGenericDataService<Relatie> relationService,
        IGenericDataService<Keuzelijst> keuzelijstService,
        IGenericDataService<StamtabelArtikelPerSoortCategorie> artikelKenmerkService,
        IPdaSettingsService pdaSettingsService,
        IServiceOrderService serviceOrderService)
        : base(mobileServiceClient, activityTracker) {
        _composedProductService = composedProductService;
        _inspectionResultReplacedPartsService = inspectionResultReplacedPartsService;
        _partsRequestService = partsRequestService;
        _relationService = relationService;
        mKeuzelijstService = keuzelijstService;
        mArtikelKenmerkService = artikelKenmerkService;
        mPdaSettingsService = pdaSettingsService;
        mServiceOrderService = serviceOrderService;
    }

    /// <summary>
    /// Adds an article to the cart of a (sub)order as replaced-part lines not tied to an inspection
    /// result (KeuringsResultaatId becomes Guid.Empty). When a customer-type product code applies,
    /// lines already on the order with the same discount are merged by raising their quantity
    /// instead of being duplicated.
    /// </summary>
    public async Task AddArticleToSubOrderShoppingCart(StamtabelArtikelen article, Guid serviceOrderId, Guid? warehouseId, Guid engineerId, decimal amount = 1, decimal discount = 0, decimal? price = null,
        Guid? relationId = null) {
        // Articles explicitly marked as non-contract add nothing; a null article does not stop
        // here.
        if (article?.IsContractArticle == false) {
            return;
        }

        // Stays null unless the relation has a KlantType that maps through the choice lists to a
        // ProductCodes entry.
        short? codeSubArticles = null;
        if (relationId.HasValue) {
            var relationWithKlantType = await _relationService.GetAsync(x => x.RelatieId == relationId);
            if (relationWithKlantType?.KlantType != null) {
                var typeCustomer = await mKeuzelijstService.GetAsync(x => x.LijstId == relationWithKlantType.KlantType && x.GroepId == (short)Lists.Type_klanten);
                codeSubArticles = (await mKeuzelijstService.GetAsync(x => x.Snelcode == typeCustomer.Snelcode && x.GroepId == (short)Lists.ProductCodes))?.LijstId;
            }
        }

        var addArticle = true;
        if (codeSubArticles.HasValue) {
            var articlesWithSubCode = await GetAllAsync(x => x.Productline == codeSubArticles);
            var articleIds = articlesWithSubCode.Select(x => x.ArtikelId).ToList();
            // Existing lines must match the order, the exact discount and either one of the
            // sub-code articles or the article being added; a line with a different discount is
            // not merged.
            var existing = await _inspectionResultReplacedPartsService.GetAllAsync(x => x.ArtikelId.HasValue && (articleIds.Contains(x.ArtikelId.Value) || x.ArtikelId == article.ArtikelId) && x.ServiceOrderId == serviceOrderId && x.Kortingspercentage == discount);

            // Sub-code articles that have no matching line yet get new lines, each expanded by
            // GetArticleAsReplacedParts into its main line plus any composed parts.
            foreach (var articleWithSubCode in articlesWithSubCode.Where(x => !existing.Select(q => q.ArtikelId).Contains(x.ArtikelId))) {
                foreach (var replacedPart in await GetArticleAsReplacedParts(articleWithSubCode, warehouseId, serviceOrderId, Guid.Empty, engineerId, amount, discount, price)) {
                    await _inspectionResultReplacedPartsService.CreateAsync(replacedPart);
                }
            }

            // Example: an existing line with Aantal 2 and amount 3 becomes Aantal 5.
            foreach (var line in existing) {
                line.Aantal += amount;
                await _inspectionResultReplacedPartsService.UpdateAsync(line);
            }

            // If the article itself already had a line, its quantity was raised above, so no
            // second line is created for it.
            addArticle = !existing.Any(x => x.ArtikelId == article.ArtikelId);
        }

        if (!addArticle) {
            return;
        }

        foreach (var replacedPart in await GetArticleAsReplacedParts(article, warehouseId, serviceOrderId, Guid.Empty, engineerId, amount, discount, price)) {
            await _inspectionResultReplacedPartsService.CreateAsync(replacedPart);
        }
    }

    /// <summary>
    /// Returns unsaved lines for one article: the main line first, then, under the customization
    /// flag, the customer-type sub-lines, then one line per component of every article in that list
    /// that is a composed product.
    /// </summary>
    public async Task<List<KeuringsResultaatVervangenOnderdeel>> GetArticleAsReplacedParts(StamtabelArtikelen articleToAdd, Guid? warehouseId, Guid serviceOrderId, Guid? inspectionResultId, Guid engineerId, decimal amount = 1, decimal discount = 0, decimal? price = null, int? vervolgActieId = null) {
        var replacedParts = new List<KeuringsResultaatVervangenOnderdeel>();
        replacedParts.Add(GetReplacedPart(Guid.NewGuid(), articleToAdd, warehouseId, serviceOrderId, inspectionResultId, engineerId, amount, discount, price, vervolgActieId));

        // Customer-type sub-lines are added only under IsTorvirixBE. The relation is taken from the
        // service order, so an unknown order yields no sub-lines.
        if (CustomizationsService.IsTorvirixBE) {
            var serviceOrder = await mServiceOrderService.GetAsync(x => x.ServiceOrderId == serviceOrderId);

            replacedParts.AddRange(await GetReplacedPartSubItems(articleToAdd, serviceOrderId, warehouseId, inspectionResultId, engineerId, amount, discount, serviceOrder?.RelatieId));
        }

        // Component lookup covers the sub-lines as well as the main article, so composed
        // sub-articles also expand.
        var articleIdsForComposedParts = replacedParts.Where(x => x.ArtikelId.HasValue).Select(x => x.ArtikelId)
            .ToList(); 

        // If no composed-product links exist, the list is returned as built so far.
        var composedParts = await _composedProductService.GetAllAsync(q => articleIdsForComposedParts.Contains(q.ParentArtikelId));

        if (!composedParts.Any()) {
            return replacedParts;
        }
            
        // All component articles are loaded in one query; links whose article is missing are
        // skipped in the loop below.
        var articleIds = composedParts.Select(x => x.ArtikelId).ToList();
        var articles = await GetAllAsync(x => articleIds.Contains(x.ArtikelId));
        
        foreach (var composedPart in composedParts) {
            var article = articles.FirstOrDefault(q => q.ArtikelId == composedPart.ArtikelId);

            if (article != null) {
                var id = Guid.NewGuid();
                replacedParts.Add(new KeuringsResultaatVervangenOnderdeel {
                    Id = id.ToString(),
                    VervangenOnderdeelId = id,
                    Aantal = (composedPart.Aantal * amount) ?? amount,
                    Artikelnummer = article.Nummer, ArtikelId = article.ArtikelId, Omschrijving = article.Omschrijving, Verkoopprijs = article.Verkoop, KeuringsResultaatId = inspectionResultId ?? Guid.Empty, ServiceOrderId = serviceOrderId, Datum = DateTime.Now, MonteurId = engineerId, MagazijnId = warehouseId, Kortingspercentage = discount, AddbyBomListAction = false,
                    Artikel = article
                });
            }
        }

        return replacedParts;
    }

    /// <summary>
    /// Builds one unsaved line; Id and VervangenOnderdeelId share the same Guid, the price falls
    /// back to the article's Verkoop, and a missing inspection result becomes Guid.Empty.
    /// </summary>
    private KeuringsResultaatVervangenOnderdeel GetReplacedPart(Guid id, StamtabelArtikelen articleToAdd, Guid? warehouseId, Guid serviceOrderId, Guid? inspectionResultId, Guid engineerId, decimal amount = 1, decimal discount = 0, decimal? price = null, int? vervolgActieId = null) =>
        new KeuringsResultaatVervangenOnderdeel {
            Id = id.ToString(), VervangenOnderdeelId = id, Aantal = amount, Artikelnummer = articleToAdd.Nummer, ArtikelId = articleToAdd.ArtikelId, Omschrijving = articleToAdd.Omschrijving, Verkoopprijs = price ?? articleToAdd.Verkoop, KeuringsResultaatId = inspectionResultId ?? Guid.Empty,
            ServiceOrderId = serviceOrderId, Datum = DateTime.Now, MonteurId = engineerId, MagazijnId = warehouseId, Kortingspercentage = discount, AddbyBomListAction = false, Artikel = articleToAdd, VervolgActieId = vervolgActieId
        };

    /// <summary>
    /// Returns customer-type sub-lines only when the setting configCreateDeliveryOrderOnNewDelivery
    /// parses as true; a missing or unparsable setting gives an empty list.
    /// </summary>
    public async Task<List<KeuringsResultaatVervangenOnderdeel>> GetReplacedPartSubItems(StamtabelArtikelen articleToAdd, Guid? warehouseId, Guid serviceOrderId, Guid? inspectionResultId, Guid engineerId, decimal amount = 1, decimal discount = 0) {
        var configCreateDeliveryOrderOnNewDelivery = await mPdaSettingsService.GetSetting("configCreateDeliveryOrderOnNewDelivery");

        if (bool.TryParse(configCreateDeliveryOrderOnNewDelivery?.Value, out var value) && value) {
            var serviceOrder = await mServiceOrderService.GetAsync(x => x.ServiceOrderId == serviceOrderId);

            // The relation is taken from the service order; an unknown order passes null and so
            // yields no sub-lines.
            return await GetReplacedPartSubItems(articleToAdd, serviceOrderId, warehouseId, inspectionResultId, engineerId, amount, discount, serviceOrder?.RelatieId);
        }

        return new List<KeuringsResultaatVervangenOnderdeel>(0);
    }

    /// <summary>
    /// Resolves the customer-type product code for the relation and returns one line per article
    /// whose Productline equals it, each with the given amount and discount and the article's own
    /// price.
    /// </summary>
    private async Task<List<KeuringsResultaatVervangenOnderdeel>> GetReplacedPartSubItems(StamtabelArtikelen article, Guid serviceOrderId, Guid? warehouseId, Guid? inspectionResultId, Guid engineerId,
        decimal amount = 1, decimal discount = 0, Guid? relationId = null) {
        var replacedParts = new List<KeuringsResultaatVervangenOnderdeel>();

        // Same rule as in AddArticleToSubOrderShoppingCart: only an article explicitly marked as
        // non-contract returns the empty list.
        if (article?.IsContractArticle == false) {
            return replacedParts;
        }

        short? codeSubArticles = null;
        if (relationId.HasValue) {
            var relation = await _relationService.GetAsync(x => x.RelatieId == relationId);
            if (relation?.KlantType != null) {
                var typeCustomer = await mKeuzelijstService.GetAsync(x => x.LijstId == relation.KlantType && x.GroepId == (short)Lists.Type_klanten);
                codeSubArticles = (await mKeuzelijstService.GetAsync(x => x.Snelcode == typeCustomer.Snelcode && x.GroepId == (short)Lists.ProductCodes))?.LijstId;
            }
        }

        if (codeSubArticles.HasValue) {
            var articlesWithSubCode = await GetAllAsync(x => x.Productline == codeSubArticles);

            foreach (var articleWithSubCode in articlesWithSubCode) {
                replacedParts.Add(GetReplacedPart(Guid.NewGuid(), articleWithSubCode, warehouseId, serviceOrderId, inspectionResultId, engineerId, amount, discount));
            }
        }

        return replacedParts;
    }

    /// <summary>
    /// Builds unsaved parts requests: one for the article and one per component of a composed
    /// article, all sharing the order, object, relation, inspection result, engineer and discount.
    /// Unlike GetArticleAsReplacedParts, only the article's direct components are expanded and no
    /// customer-type lines are added.
    /// </summary>
    public async Task<List<PartsRequest>> AddArticleToPartsRequest(StamtabelArtikelen articleToAdd, Guid engineerId, Guid? warehouseId, Guid serviceOrderId, Guid? inspectionResultId, Guid? relationId, Guid? inspectionObjectId, decimal amount = 1, decimal discount = 0) {
        var requestId = Guid.NewGuid();
        var partsRequests = new List<PartsRequest> {
            new PartsRequest {
                // Id and EFId carry the same Guid, once as Guid and once as text.
                Id = requestId, EFId = requestId.ToString(), SoId = serviceOrderId, KoId = inspectionObjectId, RelatieId = relationId, KrId = inspectionResultId, Datum = DateTime.Now, MonteurId = engineerId,
                ArtikelId = articleToAdd.ArtikelId, ArtNummer = articleToAdd.Nummer, ArtAantal = amount, TypeId = 45, Korting = discount
            }
        };

        // Only links whose parent is the added article are read here; components of components are
        // not expanded.
        var composedParts = await _composedProductService.GetAllAsync(q => q.ParentArtikelId == articleToAdd.ArtikelId);

        if (!composedParts.Any()) {
            return partsRequests;
        }

        var articleIds = composedParts.Select(x => x.ArtikelId).ToList();
        var articles = await GetAllAsync(x => articleIds.Contains(x.ArtikelId));

        foreach (var composedPart in composedParts) {
            var article = articles.FirstOrDefault(q => q.ArtikelId == composedPart.ArtikelId);

            if (article != null) {
                var id = Guid.NewGuid();
                partsRequests.Add(new PartsRequest {
                    Id = id, EFId = id.ToString(), SoId = serviceOrderId, KoId = inspectionObjectId, RelatieId = relationId, KrId = inspectionResultId, Datum = DateTime.Now, MonteurId = engineerId,
                    ArtikelId = article.ArtikelId, ArtNummer = article.Nummer, ArtAantal = (composedPart.Aantal * amount) ?? amount, TypeId = 45, Korting = discount
                });
            }
        }

        return partsRequests;
    }

    /// <summary>
    /// An inspection result id takes precedence; otherwise the service order decides which lines
    /// are returned, and with neither id the result is empty. Each line comes with its Artikel
    /// loaded.
    /// </summary>
    public async Task<List<KeuringsResultaatVervangenOnderdeel>> GetReplacedPartsByInspectionIdOrServiceOrderId(Guid? inspectionResultId, Guid? serviceOrderId) {
        if (inspectionResultId.HasValue) {
            return await _inspectionResultReplacedPartsService.GetAllAsync(x => x.KeuringsResultaatId == inspectionResultId, i => i.Artikel);
        }

        if (serviceOrderId.HasValue) {
            var subOrder = await mServiceOrderService.GetAsync(x => x.ServiceOrderId == serviceOrderId);
            // A main order, or an order that is not found, returns only lines not tied to an
            // inspection result.
            if (subOrder?.MoederServiceOrderId == null) {
                return await _inspectionResultReplacedPartsService.GetAllAsync(x => x.ServiceOrderId == serviceOrderId && x.KeuringsResultaatId == Guid.Empty, i => i.Artikel);
            }

            // A sub-order also returns lines whose inspection result has status Current or Done.
            return await _inspectionResultReplacedPartsService.GetAllAsync(x => x.ServiceOrderId == serviceOrderId && (x.KeuringsResultaatId == Guid.Empty || x.InspectionResult.StatusId == (int)Statuses.Current || x.InspectionResult.StatusId == (int)Statuses.Done), i => i.Artikel);
        }

        return new List<KeuringsResultaatVervangenOnderdeel>();
    }

    /// <summary>
    /// Returns the parts requests for an inspection result, or else for a service order, paired
    /// with cart lines built from them; with neither id both lists are empty.
    /// </summary>
    public async Task<Tuple<List<KeuringsResultaatVervangenOnderdeel>, List<PartsRequest>>> GetPartsRequestForShoppingCartByInspectionIdOrServiceOrderId(Guid? inspectionResultId, Guid? serviceOrderId) {
        if (inspectionResultId == null && serviceOrderId == null) {
            return new Tuple<List<KeuringsResultaatVervangenOnderdeel>, List<PartsRequest>>(new List<KeuringsResultaatVervangenOnderdeel>(), new List<PartsRequest>());
        }

        var parts = inspectionResultId.HasValue
            ? await _partsRequestService.GetAllAsync(q => q.KrId == inspectionResultId, i => i.Article)
            : await _partsRequestService.GetAllAsync(q => q.SoId == serviceOrderId, i => i.Article);

        var replacedParts = new List<KeuringsResultaatVervangenOnderdeel>();

        // Requests without an ArtikelId stay in the returned request list but get no cart line.
        var articleIds = parts.Where(x => x.ArtikelId.HasValue).Select(x => x.ArtikelId.Value)
            .ToList();

        var articles = await GetAllAsync(x => articleIds.Contains(x.ArtikelId));

        // The built lines are not stored; VervangenOnderdeelId reuses the request Id, and Id is
        // left unset.
        foreach (var part in parts.Where(x => x.ArtikelId.HasValue)) {
            var article = articles.FirstOrDefault(q => q.ArtikelId == part.ArtikelId);
            replacedParts.Add(new KeuringsResultaatVervangenOnderdeel {
                Omschrijving = article?.Omschrijving,
                ArtikelId = part.ArtikelId,
                Artikelnummer = part.ArtNummer,
                Datum = part.Datum,
                Artikel = article,
                KeuringsResultaatId = part.KrId ?? default(Guid),
                ServiceOrderId = part.SoId,
                Aantal = part.ArtAantal ?? 1,
                VervangenOnderdeelId = part.Id
            });
        }

        return new Tuple<List<KeuringsResultaatVervangenOnderdeel>, List<PartsRequest>>(replacedParts, parts);
    }

    /// <summary>
    /// Finds the characteristics row for a scanned article number, or null when no article matches.
    /// </summary>
    public async Task<StamtabelArtikelPerSoortCategorie> GetCharacteristicsForArticleNumber(string articleNumber) {
        var configRemoveLastDigitFromBarcodeScan = await mPdaSettingsService.GetSetting("configRemoveLastDigitFromBarcodeScan");
        // Only a setting value that parses as true enables trimming.
        var removeLastDigit = bool.TryParse(configRemoveLastDigitFromBarcodeScan?.Value, out var configValue) && configValue;
        var number = articleNumber;

        if (removeLastDigit) {
            // When trimming is on, the number must not be empty. Example: "0012345" becomes
            // "001234".
            number = articleNumber.Remove(articleNumber.Length - 1, 1);
        }

        var article = await GetAsync(x => x.Nummer == number);

        if (article == null) {
            // retry
            if (number.StartsWith("0")) {
                article = await GetAsync(x => x.Nummer == number.TrimStart('0'));

                if (article == null) {
                    return null; /* Cant find, exit */
                }
            } else {
                return null; /* Cant find, exit */
            }
        }

        return await mArtikelKenmerkService.GetAsync(x => x.ArtikelId == article.ArtikelId);
    }

    public Task CreatePartsRequest(PartsRequest newItem) {
        return _partsRequestService.CreateAsync(newItem);
    }

    public Task CreateReplacedPart(KeuringsResultaatVervangenOnderdeel newItem) {
        return _inspectionResultReplacedPartsService.CreateAsync(newItem);
    }

    /// <summary>
    /// Deletes by key, so only the Id of the passed request is used.
    /// </summary>
    public Task DeletePartsRequest(PartsRequest item) {
        return _partsRequestService.DeleteAsync(x => x.Id == item.Id);
    }

    /// <summary>
    /// Deletes by VervangenOnderdeelId; other fields of the passed line are not compared.
    /// </summary>
    public Task DeleteReplacedPart(KeuringsResultaatVervangenOnderdeel item) {
        return _inspectionResultReplacedPartsService.DeleteAsync(x => x.VervangenOnderdeelId == item.VervangenOnderdeelId);
    }

    public Task UpdatePartsRequest(PartsRequest item) {
        return _partsRequestService.UpdateAsync(item);
    }

    public Task UpdateReplacedPart(KeuringsResultaatVervangenOnderdeel item) {
        return _inspectionResultReplacedPartsService.UpdateAsync(item);
    }
}

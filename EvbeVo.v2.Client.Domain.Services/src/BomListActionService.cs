/*
 * Picks a bill-of-materials profile for an inspection object by matching its category, soort,
 * merk, type and characteristic values, and expands that profile into article rows that each carry
 * trigger conditions. It then adds replaced-part records to an inspection result for every row
 * whose trigger matches the result. GetBomProfileIdAsync feeds ListItemActionsAsync, and both
 * AddListActionsAsync and AlterCharacteristicsBasedOnArticle build on that list. Parts created
 * here get AddbyBomListAction = true, so later runs can recognise them and keep, skip or delete
 * them; parts without that flag are never deleted here and stop the same article from being added.
 * Under the IsTorvirixBE customization, a hash of the result is stored after each run, and the
 * next call returns early while the result is unchanged.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using EvbeVo.v2.Client.BusinessLogic.Interfaces;
using EvbeVo.v2.Client.Domain.Entities;
using EvbeVo.v2.Client.Domain.Services.Interfaces;
using EvbeVo.v2.Client.Extensions.Helper;
using Caliburn.Micro;
using System;
using Microsoft.EntityFrameworkCore.Infrastructure;

namespace EvbeVo.v2.Client.Domain.Services
{
    /// <summary>
    /// All state is the injected data services, so one instance can serve any number of inspection
    /// objects and results; nothing is cached between calls.
    /// </summary>
    public class BomListActionService : IBomListActionService
    {
        /// <summary>
        /// Each generic service queries or writes one entity type; the replaced-parts service is
        /// the only one that gets both created and deleted records.
        /// </summary>
        private readonly IGenericDataService<StamtabelKeuringsObjectKenmerk> mRootTableService;
        private readonly IGenericDataService<BomKenmerk> mBomCharacteristicService;
        private readonly IGenericDataService<BomItemList> mBomItemListService;
        private readonly IGenericDataService<BomItemListAction> mBomItemListActionService;
        private readonly IGenericDataService<StamtabelArtikelen> mRootArticleService;
        private readonly IGenericDataService<KeuringsResultaatVervangenOnderdeel> mReplacedPartsService;
        private readonly IGenericDataService<StamtabelArtikelPerSoortCategorie> mArtikelKenmerkService;
        private readonly IGenericDataService<KeuringsObject> mInspectionObjectService;
        private readonly IArticleService mArticleService;
        private readonly ICustomizationsService mCustomizationService;
        private readonly IGenericDataService<KeuringsResultaat> mInspectionResultService;

        public BomListActionService(IGenericDataService<StamtabelKeuringsObjectKenmerk> rootTableService,
            IGenericDataService<BomKenmerk> bomCharacteristicService,
            IGenericDataService<BomItemList> bomItemListService,
            IGenericDataService<BomItemListAction> bomItemListActionService,
            IGenericDataService<StamtabelArtikelen> rootArticleService,
            IGenericDataService<KeuringsResultaatVervangenOnderdeel> replacedPartsService,
            IArticleService articleService,
            ICustomizationsService customizationsService,
            IGenericDataService<StamtabelArtikelPerSoortCategorie> artikelKenmerkService,
            IGenericDataService<KeuringsObject> inspectionObjectService,
            IGenericDataService<KeuringsResultaat> inspectionResultService)
        {
            mRootTableService = rootTableService;
            mBomCharacteristicService = bomCharacteristicService;
            mBomItemListService = bomItemListService;
            mBomItemListActionService = bomItemListActionService;
            mRootArticleService = rootArticleService;
            mReplacedPartsService = replacedPartsService;
            mArticleService = articleService;
            mCustomizationService = customizationsService;
            mArtikelKenmerkService = artikelKenmerkService;
            mInspectionObjectService = inspectionObjectService;
            mInspectionResultService = inspectionResultService;
        }

        /// <summary>
        /// Builds the profile rows for the old object and finds the article of the first row whose
        /// status id is 40 or 41. It then copies category, soort, merk and type from that article's
        /// first mapping with a non-null Type onto the new object and saves it. Returns true only
        /// when that update ran; it returns false when no row has those statuses or the article has
        /// no such mapping.
        /// </summary>
        public async Task<bool> AlterCharacteristicsBasedOnArticle(KeuringsObject oldInspectionObject, KeuringsObject newInspectionObject)
        {
            // Guid.Empty is the "no article found" marker checked below.
            var currentArticleId = Guid.Empty;

            var listActions = await ListItemActionsAsync(oldInspectionObject);

            foreach (var listActionItem in listActions)
            {
                // The first qualifying row wins because of the break, so row order from
                // ListItemActionsAsync decides which article is used.
                if (listActionItem.KeuringsStatusId == 40 || listActionItem.KeuringsStatusId == 41)
                {
                    currentArticleId = listActionItem.ArtikelId;
                    break;
                }
            }

            if (!currentArticleId.Equals(Guid.Empty))
            {
                // All mappings for the article are loaded, and the non-null Type filter is then
                // applied in memory.
                var artikelKenmerk = (await mArtikelKenmerkService.GetAllAsync(x => 
                        x.ArtikelId == currentArticleId))
                    .FirstOrDefault(x => x.Type != null);

                if (artikelKenmerk != null)
                {
                    newInspectionObject.Categorieid = artikelKenmerk.CategorieId;
                    newInspectionObject.Soortid = artikelKenmerk.SoortId;
                    newInspectionObject.Merkid = artikelKenmerk.Merk;
                    newInspectionObject.Typeid = artikelKenmerk.Type;

                    await mInspectionObjectService.UpdateAsync(newInspectionObject);

                    return true;
                }
            }

            return false;
        }

        // HELPER CLASS
        class BomListActionItem
        {
            /// <summary>
            /// Each instance is one profile item joined with its article and one of its actions;
            /// the nullable fields are the triggers AddListActionsAsync tests, and a null trigger
            /// never fires.
            /// </summary>
            public BomListActionItem() { }

            public Guid ArtikelId { get; set; }

            public string? Artikelnummer { get; set; }

            public string? Artikelomschrijving { get; set; }

            /// <summary>
            /// Verkoopprijs and Aantal are compared against existing parts to decide which earlier
            /// added parts are kept.
            /// </summary>
            public decimal Verkoopprijs { get; set; }

            public decimal Aantal { get; set; }

            /// <summary>
            /// Only values greater than zero count as a trigger when compared with the result's
            /// status.
            /// </summary>
            public int? KeuringsStatusId { get; set; }

            public int? TypeKeuringId { get; set; }

            public Guid? VervolgActieId { get; set; }

            public Guid? ExtraHandelingId { get; set; }

            /// <summary>
            /// True makes the row be added unconditionally, before any other trigger is checked.
            /// </summary>
            public bool? StandaardToevoegen { get; set; }
        }

        // PUBLIC METHODS
        public async Task<bool> AddListActionsAsync(KeuringsResultaat inspectionResult, 
            List<Guid> additionalActionIds, KeuringsObject currentObject, 
            Guid? warehouseId, bool deleteCurrentArticles, Guid engineerId)
        {
            // Adds the profile's articles as parts of the result and can first remove earlier
            // added parts, keeping those listed in currentArticles. Always returns true once it
            // finishes, including on the early exits; failures in single adds are logged by
            // AddArticleAsync and do not stop the loop.
            var listActions = await ListItemActionsAsync(currentObject);

            // With no profile rows the method returns before any deletion, so earlier added parts
            // stay even when deleteCurrentArticles is true.
            if (listActions == null || !listActions.Any())
                return true;

            // we need to create a hash to pick up the change, if there is a change in the chcek then pass though the rest?

            if (CustomizationsService.IsTorvirixBE)
            {
                // The incoming result is hashed and compared case-insensitively with the hash
                // stored by the previous run; a match means nothing changed, so no parts are
                // touched.
                var inspectionResultHash = EntityExtensions.CreateHash(inspectionResult);

                Console.WriteLine(
                    $"Comparing: Current: {inspectionResult.ChangeHash}, Updated: {inspectionResultHash}");

                if (inspectionResult != null && 
                    !string.IsNullOrWhiteSpace(inspectionResult.ChangeHash) &&
                    inspectionResult.ChangeHash.Equals(inspectionResultHash, StringComparison.InvariantCultureIgnoreCase))
                {
                    // Identical hashes
                    Console.WriteLine("Comparison success");

                    return true;
                }
            }

            // Fire immediate add, based on gelden / waarborg status
            if (inspectionResult?.StatusId == 40 ||
                inspectionResult?.StatusId == 41)
            {
                if (CustomizationsService.IsTorvirixBE)
                {
                    // For status 40 or 41 under this customization, the article mapped to the
                    // object's exact category, soort, merk and type is looked up. If it is an end
                    // product, a row with quantity 1 and StandaardToevoegen = true is appended so
                    // the loop below adds it unless it is already kept.
                    var stamtabelArtikelPerSoortCategory =
                             await mArtikelKenmerkService.GetAsync(x =>
                                 x.CategorieId == currentObject.Categorieid &&
                                 x.SoortId == currentObject.Soortid &&
                                 x.Merk == currentObject.Merkid &&
                                 x.Type == currentObject.Typeid);

                    if (stamtabelArtikelPerSoortCategory?.ArtikelId != null)
                    {
                        var bomArticle = await mArticleService.GetAsync(x => x.IsEndProduct && x.ArtikelId == stamtabelArtikelPerSoortCategory.ArtikelId);

                        if (bomArticle != null)
                        {
                            listActions.Add(new BomListActionItem
                            {
                                Aantal = decimal.One,
                                ArtikelId = stamtabelArtikelPerSoortCategory.ArtikelId,
                                Artikelnummer = bomArticle.Nummer,
                                Artikelomschrijving = bomArticle.Omschrijving,
                                KeuringsStatusId = inspectionResult.StatusId,
                                Verkoopprijs = bomArticle.Verkoop ?? default,
                                StandaardToevoegen = true
                            });
                        }
                    }
                }
            }

            // The Artikel navigation is loaded because the contract-article, product-line and
            // list-price checks below read it.
            var replacedParts = await mReplacedPartsService.GetAllAsync(x => 
                    x.KeuringsResultaatId == inspectionResult.KeuringsResultaatId, i => i.Artikel);

            // Added parts that differ from a profile row for the same article in quantity or
            // price, or that have a discount above zero, are kept. Example: a row for article A
            // with quantity 2 and a part for A with quantity 3 is kept; the same part with
            // quantity 2, equal price and no discount is not kept, so it can be deleted and added
            // again. The query is deferred and is evaluated again on each use.
            var currentReplacedParts = replacedParts
                .Where(x => x.ArtikelId != null &&
                            (listActions.Any(q => (q.Aantal != x.Aantal || q.Verkoopprijs != x.Verkoopprijs) &&
                                                  q.ArtikelId == x.ArtikelId) ||
                             x.Kortingspercentage > 0) &&
                            x.AddbyBomListAction == true);

            // Item1 stops the article from being added again in the loop, and Item2 protects the
            // part record from deletion.
            var currentArticles = currentReplacedParts.Select(x => Tuple.Create(x.ArtikelId.Value, x.VervangenOnderdeelId)).ToList();
                
            if (CustomizationsService.IsTorvirixBE)
            {
                // Once any kept part is a contract article, every non-contract part with a product
                // line is kept too, whether or not it was added here.
                if (currentReplacedParts.Any(x => x.Artikel?.IsContractArticle ?? false))
                {
                    currentArticles.AddRange(replacedParts.Where(x => x.Artikel?.IsContractArticle == false && x.Artikel?.Productline != null)
                            .Select(x => Tuple.Create(x.ArtikelId.Value, x.VervangenOnderdeelId)));
                }

                // Without a kept contract article, a single added product-line part priced
                // differently from its article's Verkoop makes the code keep all added
                // contract-article parts and all such price-differing parts.
                if (currentReplacedParts.Count(x => x.Artikel?.IsContractArticle ?? false) == 0)
                {
                    // check if we must take everything into account
                    if (replacedParts.Any(x => x.Artikel?.Productline != null && x.AddbyBomListAction == true &&
                                               x.Verkoopprijs != x.Artikel?.Verkoop))
                    {
                        currentArticles.AddRange(replacedParts.Where(x => x.AddbyBomListAction == true &&
                                                                          ((x.Artikel?.IsContractArticle ?? false) ||
                                                                           (x.Artikel?.Productline != null && x.Verkoopprijs != x.Artikel?.Verkoop)))
                            .Select(x=> Tuple.Create(x.ArtikelId.Value, x.VervangenOnderdeelId)));
                    }
                }
            }
            
            // FIRST DELETE CURRENT PART LIST
            if (deleteCurrentArticles)
            {
                // Removes this result's added parts except the kept ones; an empty keep list
                // removes all of them.
                await DeleteIfAddByBomList(inspectionResult.KeuringsResultaatId, currentArticles.Select(x=>x.Item2).ToList());
            }

            // Triggers are tried in a fixed order: standard, status, inspection type, follow-up
            // action, extra action. Once AddArticleAsync returns true the later triggers are
            // skipped. Because it returns false only after an exception, a failed add is tried
            // again by the next matching trigger.
            foreach (var actionItem in listActions)
            {
                // If article exists, we do not want to add it.
                if(currentArticles.Any(x=>x.Item1==actionItem.ArtikelId))
                    continue;

                var added = false;

                // if "standaard" with Bestelling=1 100846
                if (actionItem.StandaardToevoegen == true)
                {
                    added = await AddArticleAsync(actionItem, inspectionResult, warehouseId, engineerId);
                }
                // IF KEURINGSTATUS THEN ADD
                if (!added && actionItem.KeuringsStatusId != null && actionItem.KeuringsStatusId > 0 &&
                    inspectionResult.StatusId == actionItem.KeuringsStatusId)
                {
                    added = await AddArticleAsync(actionItem, inspectionResult, warehouseId, engineerId);
                }
                // Inspection type follows the same rule as status: it must be set, greater than
                // zero and equal to the result's value.
                if (!added && actionItem.TypeKeuringId != null && actionItem.TypeKeuringId > 0 && 
                           inspectionResult.KeuringsTypeId == actionItem.TypeKeuringId)
                {
                    added = await AddArticleAsync(actionItem, inspectionResult, warehouseId, engineerId);
                }
                if (!added && 
                    actionItem.VervolgActieId != null && 
                    inspectionResult.VervolgAktieId == actionItem.VervolgActieId)
                {
                    added = await AddArticleAsync(actionItem, inspectionResult, warehouseId, engineerId);
                }
                // Extra actions are matched against the ids passed in by the caller, not against
                // the result itself. This is the last trigger, so its return value is not needed.
                if (!added && 
                    actionItem.ExtraHandelingId != null &&
                    additionalActionIds.Contains(actionItem.ExtraHandelingId.Value))
                {
                    await AddArticleAsync(actionItem, inspectionResult, warehouseId, engineerId);
                }
            }

            // Need to update the change
            if(CustomizationsService.IsTorvirixBE)
            {
                // The result is reloaded with its replaced-part collection so the hash reflects
                // the parts just added or removed; storing it lets the comparison at the start
                // return early on an unchanged call.
                inspectionResult = await mInspectionResultService.GetAsync(i => i.KeuringsResultaatId == inspectionResult.KeuringsResultaatId,
                    i => i.KeuringsResultaatVervangenOnderdelen);

                var hash = EntityExtensions.CreateHash(inspectionResult);

                // An empty hash is not stored, so the next call runs the full process again.
                if (!string.IsNullOrWhiteSpace(hash))
                {
                    inspectionResult.ChangeHash = hash;
                    await mInspectionResultService.UpdateAsync(inspectionResult);
                }
            }

            return true;
        }

        // GET
        private async Task<List<BomListActionItem>> ListItemActionsAsync(
            KeuringsObject currentObject)
        {
            // Get the bom profile
            var bomProfileId = await GetBomProfileIdAsync(currentObject);

            // Turns the object's profile into one row per item action: an item with no actions
            // gives no row, and an item whose article is missing is skipped. Returns an empty
            // list, never null, when there is no profile, no items, or none of the items' articles
            // exist.
            if (bomProfileId.Equals(Guid.Empty))
            {
                return new List<BomListActionItem>();
            }

            // Get bom item list
            var bomItemLists = await mBomItemListService.GetAllAsync(x => 
                x.BomProfileId == bomProfileId);

            if (!bomItemLists.Any())
            {
                return new List<BomListActionItem>();
            }
               
            // Get the articles
            var articleIds = bomItemLists.Select(x => x.ArtikelId).ToList();
       
            // Articles are fetched in one query by id list and matched to items in memory.
            var articles = await mRootArticleService.GetAllAsync(x => 
                articleIds.Contains(x.ArtikelId));

            if (!articles.Any())
            {
                return new List<BomListActionItem>();
            }
            
            // Get all bom item lists
            var bomItemListIds = bomItemLists.Select(x => x.BomItemListId).ToList();

            // Actions for all items are fetched in one query and grouped per item in the loop
            // below. Example: an item with three actions gives three rows with the same article,
            // price and quantity but different triggers.
            var bomItemListActions = await mBomItemListActionService.GetAllAsync(x=> bomItemListIds.Contains(x.BomItemListId));

            var results = new List<BomListActionItem>();

            foreach (var bomItem in bomItemLists)
            {
                var article = articles.FirstOrDefault(x => x.ArtikelId == bomItem.ArtikelId);

                if (article != null)
                {
                    foreach (var itemAction in 
                        bomItemListActions.Where(x =>x.BomItemListId == bomItem.BomItemListId))
                    {
                        results.Add(new BomListActionItem()
                        {
                            Artikelnummer = article?.Nummer,
                            Artikelomschrijving = article?.Omschrijving,
                            ArtikelId = bomItem.ArtikelId,
                            Verkoopprijs = article?.Verkoop ?? default,
                            Aantal = bomItem.Aantal,
                            TypeKeuringId = itemAction?.TypeKeuringId,
                            KeuringsStatusId = itemAction?.KeuringsStatusId,
                            ExtraHandelingId = itemAction?.ExtraHandelingId,
                            VervolgActieId = itemAction?.VervolgActieId,
                            StandaardToevoegen = itemAction?.StandaardToevoegen
                        });
                    }
                }
            }

            return results;
        }

        /// <summary>
        /// Checks the category's profile characteristics from most to least specific, and the first
        /// hit wins: exact type; merk with empty type; KenmerkId01 plus content with empty merk and
        /// type; soort plus content; a bare soort row; and finally a category-only row. Returns
        /// Guid.Empty when none matches, which callers treat as "no profile".
        /// </summary>
        public async Task<Guid> GetBomProfileIdAsync(KeuringsObject currentObject)
        {
            // Here we'll take a look at the generated bom content.
            var content = -1;

            // Content stays -1 unless soort and type are both set and the root-table row whose
            // KenmerkId equals the type id has an Inhoud of zero or more.
            if (currentObject.Soortid != null && currentObject.Typeid != null)
            {
                var characteristic3 = await mRootTableService.GetAsync(x =>
                    x.KenmerkId == currentObject.Typeid);

                if (characteristic3 != null)
                {
                    if ((characteristic3.Inhoud ?? -1) >= 0)
                    {
                        content = characteristic3.Inhoud.Value;
                    }
                }
            }

            var allBomCharacteristics = await mBomCharacteristicService.GetAllAsync(x =>
                x.CategorieId == currentObject.Categorieid);
            
            // A type match returns at once, whatever merk, soort or content the row holds.
            var bomItem = allBomCharacteristics.FirstOrDefault(i =>
                currentObject.Typeid != null && i.TypeId == currentObject.Typeid);

            if (bomItem != null)
            {
                return bomItem.BomProfileId;
            }
            
            // The brand step only accepts rows without a type, so a row for another type of the
            // same brand never matches here.
            bomItem = allBomCharacteristics.FirstOrDefault(i =>
                currentObject.Merkid != null && i.MerkId == currentObject.Merkid.Value && i.TypeId == Guid.Empty);

            if (bomItem != null)
            {
                return bomItem.BomProfileId;
            }

            // Example: for an object with KenmerkId01 = 3 and content 5, a row with KenmerkId01 3,
            // Inhoud 5 and empty merk and type matches. If content stayed -1, only rows whose
            // Inhoud is exactly -1 can match, because a null Inhoud does not equal -1.
            if ((currentObject.KenmerkId01 ?? -1) >= 0)
            {
                bomItem = allBomCharacteristics.FirstOrDefault(i =>
                    i.Inhoud == content &&
                    (i.KenmerkId01 ?? -1) == currentObject.KenmerkId01.Value &&
                    i.MerkId == Guid.Empty &&
                    i.TypeId == Guid.Empty);

                if (bomItem != null)
                {
                    return bomItem.BomProfileId;
                }
            }

            // Skipped while content is -1, so rows that need a content value are only tried when
            // one was found.
            if (content >= 0)
            {
                bomItem = allBomCharacteristics.FirstOrDefault(i =>
                    currentObject.Soortid != null &&
                    i.SoortId == currentObject.Soortid.Value &&
                    i.Inhoud == content &&
                    i.MerkId == Guid.Empty && i.TypeId == Guid.Empty);

                if (bomItem != null)
                {
                    return bomItem.BomProfileId;
                }
            }

            // This generic soort row must have Inhoud, Eenheid and KenmerkId01 all null or -1, so
            // more specific soort rows that failed above are not picked by mistake.
            bomItem = allBomCharacteristics.FirstOrDefault(i =>
                currentObject.Soortid != null &&
                i.SoortId == currentObject.Soortid.Value &&
                (i.Inhoud ?? -1).Equals(-1) && (i.Eenheid ?? -1).Equals(-1) &&
                i.MerkId == Guid.Empty &&
                i.TypeId == Guid.Empty &&
                ((i.KenmerkId01 ?? -1).Equals(-1)));

            if (bomItem != null)
            {
                return bomItem.BomProfileId;
            }

            // The query already limited rows to the object's category; this step picks a row with
            // soort, merk and type all empty and no KenmerkId01.
            bomItem = allBomCharacteristics.FirstOrDefault(
                i =>
                    currentObject.Categorieid != null &&
                    i.CategorieId == currentObject.Categorieid.Value &&
                    i.SoortId == Guid.Empty && i.MerkId == Guid.Empty &&
                    i.TypeId == Guid.Empty &&
                    ((i.KenmerkId01 ?? -1).Equals(-1)));

            return bomItem?.BomProfileId ?? Guid.Empty;
        }

        // ADD METHODS
        private async Task<bool> AddArticleAsync(BomListActionItem actionItem, 
            KeuringsResultaat inspectionResult, Guid? warehouseId, Guid engineerId)
        {
            // Returns true both after adding and when the result already has a part for this
            // article that was not added here; that part takes precedence and nothing is added.
            // Returns false only after logging an exception.
            try
            {
                // 1. CHECK WHETHER THE PART NEEDS TO BE ADDED
                // 2. HERE WE WILL CREATE THE ADD...

                // Check if current exists. Filter add by bom list action !!!! ...
                var currentArticle = await mReplacedPartsService.AnyAsync(x => 
                    x.KeuringsResultaatId == inspectionResult.KeuringsResultaatId &&
                    x.ArtikelId == actionItem.ArtikelId && x.AddbyBomListAction==false);

                // Not doing anything
                if (currentArticle)
                {
                    return true;
                }

                var addItem = Guid.NewGuid();

                // SAVE THE PART... AND THE ADD BY BOMLIST ACTION
                var replacedParts = await mArticleService.GetArticleAsReplacedParts(
                    await mRootArticleService.GetAsync(x=>x.ArtikelId==actionItem.ArtikelId),
                    warehouseId,
                    inspectionResult.ServiceOrderId??System.Guid.Empty,
                    inspectionResult.KeuringsResultaatId, engineerId, actionItem.Aantal, decimal.Zero);

                // The article service turns the article into one or more part records using the
                // row quantity; a missing service order is passed as Guid.Empty. Every record is
                // flagged so the keep and delete logic above can find it, and each record is saved
                // on its own.
                foreach (var replacedPart in replacedParts)
                {
                    replacedPart.AddbyBomListAction = true;
                    await mReplacedPartsService.CreateAsync(replacedPart);
                }
                    
                return true;
            }
            catch (Exception e)
            {
                // The exception is logged through the IoC-resolved logger and swallowed, so the
                // caller sees false.
                IoC.Get<IAPKLogger>().WriteError(e, nameof(AddArticleAsync));
            }

            return false;
        }

        // REMOVE METHODS 
        private async Task DeleteIfAddByBomList(Guid inspectionResultId, List<Guid> partIdsNotToRemove) {
            
            // Now we'll remove the remaining parts by bomlist action...
            if (partIdsNotToRemove.Any())
            {
                
                // Only flagged parts of this result are removed; parts without the flag are never
                // deleted here.
                await mReplacedPartsService.DeleteAsync(x => x.KeuringsResultaatId == inspectionResultId &&
                                                             !partIdsNotToRemove.Contains(x.VervangenOnderdeelId) &&
                                                             x.AddbyBomListAction == true);
            }
            else
            {
                // With nothing to keep, every flagged part of this result is removed.
                await mReplacedPartsService.DeleteAsync(x => x.KeuringsResultaatId == inspectionResultId &&
                                                             x.AddbyBomListAction == true);
            }
        }
    }
}

/*
 * Creates, copies and moves inspection result records for inspection objects, saving them through
 * the inherited generic data service and several injected generic services. CreateInspectionResult
 * builds a new record, derives its number, dates and status, may add bill-of-materials list
 * actions, saves it, then may generate a checklist whose outcome overwrites the status, may add
 * default replaced parts, and updates the record again. Copy clones an existing result with a
 * fresh id and the next number, and copies its checklist. Default replaced parts are found by
 * matching contract prices on category and kind, then their default parts, then the articles those
 * parts point to. MoveArticlesToDeliveryOrder reassigns results and replaced parts from one
 * service order to another, cloning results with status 40 or 41 so that a copy stays on the
 * original order. The two lookups of the most recent result query a fresh PdaContext inside the
 * mobile client's collision lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using EvbeVo.v2.Client.BusinessLogic.Interfaces;
using EvbeVo.v2.Client.Data;
using EvbeVo.v2.Client.Domain.Entities;
using EvbeVo.v2.Client.Domain.Services.Helpers;
using EvbeVo.v2.Client.Domain.Services.Interfaces;
using EvbeVo.v2.Client.Extensions.Helper;
using EvbeVo.v2.Client.Interfaces.MobileService;
using EvbeVo.v2.Shared.Common;
using EvbeVo.v2.Shared.Common.Models;
using Microsoft.EntityFrameworkCore;

namespace EvbeVo.v2.Client.Domain.Services
{
    /// <summary>
    /// Inspection result operations built on the inherited CreateAsync, UpdateAsync, MaxAsync,
    /// AnyAsync and GetAllAsync of GenericDataService for KeuringsResultaat.
    /// </summary>
    public class InspectionResultService : GenericDataService<KeuringsResultaat>, IInspectionResultService
    {
        /// <summary>
        /// Kept to reach CollisionLock, which wraps the queries that open their own PdaContext
        /// instead of going through the generic services.
        /// </summary>
        private readonly IPdaMobileServiceClient mMobileServiceClient;
        private readonly IGenericDataService<Keuzelijst> mKeuzeLijstService;
        private readonly IGenericDataService<StamtabelKeuringsObjectKenmerk> mRoottableService;
        private readonly IChecklistService mChecklistService;
        private readonly IGenericDataService<Relatie> mRelationService;
        private readonly ILocalConfigService mLocalConfigService;
        private readonly IBomListActionService mBomListActionService;
        private readonly IGenericDataService<PdaInstellingenGebr_device> mPdaSettingsService;
        private readonly IGenericDataService<StamtabelContractPrijs> mRootTableContractPriceService;
        private readonly IGenericDataService<StandaardVervangenOnderdeel> mDefaultReplacedPartsService;
        private readonly IGenericDataService<StamtabelArtikelen> mRootTableArticlesService;
        private readonly IGenericDataService<KeuringsResultaatVervangenOnderdeel> mReplacedPartsService;

        public InspectionResultService(IPdaMobileServiceClient mobileServiceClient, IActivityTracker activityTracker,
            IGenericDataService<Keuzelijst> keuzeLijstService, IGenericDataService<StamtabelKeuringsObjectKenmerk> roottableService, IChecklistService checklistService, ILocalConfigService configService,
            IBomListActionService bomListActionService, IGenericDataService<PdaInstellingenGebr_device> pdaSettingsService, IGenericDataService<StamtabelContractPrijs> contractPriceService,
            IGenericDataService<StandaardVervangenOnderdeel> defaultReplacedPartsService, IGenericDataService<StamtabelArtikelen> rootTableArticlesService,
            IGenericDataService<KeuringsResultaatVervangenOnderdeel> replacedPartsService, IGenericDataService<Relatie> relationService)
            : base(mobileServiceClient, activityTracker)
        {
            // Only this dependency is checked for null here; the others are stored as given, so a
            // null one fails only when a method that uses it runs.
            mKeuzeLijstService = keuzeLijstService ?? throw new ArgumentNullException(nameof(keuzeLijstService));
            mRoottableService = roottableService;
            mChecklistService = checklistService;
            mLocalConfigService = configService;
            mBomListActionService = bomListActionService;
            mPdaSettingsService = pdaSettingsService;
            mRootTableContractPriceService = contractPriceService;
            mDefaultReplacedPartsService = defaultReplacedPartsService;
            mRootTableArticlesService = rootTableArticlesService;
            mReplacedPartsService = replacedPartsService;
            mRelationService = relationService;
            mMobileServiceClient = mobileServiceClient;
        }

        /// <summary>
        /// The clone gets a new Guid that is stored both as the string Id and as
        /// KeuringsResultaatId. Its remarks are cleared, and its dates are reset to now and to now
        /// plus 12 months. The checklist is copied only after CreateAsync, so the new result id
        /// already exists when the checklist rows refer to it.
        /// </summary>
        public async Task<KeuringsResultaat> Copy(KeuringsResultaat resultToCopy, KeuringsObject inspectionObject, Guid? serviceOrderId)
        {
            var original = resultToCopy;
            var newObject = original.Clone();
            newObject.Id = Guid.NewGuid().ToString();
            newObject.KeuringsResultaatId = Guid.Parse(newObject.Id);
            newObject.ServiceOrderId = serviceOrderId;
            newObject.Opmerkingen = string.Empty;
            newObject.Keuringsdatum = DateTime.Now;
            newObject.Volgendekeuringsdatum = DateTime.Now.AddMonths(12);

            // This override depends only on the static flag, not on anything in the copied result.
            if (Constantes.StatusOmschrKeuringIsGoedgekeurd)
            {
                newObject.KeuringsTypeId = 5;
            }

            var max = await this.MaxAsync(x => x.KeuringsObjectId == inspectionObject.KeuringsObjectId, x => x.Nummer);
            newObject.Nummer = max + 1;

            // Frequency replaces the 12 month default; for example, a KeuringsFrequentie of 6 puts
            // the next inspection 6 months from now.
            if (inspectionObject.KeuringsFrequentie.HasValue)
            {
                newObject.Volgendekeuringsdatum = DateTime.Now.AddMonths((int)inspectionObject.KeuringsFrequentie.Value);
            }

            newObject.CreatedAt = DateTime.Now;
            newObject.UpdatedAt = DateTime.Now;
            await CreateAsync(newObject);
            await mChecklistService.CopyChecklist(original.KeuringsResultaatId, newObject.KeuringsResultaatId);

            return newObject;
        }

        /// <summary>
        /// Returns the result with the latest Keuringsdatum for the object within the given service
        /// order, with its replaced parts loaded, or null when FirstOrDefaultAsync finds none.
        /// </summary>
        public async Task<KeuringsResultaat> GetMostRecentInspectionResultForInspectionObject(Guid inspectionObjectId, Guid serviceOrderId)
        {
            return await mMobileServiceClient.CollisionLock.ExecuteLocked(async () =>
            {
                using (var context = new PdaContext())
                {
                    return await context.KeuringsResultaat.Include(q => q.KeuringsResultaatVervangenOnderdelen).OrderByDescending(d => d.Keuringsdatum)
                        .FirstOrDefaultAsync(i => i.KeuringsObjectId == inspectionObjectId && i.ServiceOrderId.HasValue && i.ServiceOrderId.Value == serviceOrderId);
                }
            });
        }

        /// <summary>
        /// Unlike the public overload, this one ignores which service order a result belongs to. It
        /// only skips results without one, and it loads no replaced parts.
        /// </summary>
        private async Task<KeuringsResultaat> GetMostRecentInspectionResultForInspectionObject(Guid inspectionObjectId)
        {
            return await mMobileServiceClient.CollisionLock.ExecuteLocked(async () =>
            {
                using (var context = new PdaContext())
                {
                    return await context.KeuringsResultaat.OrderByDescending(d => d.Keuringsdatum)
                        .FirstOrDefaultAsync(i => i.KeuringsObjectId == inspectionObjectId && i.ServiceOrderId.HasValue);
                }
            });
        }

        /// <summary>
        /// Returns Controle only when the order type equals one of the two fixed Guids and the
        /// latest result's follow-up action id, as a lowercase string, is one of the three listed
        /// values. A null orderType, no earlier result or a null follow-up action all end in
        /// Keuring. The lookup runs even when the order type does not match.
        /// </summary>
        public async Task<Constantes.KeuringsType> DetermineInspectionType(Guid inspectionObjectId, Guid? orderType)
        {
            var mostRecentInspectionResult = await GetMostRecentInspectionResultForInspectionObject(inspectionObjectId);

            if (orderType == new Guid("68ADA61C-13F1-41EA-AB67-69040FC0B199") || orderType == new Guid("D179403A-C7CD-DD11-83AA-0013216BF032"))
            {
                switch (mostRecentInspectionResult?.VervolgAktieId?.ToString()?.ToLower())
                {
                    case "8aa091eb-41d0-de11-a2dc-0013216bf032":
                    case "c39f6b98-472e-de11-8ee4-0013216bf032":
                    case "89a091eb-41d0-de11-a2dc-0013216bf032":
                        return Constantes.KeuringsType.Controle;
                }
            }

            return Constantes.KeuringsType.Keuring;
        }

        /// <summary>
        /// Statuses are the choice list entries of group 1000.
        /// </summary>
        public Task<List<Keuzelijst>> GetInspectionResultStatuses()
        {
            return mKeuzeLijstService.GetAllAsync(x => x.GroepId == 1000);
        }

        /// <summary>
        /// Returns null without saving anything when no checklist group exists for the object's
        /// inspection kind, unless the status is NotApplicable. In that case creation continues
        /// with a null group.
        /// </summary>
        public async Task<KeuringsResultaat> CreateInspectionResult(Licentie license, KeuringsObject inspectionObject, Medewerker engineer, Guid serviceOrderId, Guid? warehouseId,
            Constantes.KeuringsStatus inspectionStatus, bool onlyRecord, DateTimeOffset inspectionDate, Constantes.KeuringsType inspectionType, bool fixedState = false, bool isExecuteProposal = false)
        {
            var config = mLocalConfigService.GetConfig();
            // This calls the private overload, which resolves an inspection kind Guid from the
            // object. It is not the public one that returns a KeuringsType.
            var inspectionTypeByServiceOrderType = await DetermineInspectionType(inspectionObject);
            var group = await mChecklistService.GetChecklistGroupAsync(inspectionTypeByServiceOrderType);

            if (group == null)
            {
                if (inspectionStatus != Constantes.KeuringsStatus.NotApplicable)
                {
                    return null;
                }
            }

            var inspectionResult = CreateNewInspectionResult(license, inspectionObject, engineer, group, serviceOrderId, inspectionType);

            // A record-only result gets number 0 and a fixed status, and both dates move to the
            // first of the inspection month at 07:00. For example, day 18 of a month becomes day 1
            // of that month.
            if (onlyRecord)
            {
                inspectionResult.Nummer = 0;
                inspectionResult.Keuringsdatum = new DateTime(inspectionDate.Year, inspectionDate.Month, 1, 7, 0, 0);
                inspectionResult.Volgendekeuringsdatum = new DateTime(inspectionDate.Year, inspectionDate.Month, 1, 7, 0, 0);
                inspectionResult.Status = Constantes.KEURINGSRESULTAAT_STATUS_GOED;
                inspectionResult.StatusId = 10;
            }
            else
            {
                // Like Copy, the number is one above the highest number for this inspection object.
                var max = await this.MaxAsync(x => x.KeuringsObjectId == inspectionObject.KeuringsObjectId, x => x.Nummer);
                inspectionResult.Nummer = max + 1;
                inspectionResult.Keuringsdatum = inspectionDate.DateTime;
                // Uses the DateTime part of the offset, so the offset itself is dropped. A
                // frequency of 12 gives the same day one year later; no frequency leaves the next
                // date null.
                inspectionResult.Volgendekeuringsdatum = inspectionObject.KeuringsFrequentie.HasValue
                    ? inspectionDate.AddMonths((int)inspectionObject.KeuringsFrequentie.Value).DateTime
                    : (DateTime?)null;
            }

            // This overwrites StatusId, including the 10 set for record-only results, with the
            // numeric value of inspectionStatus.
            SetInspectionStatus(inspectionResult, inspectionStatus);

            // For this one license, onlyRecord is cleared after the dates and number above were
            // already set. It then only affects the checklist condition further down.
            if (license.Id.ToLowerInvariant() == "9a8e7098-d498-e511-936b-00155dfc2e11")
            {
                onlyRecord = false;
            }

            // Statuses 40 and 41 get list actions before the first save. For execute proposals,
            // they are skipped only when AddBOMItemsOnExecuteProposal is explicitly false, because
            // null counts as true.
            if ((inspectionResult.StatusId.GetValueOrDefault() == 40 || inspectionResult.StatusId.GetValueOrDefault() == 41) && (!isExecuteProposal || (config.AddBOMItemsOnExecuteProposal ?? true)))
            {
                await mBomListActionService.AddListActionsAsync(inspectionResult, new List<Guid>(), inspectionObject, warehouseId, false, engineer.MedewerkerId);
            }

            // The record is saved before the checklist and replaced parts are created against its
            // id, and the later changes are written by the UpdateAsync at the end.
            await CreateAsync(inspectionResult);

            // Because && binds tighter than ||, the license test pairs only with
            // NieuwGeleverdServicewissel. Controle and Keuring get a checklist for any license, as
            // long as the result is not record-only.
            if (!onlyRecord && (inspectionStatus == Constantes.KeuringsStatus.Controle ||
                                inspectionStatus == Constantes.KeuringsStatus.Keuring ||
                                license.Id.ToLowerInvariant() == "9a8e7098-d498-e511-936b-00155dfc2e11" && inspectionStatus == Constantes.KeuringsStatus.NieuwGeleverdServicewissel))
            {
                // The checklist service returns the status text. Only the good and fault texts are
                // mapped to StatusId 10 and 20; any other text keeps the StatusId from
                // SetInspectionStatus.
                inspectionResult.Status = await mChecklistService.CreateChecklistAsync(inspectionObject, inspectionTypeByServiceOrderType, inspectionResult.KeuringsResultaatId);

                if (inspectionResult.Status == Constantes.KEURINGSRESULTAAT_STATUS_GOED)
                {
                    inspectionResult.StatusId = 10;
                }

                if (inspectionResult.Status == Constantes.KEURINGSRESULTAAT_STATUS_FOUT)
                {
                    inspectionResult.StatusId = 20;
                }

                // Replaced parts are added only for Keuring type inspections, and under the same
                // execute-proposal rule as above.
                if (inspectionType == Constantes.KeuringsType.Keuring && (!isExecuteProposal || (config.AddBOMItemsOnExecuteProposal ?? true)))
                {
                    var defaultSetting = await mPdaSettingsService.GetAsync(x => x.Settingkey == 17);

                    // A missing setting 17, or a value that bool.TryParse cannot read, falls back
                    // to default replaced parts instead of list actions.
                    if (defaultSetting != null && bool.TryParse(defaultSetting.Value, out var boolValue) && boolValue)
                    {
                        await mBomListActionService.AddListActionsAsync(inspectionResult, new List<Guid>(), inspectionObject, warehouseId, false, engineer.MedewerkerId);
                    }
                    else
                    {
                        // The arguments are non-nullable Guids, so this binds to the private
                        // overload, which uses every matching contract price. A null warehouseId
                        // becomes Guid.Empty. Categorieid and Soortid must have values, because
                        // .Value throws InvalidOperationException otherwise.
                        await AddDefaultReplacedPartsAsync(engineer.MedewerkerId, warehouseId ?? Guid.Empty, inspectionResult.KeuringsResultaatId, serviceOrderId, inspectionObject.Categorieid.Value, inspectionObject.Soortid.Value);
                    }
                }
            }

            // With fixedState, the requested status is applied again, so StatusId is not left at
            // the value the checklist outcome chose. For statuses outside the switch, the Status
            // text from the checklist stays.
            if (fixedState)
            {
                SetInspectionStatus(inspectionResult, inspectionStatus);
            }

            // The hash is computed over the replaced parts now stored for this result, and the
            // same list is attached to the entity before the final update.
            if (CustomizationsService.IsTorvirixBE)
            {
                var articles = await mReplacedPartsService.GetAllAsync(q => q.KeuringsResultaatId == inspectionResult.KeuringsResultaatId);
                inspectionResult.ChangeHash = inspectionResult.CreateHash(articles.ToArray());
                inspectionResult.KeuringsResultaatVervangenOnderdelen = articles;
            }

            await UpdateAsync(inspectionResult);

            return inspectionResult;
        }

        /// <summary>
        /// Builds an unsaved result with a new Guid shared by Id and KeuringsResultaatId, and with
        /// the engineer and license details copied in. A null group leaves Keuringsgroep and
        /// KeuringsGroepId null.
        /// </summary>
        private KeuringsResultaat CreateNewInspectionResult(Licentie license, KeuringsObject inspectionObject, Medewerker engineer, KeuringsCheckListGroep group, Guid? serviceOrderId, Constantes.KeuringsType type)
        {
            var id = Guid.NewGuid();

            return new KeuringsResultaat
            {
                KeuringsResultaatId = id,
                Id = id.ToString(),
                KeuringsObjectId = inspectionObject.KeuringsObjectId,
                KeuringsTypeId = (short)type,
                KeurmeesterId = engineer.MedewerkerId,
                Keurmeester = engineer.VolledigeNaam,
                ServiceOrderId = serviceOrderId,
                Ki_Naam = license.Naam,
                Ki_Adres = license.Adres,
                Ki_Postcode = license.Postcode,
                Ki_Plaats = license.Plaats,
                Apparatentester = string.Empty,
                TijdelijkeVervanging = false,
                VervolgAktieId = Constantes.VERVOLGAKTIE_GEEN,
                Keuringsgroep = @group?.Omschrijving,
                KeuringsGroepId = @group?.GroepId
            };
        }

        /// <summary>
        /// Resolves the inspection kind in this order: the object's own Keuringssoort when it is
        /// set and not empty, then the characteristic row matching Soortid, then the one matching
        /// Categorieid. When none of these gives a value, it returns Guid.Empty.
        /// </summary>
        private async Task<Guid> DetermineInspectionType(KeuringsObject inspectionObject)
        {
            var kenmerkId = Guid.Empty;

            if (inspectionObject.Keuringssoort != null && inspectionObject.Keuringssoort != Guid.Empty)
            {
                kenmerkId = inspectionObject.Keuringssoort.Value;
            }
            else
            {
                var kenmerk = await mRoottableService.GetAsync(x => x.KenmerkId == inspectionObject.Soortid);

                if (kenmerk?.KeuringsSoortId != null)
                {
                    kenmerkId = kenmerk.KeuringsSoortId.Value;
                }
                else
                {
                    var categorie = await mRoottableService.GetAsync(x => x.KenmerkId == inspectionObject.Categorieid);

                    if (categorie?.KeuringsSoortId != null)
                    {
                        kenmerkId = categorie.KeuringsSoortId.Value;
                    }
                }
            }

            return kenmerkId;
        }

        /// <summary>
        /// Collects default parts for every contract price matching category and kind, and loads
        /// their articles in one query. It creates one replaced part per default part whose article
        /// exists; default parts without a found article are skipped. The description is always
        /// Omschrijving, the discount 0 and the date today.
        /// </summary>
        private async Task AddDefaultReplacedPartsAsync(Guid engineerId, Guid warehouseId, Guid inspectionResultId, Guid? serviceOrderId, Guid categoryId, Guid kindId)
        {
            var contractPrices = await mRootTableContractPriceService.GetAllAsync(x => x.CategorieId == categoryId && x.SoortId == kindId);

            if (!contractPrices.Any())
            {
                return;
            }

            var contractPriceIds = contractPrices.Select(x => x.ContractPrijsId).ToList();

            var defaultReplacedParts = await mDefaultReplacedPartsService.GetAllAsync(x => contractPriceIds.Contains(x.KeuringsObjectParameterId));

            if (!defaultReplacedParts.Any())
            {
                return;
            }

            var articleIds = defaultReplacedParts.Select(x => x.ArtikelId).ToList();
            var articles = await mRootTableArticlesService.GetAllAsync(x => articleIds.Contains(x.ArtikelId));

            foreach (var replacedPart in defaultReplacedParts)
            {
                var article = articles.FirstOrDefault(x => x.ArtikelId == replacedPart.ArtikelId);

                if (article != null)
                {
                    var id = Guid.NewGuid();

                    await mReplacedPartsService.CreateAsync(new KeuringsResultaatVervangenOnderdeel
                    {
                        VervangenOnderdeelId = id,
                        Id = id.ToString(),
                        KeuringsResultaatId = inspectionResultId,
                        ArtikelId = replacedPart.ArtikelId,
                        Aantal = replacedPart.Aantal,
                        ServiceOrderId = serviceOrderId,
                        Kortingspercentage = 0,
                        Datum = DateTime.Now.Date,
                        MagazijnId = warehouseId,
                        MonteurId = engineerId,
                        Omschrijving = article.Omschrijving,
                        Artikelnummer = article.Nummer
                    });
                }
            }
        }

        /// <summary>
        /// Returns the choice list id in group 1023 whose Snelcode equals that of the relation's
        /// customer type entry in group 1009. It returns null when there is no relation id, no
        /// relation, no customer type or no matching group 1023 entry.
        /// </summary>
        private async Task<short?> GetCodeSubArticles(Guid? relationId)
        {
            if (!relationId.HasValue)
            {
                return null;
            }

            var relation = await mRelationService.GetAsync(x => x.RelatieId == relationId);

            if (relation?.KlantType == null)
            {
                return null;
            }

            var typeCustomer = await mKeuzeLijstService.GetAsync(x => x.LijstId == relation.KlantType && x.GroepId == 1009);
            var codeSubArticle = await mKeuzeLijstService.GetAsync(x => x.Snelcode == typeCustomer.Snelcode && x.GroepId == 1023);

            return codeSubArticle?.LijstId;
        }

        /// <summary>
        /// StatusId always takes the enum's numeric value. Status text is set only for the four
        /// listed cases; any other status leaves Status as it was.
        /// </summary>
        private void SetInspectionStatus(KeuringsResultaat inspectionResult, Constantes.KeuringsStatus inspectionStatus)
        {
            inspectionResult.StatusId = (short)inspectionStatus;

            switch (inspectionStatus)
            {
                case Constantes.KeuringsStatus.NotApplicable:
                    inspectionResult.Status = Constantes.KEURINGSRESULTAAT_STATUS_NVT;
                    break;
                case Constantes.KeuringsStatus.Controle:
                    inspectionResult.Status = Constantes.KEURINGSRESULTAAT_STATUS_FOUT;
                    break;
                case Constantes.KeuringsStatus.NieuwGeleverd:
                    inspectionResult.Status = Constantes.KEURINGSRESULTAAT_STATUS_NIEUWGELEVERD;
                    break;
                case Constantes.KeuringsStatus.NieuwGeleverdServicewissel:
                    inspectionResult.Status = Constantes.KEURINGSRESULTAAT_STATUS_NIEUWGELEVERD_SERVICEWISSEL;
                    break;
            }
        }

        /// <summary>
        /// Uses only the first contract price matching category and kind. It deletes every replaced
        /// part on this result and service order whose article is one of that price's default
        /// articles, including ones not added as defaults. Null category or kind match only rows
        /// where that column is null.
        /// </summary>
        public async Task DeleteDefaultReplacedPartAsync(Guid inspectionResultId, Guid? serviceOrderId, Guid? categoryId, Guid? kindId)
        {
            var contractPrice = await mRootTableContractPriceService.GetAllAsync(x => x.CategorieId == categoryId && x.SoortId == kindId);

            if (!contractPrice.Any())
            {
                return;
            }

            var contractPriceId = contractPrice.FirstOrDefault().ContractPrijsId;

            var defaultReplacedParts = await mDefaultReplacedPartsService.GetAllAsync(x => x.KeuringsObjectParameterId == contractPriceId);

            if (!defaultReplacedParts.Any())
            {
                return;
            }

            var articleIds = defaultReplacedParts.Select(x => x.ArtikelId).ToList();
            var replacedParts = await mReplacedPartsService.GetAllAsync(x => x.KeuringsResultaatId == inspectionResultId && x.ServiceOrderId == serviceOrderId && x.ArtikelId.HasValue && articleIds.Contains(x.ArtikelId.Value));
            var replacedPartIds = replacedParts.Select(q => q.VervangenOnderdeelId).ToList();

            await mReplacedPartsService.DeleteAsync(x => replacedPartIds.Contains(x.VervangenOnderdeelId));
        }

        /// <summary>
        /// Differs from the private overload in three ways. It takes nullable category and kind,
        /// uses only the first matching contract price, and uses the third-language description
        /// when Globals.UseThirdLanguage is set, falling back to Omschrijving when that is null.
        /// </summary>
        public async Task AddDefaultReplacedPartsAsync(Guid engineerId, Guid warehouseId, Guid inspectionResultId, Guid? serviceOrderId, Guid? categoryId, Guid? kindId)
        {
            var contractPrice = await mRootTableContractPriceService.GetAllAsync(x => x.CategorieId == categoryId && x.SoortId == kindId);

            if (!contractPrice.Any())
            {
                return;
            }

            var contractPriceId = contractPrice.FirstOrDefault().ContractPrijsId;

            var defaultReplacedParts = await mDefaultReplacedPartsService.GetAllAsync(x => x.KeuringsObjectParameterId == contractPriceId);

            if (!defaultReplacedParts.Any())
            {
                return;
            }

            var articleIds = defaultReplacedParts.Select(x => x.ArtikelId).ToList();
            var articles = await mRootTableArticlesService.GetAllAsync(x => articleIds.Contains(x.ArtikelId));

            foreach (var replacedPart in defaultReplacedParts)
            {
                var article = articles.FirstOrDefault(x => x.ArtikelId == replacedPart.ArtikelId);

                if (article != null)
                {
                    var id = Guid.NewGuid();

                    await mReplacedPartsService.CreateAsync(new KeuringsResultaatVervangenOnderdeel
                    {
                        VervangenOnderdeelId = id,
                        Id = id.ToString(),
                        KeuringsResultaatId = inspectionResultId,
                        ArtikelId = replacedPart.ArtikelId,
                        Aantal = replacedPart.Aantal,
                        ServiceOrderId = serviceOrderId,
                        Kortingspercentage = 0,
                        Datum = DateTime.Now.Date,
                        MagazijnId = warehouseId,
                        MonteurId = engineerId,
                        Omschrijving = Globals.UseThirdLanguage ? article.ThirdLanguageDescription ?? article.Omschrijving : article.Omschrijving,
                        Artikelnummer = article.Nummer
                    });
                }
            }
        }

        /// <summary>
        /// Loads the Artikel navigation, so callers can read article fields without a further
        /// query.
        /// </summary>
        public async Task<List<KeuringsResultaatVervangenOnderdeel>> GetReplacedParts(Guid inspectionResultId)
        {
            return await mReplacedPartsService.GetAllAsync(q => q.KeuringsResultaatId == inspectionResultId, i => i.Artikel);
        }

        /// <summary>
        /// True when any result on the order has a replaced part whose article is an end product.
        /// </summary>
        public async Task<bool> OrderHasArticlesToMove(Guid orderId)
        {
            return await AnyAsync(x =>
                x.ServiceOrderId == orderId && x.KeuringsResultaatVervangenOnderdelen.Any(q =>
                    q.Artikel.IsEndProduct));
        }

        public async Task MoveArticlesToDeliveryOrder(ServiceOrder originalServiceOrder, Guid destinationServiceOrderId)
        {
            if (originalServiceOrder == null)
            {
                return;
            }

            var originalServiceOrderId = originalServiceOrder.ServiceOrderId;

            // Only results on the original order that hold at least one end-product part are
            // processed, with their replaced parts loaded.
            var inspectionResults = await GetAllAsync(x => x.ServiceOrderId == originalServiceOrderId && x.KeuringsResultaatVervangenOnderdelen.Any(q => q.Artikel.IsEndProduct), i => i.KeuringsResultaatVervangenOnderdelen);
            var resultIds = inspectionResults.Select(x => x.KeuringsResultaatId).ToList();
            var codeSubArtikelen = await GetCodeSubArticles(originalServiceOrder.RelatieId);
            // Because && binds tighter than ||, this matches two groups. The first is every part
            // of those results that is on the original order. The second is any part on that order
            // whose article is an end product or has the sub-article product line, even if it has
            // no result or belongs to another result. Artikel is loaded for the in-memory filters
            // below.
            var articlesToMove = await mReplacedPartsService.GetAllAsync(x => resultIds.Contains(x.KeuringsResultaatId) && x.ServiceOrderId == originalServiceOrderId || x.ServiceOrderId == originalServiceOrderId && (x.Artikel.IsEndProduct || (int?)x.Artikel.Productline == codeSubArtikelen), i => i.Artikel);

            foreach (var inspectionResultToMove in inspectionResults)
            {
                // For status 40 or 41, a clone with a new id stays on the original order, and the
                // result itself moves to the destination together with all its listed parts, which
                // keep their result id.
                if (inspectionResultToMove.StatusId.GetValueOrDefault() == 40 || inspectionResultToMove.StatusId.GetValueOrDefault() == 41)
                {
                    var newGuid = Guid.NewGuid();

                    var copiedResult = inspectionResultToMove.Clone();
                    copiedResult.Id = newGuid.ToString();
                    copiedResult.KeuringsResultaatId = newGuid;
                    // The hash of the clone is computed over an empty parts list, because all of
                    // the listed parts move away with the original result.
                    copiedResult.ChangeHash = copiedResult.CreateHash(Array.Empty<KeuringsResultaatVervangenOnderdeel>());

                    await CreateAsync(copiedResult);

                    inspectionResultToMove.ServiceOrderId = destinationServiceOrderId;
                    await UpdateAsync(inspectionResultToMove);

                    foreach (var articleToMove in articlesToMove.Where(x => x.KeuringsResultaatId == inspectionResultToMove.KeuringsResultaatId))
                    {
                        articleToMove.ServiceOrderId = destinationServiceOrderId;
                        await mReplacedPartsService.UpdateAsync(articleToMove);
                    }

                    // Skips the detaching below, so parts of a moved result stay linked to it.
                    continue;
                }

                // Other results stay on the original order. Their contract-article and end-product
                // parts, plus product-line parts when a code exists, move to the destination and
                // are unlinked by setting KeuringsResultaatId to Guid.Empty.
                Func<KeuringsResultaatVervangenOnderdeel, bool> predicate;

                if (codeSubArtikelen.HasValue)
                {
                    predicate = x => x.KeuringsResultaatId == inspectionResultToMove.KeuringsResultaatId && (x.Artikel.IsContractArticle || (int?)x.Artikel.Productline == (int?)codeSubArtikelen || x.Artikel.IsEndProduct);
                }
                else
                {
                    predicate = x => x.KeuringsResultaatId == inspectionResultToMove.KeuringsResultaatId && (x.Artikel.IsContractArticle || x.Artikel.IsEndProduct);
                }

                foreach (var articleToMove in articlesToMove.Where(predicate))
                {
                    articleToMove.ServiceOrderId = destinationServiceOrderId;
                    articleToMove.KeuringsResultaatId = Guid.Empty;
                    await mReplacedPartsService.UpdateAsync(articleToMove);
                }
            }

            // Moves every listed part that has no result. That covers the parts just unlinked and
            // parts the query found already without a result. Listed parts still linked to a
            // result that was not moved stay where they are.
            foreach (var articleToMove in articlesToMove.Where(q => q.KeuringsResultaatId == Guid.Empty))
            {
                articleToMove.ServiceOrderId = destinationServiceOrderId;
                articleToMove.KeuringsResultaatId = Guid.Empty;
                await mReplacedPartsService.UpdateAsync(articleToMove);
            }
        }
    }
}

/*
 * Creates, numbers, copies and queries inspection objects (KeuringsObject) in the local PdaContext
 * database, building on the generic data service base for CreateAsync, GetAsync, GetAllAsync,
 * MaxAsync and UpdateAsync. Each query in this class that opens its own PdaContext does so inside
 * the mobile service client's CollisionLock and disposes the context before the lock is released.
 * Creating a main or sub object first derives its walking-route, sub-object and cylinder numbers,
 * then saves it and records an activity. Copy clones an object and its sub objects, and
 * CopyBulkAsync repeats Copy over a generated number series, optionally adding inspection results.
 * Service-order queries narrow objects with a predicate chosen from the order's type GUID, and
 * UpdateKeuringsobjectLocations rewrites stored location paths after a location tree changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using EvbeVo.v2.Client.Data;
using EvbeVo.v2.Client.Domain.Entities;
using EvbeVo.v2.Client.Domain.Services.Helpers;
using EvbeVo.v2.Client.Domain.Services.Helpers.ActivityTracking;
using EvbeVo.v2.Client.Domain.Services.Interfaces;
using EvbeVo.v2.Client.Extensions.Helper;
using EvbeVo.v2.Client.Interfaces.MobileService;
using EvbeVo.v2.Client.Localization;
using EvbeVo.v2.Shared.Common;
using static EvbeVo.v2.Shared.Common.Constantes;
using Microsoft.EntityFrameworkCore;

namespace EvbeVo.v2.Client.Domain.Services
{
	public class InspectionObjectService : GenericDataService<KeuringsObject>, IInspectionObjectService
	{
		private readonly IActivityTracker mActivityTracker;
		private readonly IPdaSettingsService mPdaSettingsService;

		private readonly IGenericDataService<ReparatieStatus> mRepairstateService;
		private readonly IGenericDataService<SubObjectCategorie> mSubobjectCategoryService;
		private readonly IServiceOrderService mServiceOrderService;
		private readonly IInspectionObjectLocationService mInspectionObjectLocationService;
		private readonly IInspectionResultService mInspectionResultService;
		private readonly IGenericDataService<ServiceOrderKeuringsObjectCategorie> mServiceOrderCategoryService;
		/// <summary>
		/// Used both as the base-class client and for its CollisionLock, which serialises the
		/// direct PdaContext queries below.
		/// </summary>
		private readonly IPdaMobileServiceClient mMobileServiceClient;

		public InspectionObjectService(IPdaMobileServiceClient mobileServiceClient, IActivityTracker activityTracker, IPdaSettingsService pdaSettingsService, IGenericDataService<ReparatieStatus> repairstateService, IGenericDataService<SubObjectCategorie> subobjectCategoryService, IServiceOrderService serviceOrderService, IInspectionResultService inspectionResultService, IInspectionObjectLocationService inspectionObjectLocationService, IGenericDataService<ServiceOrderKeuringsObjectCategorie> serviceOrderCategoryService)
			: base(mobileServiceClient, activityTracker)
		{
			mActivityTracker = activityTracker;
			mPdaSettingsService = pdaSettingsService ?? throw new ArgumentNullException(nameof(pdaSettingsService));
			mRepairstateService = repairstateService ?? throw new ArgumentNullException(nameof(repairstateService));
			mSubobjectCategoryService = subobjectCategoryService ?? throw new ArgumentNullException(nameof(subobjectCategoryService));
			mServiceOrderService = serviceOrderService ?? throw new ArgumentNullException(nameof(serviceOrderService));
			mInspectionResultService = inspectionResultService ?? throw new ArgumentNullException(nameof(inspectionResultService));
			mServiceOrderCategoryService = serviceOrderCategoryService ?? throw new ArgumentNullException(nameof(serviceOrderCategoryService));
			mInspectionObjectLocationService = inspectionObjectLocationService ?? throw new ArgumentNullException(nameof(inspectionObjectLocationService));
			mMobileServiceClient = mobileServiceClient ?? throw new ArgumentNullException(nameof(mobileServiceClient));
		}

		/// <summary>
		/// Builds and saves a top-level object for a relation; the route-number lookup is awaited
		/// before CreateAsync, so the new object is not yet counted in that lookup.
		/// </summary>
		public async Task<KeuringsObject> CreateNewMainObject(Guid relationId)
		{
			var newId = Guid.NewGuid();
			// Id and KeuringsObjectId carry the same GUID, once as string and once as Guid; the
			// build year defaults to the current local year and the frequency to 12.
			var newEntity = new KeuringsObject()
			{
				Id = newId.ToString(),
				KeuringsObjectId = newId,
				Actief = true,
				Omschrijving = "",
				Bouwjaar = (short)DateTime.Now.Year,
				LoopRouteNr = await DetermineNewWalkingRouteNumber(relationId),
				KeuringsFrequentie = 12,
				ReparatieStatusId = (int)Constants.RepairState.ToBeInspected,
				RelatieId = relationId,
				Categorieid = Guid.Empty,
				Soortid = Guid.Empty,
				Merkid = Guid.Empty,
				Typeid = Guid.Empty
			};
			await CreateAsync(newEntity);
			// The related KeuringsObject entry is null because a main object has no parent.
			mActivityTracker.AddActivity(new ActivityItem(ActivityType.Create | ActivityType.KeuringsObject, DateTimeOffset.UtcNow, newEntity.Id,
				new (RelatedObjectType, string)[] { (RelatedObjectType.KeuringsObject, null), (RelatedObjectType.Relatie, relationId.ToString()) }));
			return newEntity;
		}

		/// <summary>
		/// Copies relation, route number, location, location path, frequency and build year from
		/// the parent; the sub number is the parent number plus "." plus the active child count +
		/// 1, e.g. parent "A7" with two active children gives "A7.3". Each number lookup takes the
		/// lock separately, before the object is created.
		/// </summary>
		public async Task<KeuringsObject> CreateNewSubObject(KeuringsObject parent)
		{
			var newId = Guid.NewGuid();
			var inspectionObject = new KeuringsObject()
			{
				Id = newId.ToString(),
				KeuringsObjectId = newId,
				Actief = true,
				Omschrijving = "",
				ReparatieStatusId = (int)Constants.RepairState.ToBeInspected,
				RelatieId = parent.RelatieId,
				Nummmer = parent.Nummmer + "." + (await DetermineNewSubObjectNumber(parent.KeuringsObjectId)),
				Cilindernummer = await DetermineNewSubObjectCylinderNumber(parent.KeuringsObjectId),
				Parentid = parent.KeuringsObjectId,
				LoopRouteNr = parent.LoopRouteNr,
				LokatieId = parent.LokatieId,
				Lokatiepad = parent.Lokatiepad,
				KeuringsFrequentie = parent.KeuringsFrequentie,
				Bouwjaar = parent.Bouwjaar,
				Categorieid = Guid.Empty,
				Soortid = Guid.Empty,
				Merkid = Guid.Empty,
				Typeid = Guid.Empty
			};
			await CreateAsync(inspectionObject);
			mActivityTracker.AddActivity(new ActivityItem(ActivityType.Create | ActivityType.KeuringsObject, DateTimeOffset.UtcNow, inspectionObject.Id,
				new []
				{
					(RelatedObjectType.KeuringsObject, parent.Id),
					(RelatedObjectType.Relatie, parent.RelatieId.ToString())
				}));
			return inspectionObject;
		}

		/// <summary>
		/// Lists, for each active object of the relation, every checklist additional action it
		/// carries, with frequency and repeat settings taken from a debtor-specific override when
		/// one exists for the relation's head relation, otherwise from the action itself.
		/// </summary>
		public async Task<List<AdditionalActionsFromObject>> GetPlannedAdditionalActionsForRelation(Guid relationId, CancellationToken cancellationToken = default)
		{
			return await mMobileServiceClient.CollisionLock.ExecuteLocked(async () =>
			{
				using var context = new PdaContext();
				// The debtor is the relation's HoofdRelatieId; it is null when the relation is not
				// found or has no head relation.
				var debtor = context.Relatie.FirstOrDefault(x => x.RelatieId == relationId)?.HoofdRelatieId;
				{

					// Not executed on its own; it is composed into the query below as the right
					// side of the group join.
					var extraCheckListActionsForDebtor = context.KeuringsCheckListExtraHandelingenDebiteur.Where(x => x.EhDebiteurId == debtor);

					// Filters active objects of the relation that have at least one action with an
					// ExtraHandelingId, flattens them into object/action pairs, then left-joins
					// the debtor overrides on head relation id plus action id, so a pair without
					// an override yields a null ehd. The date argument is the latest inspection
					// date whose checklist answer for that action equals its approved answer, or
					// the default when none exists; missing frequency and build year fall back to
					// 0 and 1970, and the third-language description falls back to Omschrijving.
					var allInfo = context.KeuringsObject
						.Where(k => k.RelatieId == relationId && k.Actief && k.CheckListAdditionalActions.Any(q => q.ExtraHandelingId != null))
						.Include(k => k.ObjectType)
						.Include(k => k.ObjectCategory)
						.Include(k => k.ObjectKind)
						.Include(k => k.ObjectBrand)
						.SelectMany(x => x.CheckListAdditionalActions.DefaultIfEmpty(), (ko, eh) => new { ko, eh })
						.GroupJoin(extraCheckListActionsForDebtor, e => new { RelatieId = e.ko.Relatie.HoofdRelatieId.Value, ExtraHandelingId = e.eh.ExtraHandelingId }, ehd => new { RelatieId = ehd.EhDebiteurId, ExtraHandelingId = ehd.EhId },
							(ko, ehd) => new { ko, ehd })
						.SelectMany(x => x.ehd.DefaultIfEmpty(), (ko, ehd) => new { ko.ko.eh, ko.ko.ko, ehd })
						.Select(ko => new AdditionalActionsFromObject(
							ko.ko.InspectionResults
								.Where(x => x.InspectionResultCheckList.ExtraHandelingId == ko.eh.ExtraHandelingId && x.InspectionResultCheckList.Antwoord == x.InspectionResultCheckList.AntwoordGoedgekeurd)
								.OrderByDescending(i => i.Keuringsdatum)
								.Select(i => i.Keuringsdatum)
								.FirstOrDefault(),
							ko.ko.KeuringsFrequentie ?? 0,
							ko.ehd == null
								? ko.eh.AdditionalAction.Frequentie ?? 0
								: ko.ehd.EhFrequentie ?? 0,
							ko.ehd == null
								? ko.eh.AdditionalAction.Repeterend ?? false
								: ko.ehd.EhHerhalend ?? false,
							Globals.UseThirdLanguage
								? ko.eh.AdditionalAction.ThirdLanguageDescription ?? ko.eh.AdditionalAction.Omschrijving
								: ko.eh.AdditionalAction.Omschrijving,
							ko.eh.ExtraHandelingId,
							ko.ko,
							null,
							ko.ko.Bouwjaar ?? 1970

							))
						.ToListAsync(cancellationToken);

					// Awaited inside the using scope so the context stays alive until the list is
					// materialised.
					return await allInfo;
				}

			}, cancellationToken);
		}

		/// <summary>
		/// Returns the distinct categories of the relation's active objects that pass the
		/// service-order filter, ordered by description.
		/// </summary>
		public async Task<List<StamtabelKeuringsObjectKenmerk>> GetUsedCategoriesForServiceOrder(Guid serviceOrderId)
		{
			return await mMobileServiceClient.CollisionLock.ExecuteLocked(async () =>
			{
				using var context = new PdaContext();
				// Both collections are included because GetFilterExpressionForServiceOrder reads
				// them; Single throws unless exactly one order matches the id.
				var serviceOrder = context.ServiceOrder
					.Include(s => s.InspectionObjectCategories)
					.Include(s => s.PartsRequests)
					.Single(s => s.ServiceOrderId == serviceOrderId);
				return await context.KeuringsObject
					.Where(k => k.Actief && k.RelatieId == serviceOrder.RelatieId)
					.Where(GetFilterExpressionForServiceOrder(serviceOrder))
					.Select(k => k.ObjectCategory)
					.Distinct()
					.OrderBy(k => k.Omschrijving)
					.ToListAsync();
			});
		}

		public async Task<List<StamtabelKeuringsObjectKenmerk>> GetUsedCategoriesForRelatie(Guid relationId)
		{
			return await mMobileServiceClient.CollisionLock.ExecuteLocked(async () =>
			{
				using var context = new PdaContext();
				return await context.KeuringsObject
					.Where(k => k.Actief && k.RelatieId == relationId)
					.Select(k => k.ObjectCategory)
					.Distinct()
					.OrderBy(k => k.Omschrijving)
					.ToListAsync();
			});
		}

		/// <summary>
		/// For each object that passes the service-order filter, takes its most recent inspection
		/// result from any other service order and keeps those whose StatusId equals stateId.
		/// </summary>
		public async Task<List<KeuringsResultaat>> GetPreviousInspectionResultByStateForInspectionObjectsPartOfServiceOrder(Guid serviceOrderId, int stateId)
		{
			return await mMobileServiceClient.CollisionLock.ExecuteLocked(async () =>
			{
				using var context = new PdaContext();
				var serviceOrder = context.ServiceOrder
					.Include(s => s.InspectionObjectCategories)
					.Include(s => s.PartsRequests)
					.Single(s => s.ServiceOrderId == serviceOrderId);
				return await context.KeuringsObject
					.Where(k => k.Actief && k.RelatieId == serviceOrder.RelatieId)
					.Where(GetFilterExpressionForServiceOrder(serviceOrder))
					.Select(k => k.InspectionResults.Where(i => i.ServiceOrderId != serviceOrderId).OrderByDescending(i => i.Keuringsdatum).FirstOrDefault())
					.Where(i => i.StatusId == stateId)
					.ToListAsync();
			});
		}

		/// <summary>
		/// Same as the service-order variant but over all active objects of the relation;
		/// serviceOrderId only serves to exclude that order's own results.
		/// </summary>
		public async Task<List<KeuringsResultaat>> GetPreviousInspectionResultByStateForAllInspectionObjectOfRelation(Guid serviceOrderId, Guid relationId, int stateId)
		{
			return await mMobileServiceClient.CollisionLock.ExecuteLocked(async () =>
			{
				using var context = new PdaContext();
				return await context.KeuringsObject
					.Where(k => k.Actief && k.RelatieId == relationId)
					.Select(k => k.InspectionResults.Where(i => i.ServiceOrderId != serviceOrderId).OrderByDescending(i => i.Keuringsdatum).FirstOrDefault())
					.Where(i => i.StatusId == stateId)
					.ToListAsync();
			});
		}

		/// <summary>
		/// Like the state variant, but matches the latest earlier result on its follow-up action id
		/// instead of its status.
		/// </summary>
		public async Task<List<KeuringsResultaat>> GetPreviousInspectionResultByFollowupActionForInspectionObjectsPartOfServiceOrder(Guid serviceOrderId, Guid followupActionId)
		{
			return await mMobileServiceClient.CollisionLock.ExecuteLocked(async () =>
			{
				using var context = new PdaContext();
				var serviceOrder = context.ServiceOrder
					.Include(s => s.InspectionObjectCategories)
					.Include(s => s.PartsRequests)
					.Single(s => s.ServiceOrderId == serviceOrderId);
				return await context.KeuringsObject
					.Where(k => k.Actief && k.RelatieId == serviceOrder.RelatieId)
					.Where(GetFilterExpressionForServiceOrder(serviceOrder))
					.Select(k => k.InspectionResults.Where(i => i.ServiceOrderId != serviceOrderId).OrderByDescending(i => i.Keuringsdatum).FirstOrDefault())
					.Where(i => i.VervolgAktieId == followupActionId)
					.ToListAsync();
			});
		}

		public async Task<List<KeuringsResultaat>> GetPreviousInspectionResultByFollowupActionForAllInspectionObjectOfRelation(Guid serviceOrderId, Guid relationId, Guid followupActionId)
		{
			return await mMobileServiceClient.CollisionLock.ExecuteLocked(async () =>
			{
				using var context = new PdaContext();
				return await context.KeuringsObject
					.Where(k => k.Actief && k.RelatieId == relationId)
					.Select(k => k.InspectionResults.Where(i => i.ServiceOrderId != serviceOrderId).OrderByDescending(i => i.Keuringsdatum).FirstOrDefault())
					.Where(i => i.VervolgAktieId == followupActionId)
					.ToListAsync();
			});
		}

		/// <summary>
		/// Picks a predicate by the order's TypeBon; the first listed type falls through to the
		/// parts-request check below, while every other branch returns directly.
		/// </summary>
		private Expression<Func<KeuringsObject, bool>> GetFilterExpressionForServiceOrder(ServiceOrder serviceOrder)
		{
			Expression<Func<KeuringsObject, bool>> defaultExpression = x => true;

			// True when the object needs action, or when any of its results belongs to this
			// service order; the ordering does not affect that existence test.
			Expression<Func<KeuringsObject, bool>> isActionNeeded = inspectionObject => inspectionObject.ReparatieStatusId == (int) Constants.RepairState.ActionNeeded ||
																						inspectionObject.InspectionResults.OrderByDescending(d => d.Keuringsdatum)
																							.FirstOrDefault(i => i.ServiceOrderId.HasValue && i.ServiceOrderId.Value == serviceOrder.ServiceOrderId) != null;

			// Guid.ToString yields lowercase hex, so the value is upper-cased to match the case
			// labels.
			switch (serviceOrder.TypeBon.ToString().ToUpper())
			{
				case "68ADA61C-13F1-41EA-AB67-69040FC0B199":
					break;
				case "D179403A-C7CD-DD11-83AA-0013216BF032":
					return isActionNeeded;
				case "692A6344-C7CD-DD11-83AA-0013216BF032":
					// Keeps objects already inspected for this order or created after the order
					// was created.
					return inspectionObject => inspectionObject.InspectionResults.OrderByDescending(d => d.Keuringsdatum).FirstOrDefault(i => i.ServiceOrderId.HasValue && i.ServiceOrderId.Value == serviceOrder.ServiceOrderId) != null ||
											   inspectionObject.CreatedAt > serviceOrder.CreatedAt;
				default:
					// An order without categories filters nothing.
					if (!serviceOrder.InspectionObjectCategories.Any())
						return defaultExpression;

					// Category and frequency are each checked against the whole category list, not
					// as a pair from one row; objects with a result for this order match
					// regardless.
					return inspectionObject => (inspectionObject.Categorieid != null &&
												serviceOrder.InspectionObjectCategories.Select(y => y.KeuringsObjectCategorieId).Contains(inspectionObject.Categorieid.Value) &&
												inspectionObject.KeuringsFrequentie != null && serviceOrder.InspectionObjectCategories.Select(y => y.KeuringsObjectFrequentie)
													.Contains(inspectionObject.KeuringsFrequentie.Value)) ||
											   inspectionObject.InspectionResults.OrderByDescending(d => d.Keuringsdatum)
												   .FirstOrDefault(i => i.ServiceOrderId.HasValue && i.ServiceOrderId.Value == serviceOrder.ServiceOrderId) != null;
			}

			// Reached only for the first type: when an offer exists and a parts request points at
			// an object, only objects named in those requests match; otherwise the action-needed
			// rule applies.
			if (serviceOrder.PartsRequests.Any(p => p.KoId.HasValue) && serviceOrder.OfferteId != null)
			{
				return inspectionObject => serviceOrder.PartsRequests.Any(partsRequest => partsRequest.KoId.Equals(inspectionObject.KeuringsObjectId));
			}

			return isActionNeeded;
		}

		/// <summary>
		/// Returns the highest LoopRouteNr among the relation's active objects whose category is
		/// not a sub-object category, plus one, e.g. 14 gives 15; with no such objects or only null
		/// numbers it gives 1.
		/// </summary>
		private async Task<int> DetermineNewWalkingRouteNumber(Guid relationId)
		{
			return await mMobileServiceClient.CollisionLock.ExecuteLocked(async () =>
			{
				using var context = new PdaContext();

				var mostRecent = await context.KeuringsObject
					.Where(i => i.Actief && i.RelatieId == relationId && !context.SubObjectCategorie.Any(s => s.SubObjectCategorieId == i.Categorieid))
					.OrderByDescending(i => i.LoopRouteNr)
					.Select(i => i.LoopRouteNr)
					.FirstOrDefaultAsync();

				return (mostRecent ?? 0) + 1;
			});
		}

		private async Task<int> DetermineNewSubObjectNumber(Guid parentId)
		{

			return await mMobileServiceClient.CollisionLock.ExecuteLocked(async () =>
			{
				using var context = new PdaContext();

				// Inactive children are not counted, e.g. two active and one inactive child give
				// 3.
				return await context.KeuringsObject.Where(i => i.Actief && i.Parentid == parentId).CountAsync() + 1;
			});
		}


		/// <summary>
		/// Returns the next cylinder number for a parent, zero-padded to two digits, e.g. highest
		/// "09" gives "10" and "7" gives "08".
		/// </summary>
		private async Task<string> DetermineNewSubObjectCylinderNumber(Guid parentId)
		{

			return await mMobileServiceClient.CollisionLock.ExecuteLocked(async () =>
			{
				string mostRecent;
				using (var context = new PdaContext())
				{
					// The values are loaded first and then ordered in memory because int.TryParse
					// cannot be translated to SQL; non-numeric values rank as 0, and int.Parse
					// below throws if the top-ranked value is not numeric.
					mostRecent = (await context.KeuringsObject.Where(i => i.Actief && i.Parentid == parentId)
						.Select(i => i.Cilindernummer)
						.ToListAsync())
						.OrderByDescending(x => int.TryParse(x, out var n) ? n : 0)
						.FirstOrDefault();
				}

				// Set cylinder number to '1'
				if (mostRecent == null)
				{
					return 1.ToString().PadLeft(2, '0');
				}

				// Set cylinder number to most recent + 1
				return (int.Parse(mostRecent) + 1).ToString().PadLeft(2, '0');
			});
		}

		/// <summary>
		/// True only when the setting exists and its value parses as true; a missing or unparsable
		/// value gives false.
		/// </summary>
		public async Task<bool> ShowAmountOfObject()
		{
			var amountOfObjects = await mPdaSettingsService.GetSetting("configAssignNextInspectionDate");
			return bool.TryParse(amountOfObjects?.Value, out var show) && show;
		}


		public Task<List<ReparatieStatus>> GetRepairStatuses()
		{
			return mRepairstateService.GetAllAsync();
		}

		public Task<List<SubObjectCategorie>> GetSubObjectCategories()
		{
			return mSubobjectCategoryService.GetAllAsync();
		}

		/// <summary>
		/// For each generated number, copies the object with bulkCopy set, so the category check in
		/// Copy is skipped, and places the copy at the original route number plus the number's key.
		/// </summary>
		public async Task CopyBulkAsync(Licentie license, Guid inspectionObjectId, Guid serviceOrderId, Guid relationId, Medewerker engineer, Guid? warehouseId, int amount, string number, bool basedOnChecklist, KeuringsStatus status, EventHandler<int> counter = null, object eventSender = null)
		{
			var inspectionObject = await GetAsync(x => x.KeuringsObjectId == inspectionObjectId);
			var serviceOrder = await mServiceOrderService.GetAsync(x => x.ServiceOrderId == serviceOrderId);

			// Each entry's Key is added to the route number and its Value becomes the new object
			// number.
			var newNumbers = Functions.GetNumbers(number, amount);
			foreach (var newNumber in newNumbers)
			{
				var (copyObject, hasChildren) = await Copy(inspectionObject, false, false, serviceOrderId, relationId, newLoopRouteNumber: inspectionObject.LoopRouteNr + newNumber.Key, newNumber: newNumber.Value, bulkCopy: true);

				if (status != KeuringsStatus.NonSet)
				{
					// A result is created only when a status is given; the last argument is true
					// when the order's type equals the first type that
					// GetFilterExpressionForServiceOrder treats specially.
					await mInspectionResultService.CreateInspectionResult(license, copyObject, engineer, serviceOrderId, warehouseId, status, false, DateTime.Now, Constantes.KeuringsType.Inspection, !basedOnChecklist, serviceOrder.TypeBon == new Guid("68ADA61C-13F1-41EA-AB67-69040FC0B199"));

					if (hasChildren)
					{
						// Sub objects are reloaded from the store because Copy returns only the
						// flag that children were copied.
						var subObjects = await GetAllAsync(x => x.Parentid == copyObject.KeuringsObjectId);
						foreach (var subObject in subObjects)
							await mInspectionResultService.CreateInspectionResult(license, subObject, engineer, serviceOrderId, warehouseId, status, false, DateTime.Now, Constantes.KeuringsType.Inspection, !basedOnChecklist, serviceOrder.TypeBon == new Guid("68ADA61C-13F1-41EA-AB67-69040FC0B199"));
					}
				}

				// Reports Count minus Key, with 0 mapped to 1, e.g. Count 5 and Key 2 report 3.
				var invokeValue = newNumbers.Count - newNumber.Key;
				counter?.Invoke(eventSender, invokeValue == 0 ? 1 : invokeValue);
			}
		}

		/// <summary>
		/// Clones an object under a new id, adjusts number, build year, serial and route number,
		/// saves it, copies its sub objects and, outside bulk copy, adds any missing category to
		/// the service order.
		/// </summary>
		public async Task<(KeuringsObject, bool)> Copy(KeuringsObject original, bool addCopyText, bool increaseWalkingNumber, Guid serviceOrderId, Guid relationId, short? newBuildYear = null, int? newLoopRouteNumber = null, string newNumber = null, bool copySubObjects = true, bool bulkCopy = false)
		{
			var newObject = original.Clone();

			var newId = Guid.NewGuid();
			newObject.Id = newId.ToString();
			newObject.KeuringsObjectId = newId;

			if (!string.IsNullOrWhiteSpace(newNumber))
				newObject.Nummmer = newNumber;

			if (addCopyText)
				newObject.Nummmer += AppResources.KoLvKopieObject;

			// Applied after the copy suffix, so a number longer than 24 characters keeps only its
			// first 24, which can cut the suffix.
			if (newObject.Nummmer?.Length > 24)
				newObject.Nummmer = newObject.Nummmer.Substring(0, 24);

			// When the setting forces scanning and no explicit number was passed, a copied main
			// object gets an empty number; sub objects keep theirs.
			if (bool.TryParse((await mPdaSettingsService.GetSetting("configForceScanNewObjectNumber"))?.Value, out var hasToScanNumber) && hasToScanNumber)
				if (string.IsNullOrWhiteSpace(newNumber))
					if (!original.Parentid.HasValue)
						newObject.Nummmer = string.Empty;

			if (newBuildYear != null)
				newObject.Bouwjaar = newBuildYear ?? (short)DateTime.Now.Year;

			newObject.Serienummer = "";
			// MaxAsync covers all active objects of the relation, sub objects included, and takes
			// precedence over newLoopRouteNumber.
			if (increaseWalkingNumber)
			{
				var maxLoopRouteNumber = await MaxAsync(q => q.Actief && q.RelatieId == relationId, x => x.LoopRouteNr);
				newObject.LoopRouteNr = maxLoopRouteNumber + 1;
			}
			else
			{
				if (newLoopRouteNumber != null)
					newObject.LoopRouteNr = newLoopRouteNumber.GetValueOrDefault();
			}

			newObject.CreatedAt = DateTime.Now;
			newObject.UpdatedAt = DateTime.Now;

			var hasChildren = false;
			// The new object is saved before its sub objects, which take their parent id, number
			// and route number from it.
			await CreateAsync(newObject);
			if (copySubObjects)
				hasChildren = await CopySubobjectAsync(original, newObject, increaseWalkingNumber, newBuildYear);

			// Bulk copy returns here, leaving the service-order category check out.
			if (bulkCopy)
				return (newObject, hasChildren);

			if (await IsMissingServiceOrderCategories(newObject, serviceOrderId))
			{
				await mServiceOrderService.AddMissingCategoriesToServiceOrder(newObject, serviceOrderId);
			}
			return (newObject, hasChildren);
		}

		/// <summary>
		/// Clones every child of the original, active or not, in Nummmer order, so "A.10" sorts
		/// before "A.2", and renumbers them as the new parent's number plus a running counter;
		/// returns false when there are none.
		/// </summary>
		private async Task<bool> CopySubobjectAsync(KeuringsObject original, KeuringsObject newObject, bool increaseWalkingNumber, short? newBuildYear = null)
		{
			var subobject = await GetAllOrderByAsync(x => x.Nummmer, x => x.Parentid == original.KeuringsObjectId);
			var count = subobject.Any();
			if (!count)
				return false;

			var counter = 0;
			foreach (var o in subobject)
			{
				counter++;
				var newSub = o.Clone();

				var newId = Guid.NewGuid();
				newSub.Id = newId.ToString();
				newSub.KeuringsObjectId = newId;
				newSub.Parentid = newObject.KeuringsObjectId;
				newSub.Nummmer = $"{newObject.Nummmer}.{counter}";
				// Each sub is created before the next iteration, so the lookup sees earlier
				// copies: the first gets "1", the second "2", without the padding
				// DetermineNewSubObjectCylinderNumber applies.
				await mMobileServiceClient.CollisionLock.ExecuteLockedAction(() =>
				{
					using var context = new PdaContext();
					// AsEnumerable moves the numeric ordering into memory, since int.TryParse
					// cannot run in the database.
					var most = (context.KeuringsObject.Where(x => x.Parentid == newObject.KeuringsObjectId && x.Actief).Select(x => x.Cilindernummer).AsEnumerable().OrderByDescending(x => int.TryParse(x, out var n) ? n : 0).FirstOrDefault());
					if (string.IsNullOrWhiteSpace(most))
						most = "0";

					// "0" gives "1", "3" gives "4", and a non-numeric value gives "1".
					newSub.Cilindernummer = string.IsNullOrWhiteSpace(most) ? "1" : (int.TryParse(most, out var count)) ? (count + 1).ToString() : "1";
				});

				if (newBuildYear != null)
					newSub.Bouwjaar = newBuildYear ?? (short)DateTime.Now.Year;

				newSub.Serienummer = "";
				// Sub objects always follow the new parent's route number, whatever their original
				// value was.
				newSub.LoopRouteNr = newObject.LoopRouteNr;
				newSub.CreatedAt = DateTimeOffset.Now;
				newSub.UpdatedAt = DateTimeOffset.Now;

				await CreateAsync(newSub);
			}

			return true;
		}

		/// <summary>
		/// Returns true only for a service order of one specific type when the object's category is
		/// neither listed on that order nor a sub-object category.
		/// </summary>
		public async Task<bool> IsMissingServiceOrderCategories(KeuringsObject inspectionObject, Guid serviceOrderId)
		{
			if (serviceOrderId == Guid.Empty)
				return false;

			// An unknown order gives a null type, which fails the comparison below and returns
			// false.
			var typeServiceOrder = (await mServiceOrderService.GetAsync(x => x.ServiceOrderId == serviceOrderId))?.TypeBon;
			if (typeServiceOrder != new Guid("99221831-C7CD-DD11-83AA-0013216BF032"))
				return false;

			var categories = await mServiceOrderCategoryService.GetAllAsync(q =>
				q.ServiceOrderId == serviceOrderId && q.KeuringsObjectCategorieId == inspectionObject.Categorieid);

			// The category is found in the service order
			if (categories.Any())
				return false;

			var subCategory = await mSubobjectCategoryService.GetAllAsync(x => x.SubObjectCategorieId == inspectionObject.Categorieid);

			// The category is a sub category
			if (subCategory.Any())
				return false;

			// The category is not found in both service order and sub category,
			// we need to check if the original category id exists in service order
			var filterInactiveObject = categories.All(x => inspectionObject.Categorieid != null && x.KeuringsObjectCategorieId != inspectionObject.Categorieid);

			return inspectionObject.Categorieid != null && filterInactiveObject;
		}

		/// <summary>
		/// Recomputes Lokatiepad for every object located in the given location or its
		/// sub-locations and returns the new path of an object whose chain passes through the
		/// active location, or an empty string.
		/// </summary>
		public async Task<string> UpdateKeuringsobjectLocations(Domain.Entities.KeuringsObjectLokatie currentKeuringsObjectLokatie, Guid? activeKeuringsObjectLokatieId = null)
		{
			string newLocationPathForCurrent = String.Empty;
			var activeLocationIsChanged = false;

			var allChildren = await mInspectionObjectLocationService.GetAllSubLocationsAsync(currentKeuringsObjectLokatie);
			// The location itself is added so its own objects are found and every upward walk can
			// end at it.
			allChildren.Add(currentKeuringsObjectLokatie);

			var parentLocations = await mInspectionObjectLocationService.GetParentLocations(currentKeuringsObjectLokatie);
			// Parent descriptions are joined root-first with backslashes; with no parents this is
			// empty.
			var fullParentLocationPath = String.Join("\\", parentLocations.Select(x => x.Omschrijving)) ?? "";

			var lokatieIds = allChildren.Select(x => x.LokatieId).ToList();

			var inspectionObjects = await GetAllAsync(x => x.LokatieId != null && lokatieIds.Contains((Guid)x.LokatieId));
			if (!inspectionObjects.Any())
				return newLocationPathForCurrent;

			foreach (var inspectionObject in inspectionObjects)
			{
				var foundAllParents = false;
				var tempTree = new List<Domain.Entities.KeuringsObjectLokatie>();

				var currentLokatieId = inspectionObject.LokatieId;

				do
				{
					// A location outside the loaded subtree ends the walk, so each chain stops at
					// the given location.
					var current = allChildren.FirstOrDefault(x => x.LokatieId == currentLokatieId);
					if (current == null)
						break;

					if (activeKeuringsObjectLokatieId != null && activeKeuringsObjectLokatieId.HasValue && activeKeuringsObjectLokatieId == current.LokatieId)
						activeLocationIsChanged = true;

					// The caller's instance replaces the stored one so its possibly edited
					// description and parent are used.
					if (current.LokatieId == currentKeuringsObjectLokatie.LokatieId)
						current = currentKeuringsObjectLokatie;

					// The walk ends at a root or at a location already visited, which stops a
					// cycle from looping forever.
					if (current.ParentId == null || tempTree.Any(x => x.LokatieId == current.LokatieId))
						foundAllParents = true;
					else
						currentLokatieId = (Guid)current.ParentId;

					tempTree.Add(current);
				} while (!foundAllParents);

				// The chain was built from the object upward, so reversing puts the top location
				// first.
				tempTree.Reverse();

				var pathForThisInspectionObject = fullParentLocationPath + "\\" + string.Join("\\", tempTree.Select(x => x.Omschrijving));
				// E.g. parents "Building\Floor1" and chain "Room2\Cabinet" give
				// "Building\Floor1\Room2\Cabinet"; without parents the leading backslash is
				// removed.
				inspectionObject.Lokatiepad = pathForThisInspectionObject.StartsWith("\\") ? pathForThisInspectionObject.Substring(1) : pathForThisInspectionObject;
				// The flag is reset so only objects whose own walk met the active location set the
				// result; when several do, the last one wins.
				if (activeLocationIsChanged)
				{
					newLocationPathForCurrent = inspectionObject.Lokatiepad;
					activeLocationIsChanged = false;
				}

				await UpdateAsync(inspectionObject);
			}

			return newLocationPathForCurrent;
		}
	}
}

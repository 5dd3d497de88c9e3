/*
 * Builds one row of an inspection-object list, including the row's status colours, icon and text,
 * and, for parent rows, a combined status over the row's child rows. The constructor takes the
 * object, the service order and the services. Initialize then fills the display fields from
 * result, repair-status and choice lists already in memory, and attaches and initializes the child
 * rows. ReloadAsync later re-reads the object and its latest result through the services and
 * reloads every child row. Call Initialize first, because DetermineTotalState reads
 * SubInspectionObjects, and only LoadChildren assigns that list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using EvbeVo.v2.Client.Domain.Entities;
using EvbeVo.v2.Client.Domain.Services.Helpers;
using EvbeVo.v2.Client.Domain.Services.Interfaces;
using EvbeVo.v2.Client.Extensions.Helper;
using static EvbeVo.v2.Shared.Common.Constantes;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace EvbeVo.v2.Client.ViewModels.KeuringsObject
{
    using KeuringsResultaat = global::EvbeVo.v2.Client.Domain.Entities.KeuringsResultaat;
    public class KeuringsObjectListItem : ReactiveObject
    {
        /// <summary>
        /// Results are split by this id: those for this order set Status, and those for other
        /// orders or no order set LastStateColor.
        /// </summary>
        private readonly Guid mServiceOrderId;
        private readonly IInspectionObjectService mInspectionObjectService;
        private readonly IInspectionResultService mInspectionResultService;
        /// <summary>
        /// The constructor does not check this list for null; Initialize reads it directly, while
        /// ReloadAsync treats null as no match.
        /// </summary>
        private readonly List<SubObjectCategorie> mSubobjectCategories;
        private readonly bool mShowObjectAmount;
        /// <summary>
        /// Child rows of a parent; an empty list for child rows and for rows initialized without
        /// children.
        /// </summary>
        public List<KeuringsObjectListItem> SubInspectionObjects { get; private set; }
        [Reactive]
        public KeuringsStatus Status { get; set; }
        [Reactive]
        public KeuringsStatus? TotalStatus { get; set; }
        [Reactive]
        public Color TotalItemColor { get; set; }
        [Reactive]
        public string TotalIcon { get; set; }
        [Reactive]
        public Domain.Entities.KeuringsObject KeuringsObject { get; set; }
        public string Soort { get; set; }
        public string Type { get; set; }
        /// <summary>
        /// Can only be set from outside; SoortEnType is its only reader.
        /// </summary>
        public string Merk { private get; set; }
        public string TypeSnelcode { get; set; }
        public Guid TypeGuid { get; set; }
        public Guid SoortGuid { get; set; }
        [Reactive]
        public KeuringsResultaat LastKeuringsResultaat { get; set; }
        [Reactive]
        public Color ItemColor { get; set; }
        [Reactive]
        public Color LastStateColor { get; set; }
        [Reactive]
        public Color RepairStateColor { get; set; }
        [Reactive]
        public string Icon { get; set; }
        public string AnnotationMapIcon => "\uF689";
        public bool HasAnnotations { get; set; }
        /// <summary>
        /// Reads the preference on every get. For example, with Aantal 2, Soort "A", Type "B" and
        /// the brand preference off, the result is "2× A - B"; with Aantal null the prefix is left
        /// out.
        /// </summary>
        public string SoortEnType
        {
            get
            {
                if (Aantal.HasValue)
                    return $"{Aantal}× {(Preferences.Get("ShowBrandInObjectList", false) ? Soort + " - " + Merk + " - " + Type : Soort + " - " + Type)}";
                else
                    return Preferences.Get("ShowBrandInObjectList", false) ? Soort + " - " + Merk + " - " + Type : Soort + " - " + Type;
            }
        }
        /// <summary>
        /// Null when KeuringsObject is null, which ReloadAsync can cause.
        /// </summary>
        public string Key => KeuringsObject?.Id;
        [Reactive]
        public bool IsParent { get; set; }
        [Reactive]
        public bool ShowLastStateColor => !IsParent;
        [Reactive]
        public bool IsChild { get; set; }
        [Reactive]
        public int? Aantal { get; set; }

        /// <summary>
        /// Each checked argument that is null throws an ArgumentException whose message is the
        /// parameter name. subObjectCategories is not checked. HasAnnotations is computed only
        /// here, so ReloadAsync does not refresh it.
        /// </summary>
        public KeuringsObjectListItem(Domain.Entities.KeuringsObject inspectionObject, Guid? serviceOrderId, IInspectionObjectService inspectionObjectService, IInspectionResultService inspectionResultService, List<SubObjectCategorie> subObjectCategories, bool showObjectAmount)
        {
            KeuringsObject = inspectionObject ?? throw new ArgumentException(nameof(inspectionObject)); ;
            mServiceOrderId = serviceOrderId ?? throw new ArgumentException(nameof(serviceOrderId));
            mInspectionObjectService = inspectionObjectService ?? throw new ArgumentException(nameof(inspectionObjectService)); ;
            mInspectionResultService = inspectionResultService ?? throw new ArgumentException(nameof(inspectionResultService)); ;
            mSubobjectCategories = subObjectCategories;
            mShowObjectAmount = showObjectAmount;
            HasAnnotations = inspectionObject.Annotations.Any();
        }

        public void Initialize(List<KeuringsResultaat> inspectionResults, List<ReparatieStatus> repairStatuses, List<Keuzelijst> stateChoises, List<KeuringsObjectListItem> children = null)
        {
            Type = KeuringsObject.ObjectType?.Omschrijving;
            TypeSnelcode = KeuringsObject.ObjectType?.Verkortecode;
            Merk = KeuringsObject.ObjectBrand?.Omschrijving;
            Soort = Globals.UseThirdLanguage? KeuringsObject.ObjectKind?.ThirdLanguageDescription: KeuringsObject.ObjectKind?.Omschrijving;
            TypeGuid = KeuringsObject.Typeid ?? Guid.Empty;
            SoortGuid = KeuringsObject.Soortid ?? Guid.Empty;
            // A row is a parent when its category is listed as a parent category and it has no
            // Parentid. It is a child when its category is listed as a sub-category and it has a
            // Parentid. A row can be neither.
            IsParent = (mSubobjectCategories.Any(x => x.CategorieId == KeuringsObject.Categorieid) && KeuringsObject.Parentid == null);
            IsChild = (mSubobjectCategories.Any(x => x.SubObjectCategorieId == KeuringsObject.Categorieid) && KeuringsObject.Parentid != null);
            // Takes the newest result by Keuringsdatum among those for this object and this
            // service order; it is null when there are none.
            LastKeuringsResultaat = inspectionResults.Where(d => d.KeuringsObjectId == KeuringsObject.KeuringsObjectId && d.ServiceOrderId != null && d.ServiceOrderId == mServiceOrderId).OrderByDescending(d => d.Keuringsdatum).FirstOrDefault();
            Status = Functions.Parse((LastKeuringsResultaat?.StatusId).GetValueOrDefault(), KeuringsStatus.NoInspection);
            ItemColor = (Color)BusinessLogic.ModelFunctions.InspectionResultStatics.ColorToDisplay(Status).iconColor;
            Icon = BusinessLogic.ModelFunctions.InspectionResultStatics.ColorToDisplay(Status).iconText;
            // Must run before DetermineTotalState, because the total reads each child's
            // LastKeuringsResultaat, which the child's own Initialize sets.
            LoadChildren(inspectionResults, repairStatuses, stateChoises, children);
            DetermineTotalState();
            var lastInspectionResultFromOtherOrder = inspectionResults.Where(d => d.KeuringsObjectId == KeuringsObject.KeuringsObjectId && (d.ServiceOrderId == null || d.ServiceOrderId != mServiceOrderId)).OrderByDescending(d => d.Keuringsdatum).FirstOrDefault();
            // When there is no earlier result or no matching LijstId, the code is 0.
            // Color.FromUint reads the value as ARGB, so 0 gives a fully transparent colour.
            LastStateColor = Color.FromUint((uint)(stateChoises.FirstOrDefault(x => x.LijstId == (int?)lastInspectionResultFromOtherOrder?.StatusId)?.ColorCode ?? 0));
            RepairStateColor = Color.FromUint((uint)(repairStatuses.FirstOrDefault(q => q.ReparatieStatusId == KeuringsObject?.ReparatieStatusId)?.ColorCode ?? 0));
            // When amounts are shown, a null object Aantal becomes 1. When they are not shown,
            // Aantal is null, so SoortEnType drops the count prefix.
            Aantal = mShowObjectAmount ? KeuringsObject.Aantal ?? 1 : (int?)null;
        }

        /// <summary>
        /// Unlike Initialize, this method fetches the object again with its category, kind, type
        /// and brand, and asks the result service for the latest result instead of filtering lists.
        /// </summary>
        public async Task ReloadAsync()
        {
            if (mInspectionObjectService == null)
                return;

            var keuringsObject = await mInspectionObjectService.GetByIdAsync(KeuringsObject.KeuringsObjectId, k => k.ObjectCategory, k => k.ObjectKind, k => k.ObjectType, k => k.ObjectBrand);
            // Assigned even when the fetch returns null; the block below is then skipped, and
            // Status is recomputed from the previous LastKeuringsResultaat.
            KeuringsObject = keuringsObject;

            if (KeuringsObject != null)
            {
                Type = KeuringsObject.ObjectType?.Omschrijving;
                TypeSnelcode = KeuringsObject.ObjectType?.Verkortecode;
                Merk = KeuringsObject.ObjectBrand?.Omschrijving;
                Soort = Globals.UseThirdLanguage ? KeuringsObject.ObjectKind?.ThirdLanguageDescription : KeuringsObject.ObjectKind?.Omschrijving;
                TypeGuid = KeuringsObject.Typeid ?? Guid.Empty;
                SoortGuid = KeuringsObject.Soortid ?? Guid.Empty;
                IsParent = (mSubobjectCategories?.Any(x => x.CategorieId == KeuringsObject.Categorieid) == true && KeuringsObject.Parentid == null);
                IsChild = (mSubobjectCategories?.Any(x => x.SubObjectCategorieId == KeuringsObject.Categorieid) == true && KeuringsObject.Parentid != null);

                if (mInspectionResultService != null)
                    LastKeuringsResultaat = await mInspectionResultService.GetMostRecentInspectionResultForInspectionObject(KeuringsObject.KeuringsObjectId, mServiceOrderId);
            }

            Status = Functions.Parse((LastKeuringsResultaat?.StatusId).GetValueOrDefault(), KeuringsStatus.NoInspection);
            ItemColor = (Color)BusinessLogic.ModelFunctions.InspectionResultStatics.ColorToDisplay(Status).iconColor;
            Icon = BusinessLogic.ModelFunctions.InspectionResultStatics.ColorToDisplay(Status).iconText;
            if (SubInspectionObjects?.Any() == true)
            {
                // Child rows reload at the same time on thread-pool threads, so their reactive
                // properties are set from those threads. Awaiting all of them before
                // DetermineTotalState lets the total use the fresh child results.
                await Task.WhenAll(
                SubInspectionObjects
                    .Select(s => Task.Run(async () => await s.ReloadAsync()))
                    .ToArray());
            }
            DetermineTotalState();
        }
        /// <summary>
        /// The given list is kept as it is passed in. Children are initialized without a children
        /// argument, so they get empty sub-lists and no deeper level is loaded.
        /// </summary>
        private void LoadChildren(List<KeuringsResultaat> inspectionResults, List<ReparatieStatus> repairStatuses, List<Keuzelijst> stateChoises, List<KeuringsObjectListItem> children)
        {
            if (IsChild || children == null)
            {
                SubInspectionObjects = new List<KeuringsObjectListItem>();
                return;
            }

            SubInspectionObjects = children;
            SubInspectionObjects.ForEach(s => s.Initialize(inspectionResults, repairStatuses, stateChoises));
        }

        /// <summary>
        /// Lets a caller pass on a PropertyChanged event by forwarding its property name to
        /// ReactiveUI's change notification.
        /// </summary>
        public void RaisePropertyChanged(System.ComponentModel.PropertyChangedEventArgs e)
        {
            this.RaisePropertyChanged(e.PropertyName);
        }
        private void DetermineTotalState()
        {
            if (!IsParent)
                return;

            KeuringsStatus totalState = KeuringsStatus.Approved;

            if (LastKeuringsResultaat == null || SubInspectionObjects.Any(c => c.LastKeuringsResultaat == null))
            {
                totalState = KeuringsStatus.NoInspection;
            }
            else if (IsNotReadyForUse(LastKeuringsResultaat) || SubInspectionObjects.Any(s => IsNotReadyForUse(s.LastKeuringsResultaat)))
            {
                totalState = KeuringsStatus.NotReadyForUse;
            }
            else if (LastKeuringsResultaat?.StatusId == (int)KeuringsStatus.Rejected || SubInspectionObjects.Any(c => c.LastKeuringsResultaat?.StatusId == (int)KeuringsStatus.Rejected))
            {
                totalState = KeuringsStatus.Rejected;
            }
            TotalStatus = totalState;
            TotalItemColor = (Color)BusinessLogic.ModelFunctions.InspectionResultStatics.ColorToDisplay(TotalStatus.GetValueOrDefault()).iconColor;
            TotalIcon = BusinessLogic.ModelFunctions.InspectionResultStatics.ColorToDisplay(TotalStatus.GetValueOrDefault()).iconText;
        }



        /// <summary>
        /// A NotReadyForUse result whose VervolgAktieId is one of the three VERVOLGAKTIE_ constants
        /// does not count. For example, a parent in that state whose children are all Approved gets
        /// a TotalStatus of Approved, because its status also fails the Rejected check.
        /// </summary>
        private bool IsNotReadyForUse(KeuringsResultaat inspectionResult)
        {
            return inspectionResult.StatusId == (int)KeuringsStatus.NotReadyForUse && !(inspectionResult?.VervolgAktieId == VERVOLGAKTIE_VERVANGEN || inspectionResult?.VervolgAktieId == VERVOLGAKTIE_SERVICEWISSEL || inspectionResult?.VervolgAktieId == VERVOLGAKTIE_SERVICEWISSEL_BEST_BLUSSER);
        }
    }
}

/*
 * Loads, builds and filters the list of inspection objects for the current service order, and
 * adds, reloads and selects single items in it. LoadCurrentServiceOrder fills
 * mCurrentServiceorder, which ReloadObjects and both add methods read, so it has to run before
 * them. ReloadObjects runs its queries on a worker thread, groups sub-objects under their parents,
 * keeps the items that pass the service-order check and then replaces InspectionObjectSource on
 * the main thread. Typed search works in two ways: SetFilterQuery builds an in-memory filter over
 * the loaded items, while ReloadObjects(string) stores a query expression whose setter starts a
 * fresh load. The chosen category filter is kept in ActiveStateFilter.
 */
using EvbeVo.v2.Client.BusinessLogic;
using EvbeVo.v2.Client.Domain.Entities;
using EvbeVo.v2.Client.Domain.Services.Interfaces;
using EvbeVo.v2.Client.Localization;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;
using System.Reactive;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace EvbeVo.v2.Client.ViewModels.KeuringsObject
{
    using KeuringsResultaat = global::EvbeVo.v2.Client.Domain.Entities.KeuringsResultaat;
    using ServiceOrder = global::EvbeVo.v2.Client.Domain.Entities.ServiceOrder;
    public partial class KeuringsObjectenListViewModel : CYSANOScreen
    {
        private ICommand mReloadAllCommand;
        private bool mShowChildObjects;
        private KeuringsObjectListItem mSelectedInspectionObject;
        private KeuringsObjectListItem mSelectedSubInspectionObject;
        private ObservableCollection<KeuringsObjectListItem> mInspectionObjectSource;
        /// <summary>
        /// Holds the category filter from FilterByCategories; ResetFilters and FilterByAll set it
        /// back to null.
        /// </summary>
        private Expression<Func<KeuringsObjectListItem, bool>> mActiveStateFilter;
        /// <summary>
        /// Built by SetFilterQuery from the typed text; null when the text is empty or blank.
        /// </summary>
        private Expression<Func<KeuringsObjectListItem, bool>> mSearchFilterExpression;
        /// <summary>
        /// Backing field of mLoadOnSearchExpression. Writes should go through that property,
        /// because its setter is what starts the reload.
        /// </summary>
        private Expression<Func<Domain.Entities.KeuringsObject, bool>> mLoadOnSearchExpressionBackingField;
        private Expression<Func<KeuringsObjectListItem, bool>> mServiceOrderFilterExpression;
        private AnnotationMaps mSelectedAnnotationMap;

        public ICommand ReloadAllCommand
        {
            get => mReloadAllCommand;
            set
            {
                // The equality check skips the assignment and the PropertyChanged event when the
                // same command is set again; the setters below follow the same pattern.
                if (Equals(mReloadAllCommand, value)) return;

                mReloadAllCommand = value;
                OnPropertyChanged();
            }
        }

        public ICommand InspectionObjectTappedCommand { get; }
        public ICommand InspectionObjectChangedCommand { get; }
        public ICommand SubInspectionObjectChangedCommand { get; }
        public ICommand SearchCommand { get; }

        /// <summary>
        /// Derived from ShowChildObjects and has no field of its own, so it is notified from that
        /// setter.
        /// </summary>
        public bool ShowMainObjects => !ShowChildObjects;

        public bool ShowChildObjects
        {
            get => mShowChildObjects;
            set
            {
                if (mShowChildObjects == value)
                    return;

                mShowChildObjects = value;
                // Both names are raised because changing the flag flips ShowMainObjects as well.
                OnPropertyChanged(nameof(ShowMainObjects));
                OnPropertyChanged(nameof(ShowChildObjects));
            }
        }

        public KeuringsObjectListItem SelectedInspectionObject
        {
            get => mSelectedInspectionObject;
            set
            {
                if (Equals(mSelectedInspectionObject, value)) return;

                mSelectedInspectionObject = value;
                OnPropertyChanged();
            }
        }

        public KeuringsObjectListItem SelectedSubInspectionObject
        {
            get => mSelectedSubInspectionObject;
            set
            {
                if (Equals(mSelectedSubInspectionObject, value)) return;

                mSelectedSubInspectionObject = value;
                OnPropertyChanged();
            }
        }

        public ObservableCollection<KeuringsObjectListItem> InspectionObjectSource
        {
            get => mInspectionObjectSource;
            private set
            {
                // ObservableCollection does not override Equals, so this is a reference check.
                // ReloadObjects always assigns a new collection, so every reload raises the event.
                if (Equals(mInspectionObjectSource, value)) return;

                mInspectionObjectSource = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Get-only, so its contents are changed in place. AddNewSubInspectionObject appends to it,
        /// and SetSelectedItem searches it after ShowChildren.
        /// </summary>
        public ObservableCollection<KeuringsObjectListItem> InspectionChildObjectSource { get; }

        public Expression<Func<KeuringsObjectListItem, bool>> ActiveStateFilter
        {
            get => mActiveStateFilter;
            private set
            {
                if (Equals(mActiveStateFilter, value)) return;

                mActiveStateFilter = value;
                OnPropertyChanged();
            }
        }

        public Expression<Func<KeuringsObjectListItem, bool>> SearchFilterExpression
        {
            get => mSearchFilterExpression;
            private set
            {
                if (Equals(mSearchFilterExpression, value)) return;

                mSearchFilterExpression = value;
                OnPropertyChanged();
            }
        }

        public Expression<Func<KeuringsObjectListItem, bool>> ServiceOrderFilterExpression
        {
            get => mServiceOrderFilterExpression;
            private set
            {
                if (Equals(mServiceOrderFilterExpression, value)) return;

                mServiceOrderFilterExpression = value;
                OnPropertyChanged();
            }
        }

        private AnnotationMaps SelectedAnnotationMap
        {
            get => mSelectedAnnotationMap;
            set
            {
                if (Equals(mSelectedAnnotationMap, value)) return;

                mSelectedAnnotationMap = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Sends the object to the matching add path by its Parentid. An object with Parentid set
        /// becomes a sub-item under its parent; an object with Parentid null becomes a new main
        /// item.
        /// </summary>
        public Task<KeuringsObjectListItem> AddNewInspectionObject(Domain.Entities.KeuringsObject inspectionObject)
        {
            if (inspectionObject.Parentid != null)
                return AddNewSubInspectionObject(inspectionObject);

            return AddNewMainInspectionObject(inspectionObject);
        }

        private async Task<KeuringsObjectListItem> AddNewMainInspectionObject(Domain.Entities.KeuringsObject inspectionObject)
        {
            // The sub-object categories and the show-amount setting are fetched again for each
            // added object; the item constructor needs both.
            var subInspectionObjectCategories = await mInspectionObjectService.GetSubObjectCategories();

            var newInspectionObjectListItem = new KeuringsObjectListItem(inspectionObject, mCurrentServiceorder.ServiceOrderId, mInspectionObjectService, mInspectionResultService, subInspectionObjectCategories, await mInspectionObjectService.ShowAmountOfObject());

            // Empty result, repair-status and choice lists and null children are passed because a
            // new object has no inspection history or sub-objects yet.
            newInspectionObjectListItem.Initialize(new List<KeuringsResultaat>(), new List<ReparatieStatus>(), new List<Keuzelijst>(), null);

            // A main object has no parent: it joins the main list itself, which is bound to the
            // view, so it is changed on the main thread.
            await MainThread.InvokeOnMainThreadAsync(() =>
            {
                InspectionObjectSource.Add(newInspectionObjectListItem);
            });

            return newInspectionObjectListItem;
        }

        private async Task<KeuringsObjectListItem> AddNewSubInspectionObject(Domain.Entities.KeuringsObject inspectionObject)
        {
            var subInspectionObjectCategories = await mInspectionObjectService.GetSubObjectCategories();

            var newInspectionObjectListItem = new KeuringsObjectListItem(inspectionObject, mCurrentServiceorder.ServiceOrderId, mInspectionObjectService, mInspectionResultService, subInspectionObjectCategories, await mInspectionObjectService.ShowAmountOfObject());

            newInspectionObjectListItem.Initialize(new List<KeuringsResultaat>(), new List<ReparatieStatus>(), new List<Keuzelijst>(), null);

            // First throws InvalidOperationException when the parent is not in the current main
            // list. ReloadObjects may leave a parent out through the service-order filter, so a
            // maintainer should keep this in mind.
            InspectionObjectSource.First(i => i.KeuringsObject.KeuringsObjectId == inspectionObject.Parentid)
                .SubInspectionObjects
                .Add(newInspectionObjectListItem);

            // The child goes both into the parent's own SubInspectionObjects and into the child
            // list that is shown, so both views contain it.
            await MainThread.InvokeOnMainThreadAsync(() =>
            {
                InspectionChildObjectSource.Add(newInspectionObjectListItem);
            });

            return newInspectionObjectListItem;
        }

        /// <summary>
        /// Searches only the main list. An id of a sub-object, or one that is not loaded, finds
        /// nothing, and the method then returns without reloading.
        /// </summary>
        public async Task ReloadItem(Guid id)
        {
            var item = InspectionObjectSource.FirstOrDefault(i => i.KeuringsObject.KeuringsObjectId == id);

            if (item != null)
            {
                await ReloadItem(item);
            }
        }

        /// <summary>
        /// Finds the list item that matches the entity and scrolls to it. First throws when the
        /// object, or the parent of a sub-object, is not in the lists.
        /// </summary>
        public void SetSelectedItem(Domain.Entities.KeuringsObject inspectionObject)
        {
            KeuringsObjectListItem selectedItem;
            if (inspectionObject.Parentid == null)
            {
                // This is a Main Inspection Object!! Find this item
                selectedItem = InspectionObjectSource.First(i => i.KeuringsObject.KeuringsObjectId == inspectionObject.KeuringsObjectId);
            }
            else
            {
                // This is a Sub Inspection Object!! Find the Main Inspection Object first
                var parent = InspectionObjectSource.First(i =>
                    i.KeuringsObject.KeuringsObjectId == inspectionObject.Parentid);

                // This must run before the lookup below, because InspectionChildObjectSource holds
                // only the children of the parent shown last.
                ShowChildren(parent);

                // Go look for the Sub Inspection Object
                selectedItem = InspectionChildObjectSource.First(i => i.KeuringsObject.KeuringsObjectId == inspectionObject.KeuringsObjectId);
            }

            // Assigns the field directly, so no PropertyChanged is raised for this selection.
            mSelectedItem = selectedItem;

            ScrollToItem(selectedItem);
        }

        public void DoNotShowMenuOnActivate()
        {
            mDoNotShowMenuOnActivate = true;
        }

        private async Task LoadCurrentServiceOrder()
        {
            // The Relatie, InspectionObjectCategories and PartsRequests navigation properties are
            // loaded with the order. The categories are what
            // ShowInspectionObjectInListBasedOnServiceOrderFilter compares against.
            var serviceOrder = await mServiceOrderService.GetByIdAsync(StateManager.CurrentServiceOrder,
                    i => i.Relatie, i => i.InspectionObjectCategories, i => i.PartsRequests);

            mCurrentServiceorder = serviceOrder;
            ServiceOrderType = mCurrentServiceorder?.TypeBon;
            KlantNaam = mCurrentServiceorder.Relatie?.Naam;
        }

        /// <summary>
        /// Reloads one item and keeps IsRefreshing true for the duration. The finally block resets
        /// the flag even when the reload throws; the error is logged and nothing is shown to the
        /// user.
        /// </summary>
        private async Task ReloadItem(KeuringsObjectListItem item)
        {
            try
            {
                IsRefreshing = true;
                
                await item.ReloadAsync();

                // When the child view is open, its list is rebuilt from the reloaded item so that
                // it shows the item's current sub-objects.
                if (ShowChildObjects)
                {
                    ShowChildren(item);
                }

                if (mOpenOrderWhenAllObjectsInspected)
                {
                    // The order counts as complete when every main item's latest result belongs to
                    // the current order. All returns true for an empty list, so an empty main list
                    // also navigates back.
                    if (InspectionObjectSource.All(x => x.LastKeuringsResultaat?.ServiceOrderId == StateManager.CurrentServiceOrder))
                    {
                        // All objects in this order are inspected, so move back to the previous screen.. which should be the order details..
                        await Navigator.GoBackAsync(withAnimation: true);
                    }
                }
            }
            catch (Exception e)
            {
                Logger.WriteError(e);
            }
            finally
            {
                IsRefreshing = false;
            }
        }

        /// <summary>
        /// Repeats the last load-on-search query only when the preference is on and a query has
        /// been stored; in every other case it loads all active objects of the relation.
        /// </summary>
        private async Task ReloadAll()
        {
            if (mLoadObjectsOnSearch && mLoadOnSearchExpression != null)
            {
                await ReloadObjects(mLoadOnSearchExpression);
            }
            else
            {
                await ReloadObjects();
            }
        }

        /// <summary>
        /// Read from Preferences on every access, default false, so a changed setting takes effect
        /// on the next search or reload.
        /// </summary>
        private bool mLoadObjectsOnSearch => Preferences.Get("LoadObjectsOnSearch", false);

        /// <summary>
        /// Its setter stores the new query and starts ReloadObjects with it. Each search builds a
        /// new expression, and expressions compare by reference, so every search triggers a load.
        /// </summary>
        private Expression<Func<Domain.Entities.KeuringsObject, bool>> mLoadOnSearchExpression
        {
            get => mLoadOnSearchExpressionBackingField;
            set
            {
                if (Equals(mLoadOnSearchExpression, value)) return;

                mLoadOnSearchExpressionBackingField = value;
                // The reload task is not awaited, so the setter returns before the load finishes.
                // ReloadObjects catches and reports its own exceptions.
                ReloadObjects(value).ConfigureAwait(false);
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Runs only when the LoadObjectsOnSearch preference is on. It builds a query for the store
        /// and stores it in mLoadOnSearchExpression, whose setter starts the load.
        /// </summary>
        private void ReloadObjects(string searchQuery)
        {
            if (!mLoadObjectsOnSearch)
                return;

            // A numeric query also matches the build year. For "1998" bouwjaar is 1998, so objects
            // built in 1998 match as well as objects with "1998" in any text field. For "pump"
            // bouwjaar is null and only the text fields are compared.
            var bouwjaar = int.TryParse(searchQuery, out var year) ? year : (int?)null;
            // The fields are lowercased before the match, as the query is.
            var query = searchQuery.ToLower();

            // Without a current relation Guid.Empty is compared against RelatieId.
            var relationId = StateManager.CurrentRelatie ?? Guid.Empty;
            Expression<Func<Domain.Entities.KeuringsObject, bool>> filterExpression =
                i => i.Actief && i.RelatieId == relationId
                    && (i.Nummmer.ToLower().Contains(query)
                        || (bouwjaar != null && i.Bouwjaar == bouwjaar)
                        || i.Lokatiepad.ToLower().Contains(query)
                        || i.RijksTypeKeurnummer.ToLower().Contains(query)
                        || i.KlantReferentie.ToLower().Contains(query));

            // Assigning through the property rather than the backing field is what starts
            // ReloadObjects with this filter.
            mLoadOnSearchExpression = filterExpression;
        }

        /// <summary>
        /// Filters the loaded list on the typed text, on the same fields as the search above; an
        /// empty text shows every object.
        /// </summary>
        private Unit SetFilterQuery(string searchQuery)
        {
            // The raw text is kept in mActiveTextFilter even when it is blank.
            mActiveTextFilter = searchQuery;

            if (string.IsNullOrWhiteSpace(searchQuery))
            {
                SearchFilterExpression = null;
                return Unit.Default;
            }

            // Same year rule as the store search: "12" matches Bouwjaar 12 and also any Nummmer
            // such as "A12".
            var bouwjaar = int.TryParse(searchQuery, out var year) ? year : (int?)null;
            var query = searchQuery.ToLower();

            // Null fields are replaced with an empty string first, so ToLower never runs on null
            // and such a field simply does not match.
            SearchFilterExpression = item => (item.KeuringsObject.Nummmer ?? "").ToLower().Contains(query)
                || (bouwjaar != null && item.KeuringsObject.Bouwjaar == bouwjaar)
                || (item.KeuringsObject.Lokatiepad ?? "").ToLower().Contains(query)
                || (item.KeuringsObject.RijksTypeKeurnummer ?? "").ToLower().Contains(query)
                || (item.KeuringsObject.KlantReferentie ?? "").ToLower().Contains(query);

            return Unit.Default;
        }

        /// <summary>
        /// Loads active objects, their annotations, characteristics, results and status lists, and
        /// rebuilds the main list. On failure the user sees an alert, the error is logged, and the
        /// old list stays in place.
        /// </summary>
        private async Task ReloadObjects(
            Expression<Func<Domain.Entities.KeuringsObject, bool>> filterExpression = null)
        {
            try
            {
                IsRefreshing = true;

                // All queries and item building run on a worker thread; only the final assignment
                // to the bound collection is sent to the main thread.
                await Task.Run(async () =>
                {
                    // Every load filters on Actief. The relation condition and the caller's
                    // expression are appended, and all the parts are passed to GetAllAsync
                    // together.
                    var filterParts = new List<Expression<Func<Domain.Entities.KeuringsObject, bool>>>
                    {
                        l => l.Actief
                    };

                    // When the order's RelatieId is Guid.Empty, no relation condition is added, so
                    // active objects of every relation are loaded.
                    if (mCurrentServiceorder.RelatieId != Guid.Empty)
                    {
                        filterParts.Add(l => l.RelatieId == mCurrentServiceorder.RelatieId);
                    }

                    if (filterExpression != null)
                    {
                        filterParts.Add(filterExpression);
                    }

                    var inspectionObjects = await mInspectionObjectService.GetAllAsync(filterParts.ToArray());

                    var objectIds = inspectionObjects.Select(i => i.KeuringsObjectId).ToList();
                    // All annotations of the loaded objects are fetched in one query and split per
                    // object in the loop below.
                    var annotations = await mAnnotationSerivce.GetAllAsync<object>(a => objectIds.Contains(a.KeuringsObject.KeuringsObjectId), a => a.KeuringsObject);

                    // The list items show kind, type and brand and whether an object has
                    // annotations, so these are loaded with each object.
                    foreach (var inspectionObject in inspectionObjects)
                    {
                        // The ??= operator calls the service only when the kind, type or brand is
                        // not set yet, so each object can cost up to three extra lookups.
                        inspectionObject.ObjectKind ??= await mRootTableInspectionObjectCharacteristicService.GetAsync(k => k.KenmerkId == inspectionObject.Soortid);
                        inspectionObject.ObjectType ??= await mRootTableInspectionObjectCharacteristicService.GetAsync(k => k.KenmerkId == inspectionObject.Typeid);
                        inspectionObject.ObjectBrand ??= await mRootTableInspectionObjectCharacteristicService.GetAsync(k => k.KenmerkId == inspectionObject.Merkid);
                        inspectionObject.Annotations = annotations.Where(a => a.KeuringsObject.KeuringsObjectId == inspectionObject.KeuringsObjectId).ToList();
                    }

                    // The results of the listed objects: those of this order give the current
                    // status, the others the colour of the previous state.
                    var inspectionResults = await mInspectionResultService.GetAllAsync(r => objectIds.Contains(r.KeuringsObjectId));
                    var repairStatuses = await mInspectionObjectService.GetRepairStatuses();
                    var stateChoises = await mInspectionResultService.GetInspectionResultStatuses();

                    var subInspectionObjectCategories = await mInspectionObjectService.GetSubObjectCategories();
                    var showObjectAmount = await mInspectionObjectService.ShowAmountOfObject();
                    // The order is copied into a local so that CreateItem and the filter below use
                    // the same order even if the field is changed during the load.
                    var serviceOrder = mCurrentServiceorder;

                    // A local factory, so that parents and children are built with the same shared
                    // lookups without repeating the constructor arguments.
                    KeuringsObjectListItem CreateItem(Domain.Entities.KeuringsObject inspectionObject) =>
                        new KeuringsObjectListItem(inspectionObject, serviceOrder.ServiceOrderId,
                            mInspectionObjectService,
                            mInspectionResultService,
                            subInspectionObjectCategories,
                            showObjectAmount);

                    // Sub-objects are listed under their parent; the main list holds the objects
                    // without a parent in the list.
                    var keuringsObjectenListItem = new List<KeuringsObjectListItem>();
                    // Items without a parent, and items whose parent is not among the loaded
                    // objects, become main items. A child whose parent is inactive or belongs to
                    // another relation is therefore listed at the top level.
                    foreach (var inspectionObject in inspectionObjects.Where(i => i.Parentid == null || !objectIds.Contains(i.Parentid.Value)))
                    {
                        var item = CreateItem(inspectionObject);
                        // Children are the loaded objects whose Parentid equals this object's id.
                        // Only the parent's Initialize receives them.
                        var children = inspectionObjects.Where(c => c.Parentid == inspectionObject.KeuringsObjectId).Select(CreateItem).ToList();

                        item.Initialize(inspectionResults, repairStatuses, stateChoises, children);
                        keuringsObjectenListItem.Add(item);
                    }

                    // This Where is deferred, so the service-order check runs when the
                    // ObservableCollection is constructed on the main thread.
                    var filteredObjects = keuringsObjectenListItem
                        .Where(inspectionObject => ShowInspectionObjectInListBasedOnServiceOrderFilter(inspectionObject, serviceOrder));

                    await MainThread.InvokeOnMainThreadAsync(() =>
                    {
                        InspectionObjectSource = new ObservableCollection<KeuringsObjectListItem>(filteredObjects);
                    });
                });
            }
            catch (Exception e)
            {
                await UserDialogs.AlertAsync(AppResources.FailedToLoadInspectionObjects);
                Logger.WriteError(e);
            }
            finally
            {
                IsRefreshing = false;
            }
        }

        /// <summary>
        /// Returns false when the object has no category or no sub-object configuration exists for
        /// it. Otherwise it returns true when any option of the configured sub-object category
        /// counts, is not a part, and has NietInPlanning false or unset.
        /// </summary>
        private bool ObjectInPlanning(KeuringsObjectListItem inspectionObjectListItem, ServiceOrder serviceOrder)
        {
            var subObjectConfig = DataService.SubObjectCategories
                .FirstOrDefault(x => inspectionObjectListItem.KeuringsObject.Categorieid.HasValue
                                     && x.CategorieId == inspectionObjectListItem.KeuringsObject.Categorieid);

            if (subObjectConfig is null)
                return false;

            return DataService.CategorieOpties.Any(
                x => x.KenmerkId == subObjectConfig.SubObjectCategorieId
                     && !x.NietMeetellen
                     && !x.SubObjectAlsOnderdeel
                     && ((x.NietInPlanning.HasValue && !x.NietInPlanning.Value) || !x.NietInPlanning.HasValue));
        }
        /// <summary>
        /// Shows an item when its category and frequency both appear among the order's
        /// inspection-object categories, or when it already has a last inspection result. Category
        /// and frequency are matched separately across all entries: with entries (A, 12) and (B,
        /// 24), an object of category A with frequency 24 is shown.
        /// </summary>
        private bool ShowInspectionObjectInListBasedOnServiceOrderFilter(KeuringsObjectListItem inspectionObjectListItem, ServiceOrder serviceOrder)
        {
            if ((inspectionObjectListItem.KeuringsObject.Categorieid.HasValue
                 && serviceOrder.InspectionObjectCategories.Select(y => y.KeuringsObjectCategorieId)
                     .Contains(inspectionObjectListItem.KeuringsObject.Categorieid.Value)
                 && inspectionObjectListItem.KeuringsObject.KeuringsFrequentie.HasValue
                 && serviceOrder.InspectionObjectCategories.Select(y => y.KeuringsObjectFrequentie)
                     .Contains(inspectionObjectListItem.KeuringsObject.KeuringsFrequentie.Value))
                || inspectionObjectListItem.LastKeuringsResultaat != null)
                return true;

            return false;
        }

        /// <summary>
        /// Clears the text and category filters but keeps the service-order filter by calling
        /// FilterByServiceOrder again.
        /// </summary>
        private async Task ResetFilters()
        {
            SearchFilterQuery = string.Empty;
            ActiveStateFilter = null;
            await FilterByServiceOrder();
        }

        /// <summary>
        /// Unlike ResetFilters, this also turns the service-order filter off and clears every
        /// filter expression directly.
        /// </summary>
        private void FilterByAll()
        {
            SearchFilterQuery = string.Empty;
            ServiceOrderFilterActive = false;
            SearchFilterExpression = null;
            ActiveStateFilter = null;
            ServiceOrderFilterExpression = null;
        }

        /// <summary>
        /// Lets the user pick one of the listed objects' categories and keeps the objects of that
        /// category.
        /// </summary>
        private async Task FilterByCategories()
        {
            var categories = new List<StamtabelKeuringsObjectKenmerk>();
            // Uses the distinct category ids of the loaded main items only. Ids that the service
            // cannot resolve are left out of the choice list.
            foreach (var categoryId in InspectionObjectSource.Select(x => x.KeuringsObject.Categorieid).Where(x => x.HasValue).Distinct().ToList())
                if (await mRootTableInspectionObjectCharacteristicService.GetAsync(k => k.KenmerkId == categoryId) is { } category)
                    categories.Add(category);

            var result = await UserDialogs.ActionSheetAsync(AppResources.Category, AppResources.CANCEL, null, null,
                categories.Select(x => x.Omschrijving).ToArray());

            // Cancel, or any answer that is not a listed description, gives null and leaves the
            // current filter as it is. When two categories share a description, the first one is
            // used.
            var chosen = categories.FirstOrDefault(x => x.Omschrijving == result);
            if (chosen == null)
            {
                return;
            }

            // Replaces whatever ActiveStateFilter held before with a match on the chosen
            // category's KenmerkId.
            ActiveStateFilter = item => item.KeuringsObject.Categorieid == chosen.KenmerkId;
        }

        private void FilterByInspected()
        {
            // Passes true to FilterByKeuringsStatus; FilterByToInspect below passes false.
            FilterByKeuringsStatus(true);
        }

        private void FilterByToInspect()
        {
            FilterByKeuringsStatus(false);
        }
    }

}

/*
 * Loads a relation's inspection objects and their lookup data, turns them into list items for
 * InspectionObjectSource, and narrows that list by location, result status or follow-up action.
 * InitializeAsync runs first: it checks rights and the service order, builds the location tree,
 * awaits InitializeInspectionObjects, handles RedirectToHistoryId, applies any pending filteredBy
 * filter once, then resets the filters and may load child locations. Every filter path works the
 * same way: it assigns ActiveStateFilter, and sometimes mLoadOnSearchExpression, then rebuilds
 * InspectionObjectSource. The shared state is filteredBy, keuringsResultaatActieID,
 * locationTreeViewModel and those two expressions.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using EvbeVo.v2.Client.BusinessLogic;
using EvbeVo.v2.Client.BusinessLogic.Dialogs;
using EvbeVo.v2.Client.Domain.Entities;
using EvbeVo.v2.Client.Domain.Services.Helpers;
using EvbeVo.v2.Client.ViewModels.Generic;
using Nito.AsyncEx;
using Rg.Plugins.Popup.Pages;
using Syncfusion.SfListView.XForms;
using Syncfusion.Data.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using EvbeVo.v2.Client.BusinessLogic.Interfaces;

namespace EvbeVo.v2.Client.ViewModels.KeuringsObject
{
    public partial class KeuringsObjectenListViewModel : CYSANOScreen
    {
        /// <summary>
        /// Runs when the tree's SelectedItem changes. It limits the list to the selected location
        /// and every location below it, then closes all popups and discards the tree.
        /// </summary>
        async Task GoToLocationFilter()
        {
            // With no selection, or a selection without a location, both filters are left as they
            // are and only the cleanup below runs.
            if (locationTreeViewModel?.SelectedItem?.KeuringsObjectLocatie != null)
            {
                // Collects the location ids that IterateTree yields for each sub-item. The
                // selected location's own id is added next, so objects stored directly on it also
                // match.
                var flattenedIdChildren =
                    locationTreeViewModel.SelectedItem.SubItems.SelectMany(s => IterateTree(s)).ToList();
                flattenedIdChildren.Add(locationTreeViewModel.SelectedItem.KeuringsObjectLocatie.LokatieId);
                if (mLoadObjectsOnSearch)
                {
                    // The same id set is used for loading on search, written against the entity
                    // itself rather than the list item.
                    mLoadOnSearchExpression
                        = e =>
                            flattenedIdChildren
                                .Contains(e.LokatieId);
                                

                }
                // Example: if the selected location has id 5 and its sub-items yield 7 and 9, only
                // items whose object's LokatieId is 5, 7 or 9 pass.
                ActiveStateFilter
                    = item =>
                        flattenedIdChildren
                            .Contains(item
                                .KeuringsObject
                                .LokatieId);


            }

            // PopAllAsync is only called when at least one popup is open.
            if (PopupNavigation.PopupStack.Count > 0)
                await PopupNavigation.PopAllAsync(true);

            // Clearing the field makes the PropertyChanged handler's ReferenceEquals check fail
            // for this instance, so later events from the disposed tree are ignored.
            locationTreeViewModel?.Dispose();
            locationTreeViewModel = null;
        }
        // Loads nescesary data for objects and it's possible('ReparatieStatuses','KeuringsResultaten','Annotaties', etc.) 
        // When the data lists are loaded, it convert it to InspectionObjectListItem and is added to the CollectionView  
        // It uses many datalists to lookup the correct description instead of only get the ID's
        async Task InitializeInspectionObjects(Guid relationId)
        {
            // load all Necessary data and wait for it 
            var keuringsObjectenTask = DataService
                .GetKeuringsObjectenByRelationIdAsync(relationId);

            var annotationsTask = DataService
                .GetKeuringsObjectenAnnotationsByRelationIdAsync(relationId);

            var categoriesTask = DataService
                .GetStamtabelKeuringsObjectKenmerkenAsync(StamtabelKeuringsobjectKenmerken.Categorie);

            var soortenTask = DataService
                .GetStamtabelKeuringsObjectKenmerkenAsync(StamtabelKeuringsobjectKenmerken.Soort);

            var merkenTask = DataService
                .GetStamtabelKeuringsObjectKenmerkenAsync(StamtabelKeuringsobjectKenmerken.Merk);

            var typenTask = DataService
                .GetStamtabelKeuringsObjectKenmerkenAsync(StamtabelKeuringsobjectKenmerken.Type);

            var functiesTask = DataService
                .GetStamtabelKeuringsObjectKenmerkenAsync(StamtabelKeuringsobjectKenmerken.Funktie);

            var subObjectCategoriesTask = DataService
                .GetSubObjectCategorieesForRelationAsync(relationId);

            // Resolves to a boolean saying whether the current user holds this add-only right for
            // the relation. Each item receives it as showAmountOfObject.
            var hasAmountOfInspectionObjects = DataService
                .HasUserRightAsync(relationId,
                    (int) StateManager.CurrentUser.Id,
                    (int) Persona.Securable.Device.Inspections
                        .AantalObjecten.Functionality.AanpasKeuring,
                    (int) Functionality.Berechtigingsniveau.Alleen_Toevoegen);

            var anchors = DataService
                .GetStamtabelKeuringsObjectKenmerkenAsync(
                    StamtabelKeuringsobjectKenmerken.Verbindingsmiddelen_Anker);
                    
            var safetyDiversen = DataService
                .GetStamtabelKeuringsObjectKenmerkenAsync(
                    StamtabelKeuringsobjectKenmerken.Lengte_Strop_Verbindingsmidd);

            var harnassen = DataService
                .GetStamtabelKeuringsObjectKenmerkenAsync(
                    StamtabelKeuringsobjectKenmerken.Lengte_Veiligheidslijn_Verbin);

            var staticRopes = DataService
                .GetStamtabelKeuringsObjectKenmerkenAsync(
                    StamtabelKeuringsobjectKenmerken.Statische_Absorberende_Lengte);

            var positioners = DataService
                .GetStamtabelKeuringsObjectKenmerkenAsync(
                    StamtabelKeuringsobjectKenmerken.Positioneer_Positioner);
            var manometerType = DataService.GetStamtabelKeuringsObjectKenmerkenAsync(StamtabelKeuringsobjectKenmerken.Manometer_Type);
            var manometerGraad = DataService.GetStamtabelKeuringsObjectKenmerkenAsync(StamtabelKeuringsobjectKenmerken.Manometer_Graad);
            var manometerToepassing = DataService.GetStamtabelKeuringsObjectKenmerkenAsync(StamtabelKeuringsobjectKenmerken.Manometer_Toepassing);

            var meetinstrumentTypeMeetinstr = DataService.GetStamtabelKeuringsObjectKenmerkenAsync(StamtabelKeuringsobjectKenmerken.Meetinstr_Type_Meetin);
            var meetinstrumentMerkMeetinstr = DataService.GetStamtabelKeuringsObjectKenmerkenAsync(StamtabelKeuringsobjectKenmerken.Meetinstr_Merk_Meetinstr);
            
            var boutenHardheidsKlasse = DataService.GetStamtabelKeuringsObjectKenmerkenAsync(StamtabelKeuringsobjectKenmerken.Bouten_Hardheidsklasse);
            var typeMeetinstrument = DataService.GetStamtabelKeuringsObjectKenmerkenAsync(StamtabelKeuringsobjectKenmerken.Type_Meetinstrument);
            var werkdrukDrukvat = DataService.GetStamtabelKeuringsObjectKenmerkenAsync(StamtabelKeuringsobjectKenmerken.Nominaaldruk_Drukvat);

            // All lookups start above without waiting and run at the same time. Their .Result
            // values below are read only after this await, so they never block.
            await Task
                .WhenAll(
                    keuringsObjectenTask, annotationsTask, categoriesTask,
                    soortenTask, merkenTask, typenTask, functiesTask, subObjectCategoriesTask,
                    hasAmountOfInspectionObjects, anchors, safetyDiversen, harnassen, staticRopes, positioners, manometerType, manometerGraad,
                    manometerToepassing, meetinstrumentTypeMeetinstr, meetinstrumentMerkMeetinstr, boutenHardheidsKlasse, typeMeetinstrument, werkdrukDrukvat
                );
            var inspectionObjects = keuringsObjectenTask.Result;


            var subObjectCategories = subObjectCategoriesTask.Result;

            // checks the user rights
            var showAmountOfObject = hasAmountOfInspectionObjects.Result;

            // These stay null when no object has a result, or when no result refers to a repair
            // status or a result status. Initialize then receives null for them.
            List<KeuringsResultaat> inspectionResults = null;
            List<ReparatieStatus> repairStatuses = null;
            List<Keuzelijst> inspectionResultStatuses = null;

            // if the db has records and has result matches/is the same
            // loop trough the inspectionobjects to attatch the descriptions for each color
            var inspectionResultsIds = inspectionObjects
                .Where(q => q.ResultaatId.HasValue)
                .Select(q => q.ResultaatId)
                .ToArray();
            // The result, repair status and result status lookups run one after another, because
            // each needs ids taken from the step before it.
            if (inspectionResultsIds.Length > 0)
            {
                inspectionResults
                    = await DataService
                        .GetInspectionResultsAsync(inspectionResultsIds);

                // Keeps only the results that carry a repair status id. If none do, no repair
                // status query is made.
                var repairIds = inspectionResults
                    .Where(q => q.ReparatieStatusId.HasValue)
                    .Select(q => q.ReparatieStatusId.Value)
                    .ToArray();

                if (repairIds.Length > 0)
                {
                    repairStatuses = await DataService
                        .GetReparatieStatussenAsync(repairIds);
                }

                var statusIds = inspectionResults
                    .Where(q => q.KeuringsresultaatStatusId.HasValue)
                    .Select(q => q.KeuringsresultaatStatusId.Value)
                    .ToArray();

                if (statusIds.Length > 0)
                {
                    inspectionResultStatuses =
                        await DataService
                            .GetKeuringsResultaatStatussenAsync(statusIds);
                }
            }

            var categories = categoriesTask.Result;
            var kinds = soortenTask.Result;
            var brands = merkenTask.Result;
            var types = typenTask.Result;
            var annotations = annotationsTask.Result;

            // Resolves each object's lookup ids into the matching rows. FirstOrDefault leaves a
            // property null when no row has that KenmerkId.
            var inspectionObjectListItems
                = inspectionObjects
                    .Select(x =>
                    {
                        x.ObjectCategory
                            = categories
                                .FirstOrDefault(q => q.KenmerkId == x.Categorieid);

                        x.ObjectKind
                            = kinds
                                .FirstOrDefault(q => q.KenmerkId == x.Soortid);

                        x.ObjectBrand
                            = brands
                                .FirstOrDefault(q => q.KenmerkId == x.Merkid);

                        x.ObjectType
                            = types
                                .FirstOrDefault(q => q.KenmerkId == x.Typeid);
                        
                        // Each object receives only the annotations with its own KeuringsObjectId.
                        // The list is empty when there are none.
                        x.Annotations =
                            annotations
                                .Where(a => a.KeuringsobjectId == x.KeuringsObjectId)
                                .ToList();

                        // Every item carries the current service order id. mCurrentServiceorder
                        // must be non-null here, which InitializeAsync checks before calling this
                        // method.
                        return new KeuringsObjectListItem(x, mCurrentServiceorder.ServiceOrderId,
                            mInspectionObjectService, mInspectionResultService, subObjectCategories, showAmountOfObject);
                    })
                    .ToList();


            // Initialize each item to load addintional data and subitems.
            inspectionObjectListItems
                .ForEach(i =>
                {
                    // Passes each item its direct children, meaning the items whose Parentid
                    // equals its id. Example: if B and C have Parentid A, then A receives [B, C]
                    // and B and C receive empty lists. Each item scans the whole list, so the work
                    // grows with the square of the count.
                    i.Initialize(
                        inspectionResults,
                        repairStatuses,
                        inspectionResultStatuses,
                        inspectionObjectListItems
                            .Where(subInspectionObjectListItem =>
                                subInspectionObjectListItem.KeuringsObject.Parentid ==
                                i.KeuringsObject.KeuringsObjectId)
                            .ToList());
                });

            // The collection swap is queued to the main thread because the UI binds to it.
            Device.BeginInvokeOnMainThread(() =>
            {
                InspectionObjectSource.Clear();

                // Shows top-level objects, plus child objects whose category is a sub-object
                // category. Other children stay reachable only through their parent's sub-items.
                InspectionObjectSource =
                    new ObservableCollection<KeuringsObjectListItem>(inspectionObjectListItems
                        .Where(i => !i.KeuringsObject.Parentid.HasValue ||
                                    subObjectCategories.Any(s =>
                                        s.SubObjectCategorieId == i.KeuringsObject.Categorieid))
                        .ToList());
            });


            return;
        }
        async Task InitializeAsync()
        {
            // Any(x => true) is true only when the rights collection exists and holds at least one
            // entry. A null collection counts as no rights.
            var hasright = (StateManager.CurrentPersonaRights?.Any(x => true) ?? false);
            if (!hasright)
            {
                // Yields once before the alert is shown. After the alert, the screen is popped and
                // nothing else is loaded.
                await Task.Delay(1);
                await UserDialogs.AlertAsync(new AlertDialogConfig()
                {
                    Message = AppResources.ValidatieNietToegestaan,
                    OkText = AppResources.Ok
                });
                PopScreen();
                return;
            }

            // somthing went wrong (info can be found in the console)
            // also means that you don't have any inspection Creators/Employees that has the inspection
            if (mCurrentServiceorder == null)
            {
                await Task.Delay(1);
                // The message is followed by the current user's name in "LastName, FirstName"
                // form.
                await UserDialogs.AlertAsync(new AlertDialogConfig()
                {
                    Message = AppResources.InspectionAddInspectionObjectIncorrectParent + (StateManager.CurrentUser.LastName + ", " + StateManager.CurrentUser.FirstName),
                    OkText = AppResources.Ok
                });
                PopScreen();
                return;
            }


            // get the user rights for inspectionObjects and get the currently selected relation
            var currentRelation = await DataService.GetCurrentListRelationAsync(1);


            // The location list is kept through this task, because the child-location step at the
            // end reads its Result again to find the root.
            var keuringsObjectLocatiesTask = DataService.GetKeuringsObjectLocatiesByRelationIdAsync(currentRelation.Id);
            await keuringsObjectLocatiesTask;


            var viewModel = new LocationTreeViewModel(keuringsObjectLocatiesTask.Result);
            locationTreeViewModel = viewModel;

            // The handler closes over viewModel but checks the sender against the field. An
            // instance that has since been replaced or cleared therefore no longer triggers
            // filtering.
            viewModel.PropertyChanged += async (s, e) =>
            {
                if (ReferenceEquals(locationTreeViewModel, s)
                    && e.PropertyName == nameof(locationTreeViewModel.SelectedItem))
                {
                    await GoToLocationFilter();
                }
            };

            // Login data is filled- and therefore Initialize is called on the screen
            // This also needs to use tasks to allow the ui to use multiple ui threads (to be sure isBusy is shown)

            await Task
                .WhenAll(
                    Task.Run(() => { Device.BeginInvokeOnMainThread(() => { IsBusy = true; }); }),
                    InitializeInspectionObjects(currentRelation.Id)
                );

            // -1 means no redirect, and -2 opens the message-type filtered list. Any other value
            // opens the message-filtered list and passes on that value as the follow-up action id.
            switch (RedirectToHistoryId)
            {
                case -1:
                    break;
                // No screen is pushed when LauncherService reports "FirstPage" as the last page.
                case -2:
                    // This is a bit hacky...
                    if (LauncherService.LastPage() != "FirstPage")
                    {
                        await PushScreenAsync<KeuringsObjectenListViewModel, KeuringsObjectenListFilteredByMessageType>(screenModel => screenModel.filter = Filter);
                    }

                    break;
                default:
                    await PushScreenAsync<KeuringsObjectenListViewModel, KeuringsObjectenListFilteredByMessage>(screenModel => screenModel.keuringsResultaatActieID = RedirectToHistoryId);
                    break;
            }

            InspectionObjectSource.Initialize(null);

            // IsBusy is cleared only after the redirect push, so the busy indicator stays on
            // during it.
            Device.BeginInvokeOnMainThread(() => { IsBusy = false; });

            // try and filter the current activestate based on the filteredBy (status or action)
            if (filteredBy != null)
            {
                // A filteredBy value that starts with the status prefix is treated as a status
                // filter. Every other non-null value is treated as an action filter.
                if (filteredBy.StartsWith(AppResources.Filter_Status))
                {
                    FilterByStatusOnceOnly(filteredBy);
                }
                else
                {
                    FilterByActionOnceOnly(filteredBy);
                }

                // Applies the filter that was just built to the current items, producing a new
                // collection.
                InspectionObjectSource =
                    new ObservableCollection<KeuringsObjectListItem>(
                        InspectionObjectSource.Where(mActiveStateFilter).ToList());
            }


            // Resets both expressions and the action id after that single use. Later searches and
            // filters therefore start unfiltered unless a filter method is called again.
            mLoadOnSearchExpression = null;
            ActiveStateFilter = item => true;

            keuringsResultaatActieID = -1;
            // If the location tab page is active 
            // If our items are empty
            // or have only have the root item
            // We try to fetch all child locations
            if (!(locationTreeViewModel
                      ?.SelectedItem
                      ?.SubItems
                      ?.Any() ?? false))
            {
                // This runs only when there is no tree, no selection, or a selection without
                // sub-items. The busy flag, the child load and the busy reset are started
                // together.
                await Task
                    .WhenAll(
                        Task.Run(() => { Device.BeginInvokeOnMainThread(() => { IsBusy = true; }); }),
                        Task.Run(async () =>
                        {
                            // Uses the first location marked IsRoot. First throws if the list has
                            // no root location.
                            var childs =
                                await
                                    DataService
                                        .GetChildKeuringsObjectLocatiesByParentLocationIdAsync(
                                            keuringsObjectLocatiesTask.Result
                                                .First(l => l.IsRoot)
                                                .LokatieId);

                            // If we fetched child locationd we mutate our list
                            var tree = locationTreeViewModel;
                            // The field is copied into tree, because GoToLocationFilter may set it
                            // to null while this runs. An empty or null child list leaves the tree
                            // unchanged.
                            if ((childs?.Any() ?? false) && tree != null)
                            {
                                // Existing sub-items are cleared before the fetched children are
                                // added, so each child appears only once.
                                tree
                                    .Items
                                    .ForEach(l => l.SubItems
                                        .Clear());


                                tree
                                    .AddSubItems(childs);
                            }
                        }),
                        Task.Run(() =>
                        {
                            Device.BeginInvokeOnMainThread(() => { IsBusy = false; });
                        })
                    );
            }
        }
        // for each group that are selected filter on it
        // when none are selected just clear the filter
        void FilterByStatusOnceOnly(string filter)
        {
            // filteredBy must be non-null here. Because the status and action builders set it to
            // "" after use, a later call almost always differs and rebuilds the list.
            if (!filteredBy.Equals(filter))
            {
                FilterByStatusCleanUpVariables();
            }

            filteredBy = filter;
            FilterByStatusCheckedStatus();
        }
        /// <summary>
        /// Does nothing unless filteredBy starts with the status prefix.
        /// </summary>
        void FilterByStatusCheckedStatus()
        {
            if (filteredBy.StartsWith(AppResources.Filter_Status))
            {
                // Removes the "all" prefix first, then the status prefix, then the " - "
                // separator. Example: the status prefix followed by " - X" becomes "X".
                var statusFilter
                    = filteredBy
                        .Replace(AppResources.Filter_Status_DDP_All, "")
                        .Replace(AppResources.Filter_Status, "")
                        .Replace(" - ", "");

                // show the custom list
                if (Globals.UseThirdLanguage)
                {
                    // An item passes when any of its result statuses has exactly that description.
                    // Items with a null status list never pass.
                    ActiveStateFilter = item
                        => item.KeuringsObject.Keuringsresultaatstatus != null &&
                           item.KeuringsObject.Keuringsresultaatstatus.Any(x => x.ThirdLanguageDescription == statusFilter);
                }
                else
                {
                    ActiveStateFilter = item
                        => item.KeuringsObject.Keuringsresultaatstatus != null &&
                           item.KeuringsObject.Keuringsresultaatstatus.Any(x => x.Omschrijving == statusFilter);
                }

                filteredBy = ""; // otherwise the categories will not work
            }
        }

        /// <summary>
        /// Also clears the follow-up action id, so a previous action filter no longer applies.
        /// </summary>
        void FilterByStatusCleanUpVariables()
        {
            // This rebuild keeps top-level items and items whose category is a sub-object
            // category, like the initial load.
            InspectionObjectSource =
                new ObservableCollection<KeuringsObjectListItem>(inspectionObjectListItems
                    .Where(i => !i.KeuringsObject.Parentid.HasValue ||
                                subObjectCategories.Any(s => s.SubObjectCategorieId == i.KeuringsObject.Categorieid))
                    .ToList());

            keuringsResultaatActieID = -1;
        }


        /// <summary>
        /// When filteredBy contains the summary title, the list is rebuilt before the status filter
        /// is set. In either case illuminateStatesOnInit is set afterwards.
        /// </summary>
        public void FilterByStatus(string filter)
        {
            //Remove eventual filteres by action if we filter by status only.
            if (filteredBy.Contains(AppResources.Screen_FirstPageSummery_Title))
            {
                FilterByStatusCleanUpVariables();
                FilterByStatusOnceOnly(filter);
                illuminateStatesOnInit = true;

                return;
            }

            FilterByStatusOnceOnly(filter);
            illuminateStatesOnInit = true;
        }

        /// <summary>
        /// filteredBy must be non-null. Coming from the summary page's inspection menu, the current
        /// list is first narrowed by the filter that is still active, and only then is the new
        /// filter built. Otherwise the filter is built first and the full list is restored.
        /// </summary>
        public void FilterByAction(string filter)
        {
            // Remove eventual filteres by status if we filter by action only.
            if (filteredBy.Contains(AppResources.Screen_FirstPageSummery_Title) && filteredBy.Contains("Keuringsmenu"))
            {
                InspectionObjectSource =
                    new ObservableCollection<KeuringsObjectListItem>(
                        InspectionObjectSource.Where(mActiveStateFilter).ToList());
                FilterByActionOnceOnly(filter);
            }
            else
            {
                FilterByActionOnceOnly(filter);
                // Rebuilds the list from inspectionObjectListItems with the same top-level and
                // sub-object category rule as the initial load. The new ActiveStateFilter is not
                // applied here.
                InspectionObjectSource =
                    new ObservableCollection<KeuringsObjectListItem>(inspectionObjectListItems
                        .Where(i => !i.KeuringsObject.Parentid.HasValue ||
                                    subObjectCategories.Any(s => s.SubObjectCategorieId == i.KeuringsObject.Categorieid))
                        .ToList());
            }

        }

        void FilterByActionOnceOnly(string filter)
        {
            // A different filter clears the follow-up action id before the new one is stored.
            if (filteredBy != filter)
            {                
                keuringsResultaatActieID = -1;
            }

            filteredBy = filter;
            FilterByActionCheckedAction();
        }        

        /// <summary>
        /// Builds the action filter. The predicate starts by accepting every item, so a filteredBy
        /// without the action prefix only resets the action id.
        /// </summary>
        void FilterByActionCheckedAction()
        {
            Expression<Func<KeuringsObjectListItem, bool>> filterExpression
                = PredicateBuilder.New<KeuringsObjectListItem>(true);
            
            if (filteredBy.StartsWith(AppResources.Filter_Actions))
            {
                // Takes the action description from filteredBy by removing the action prefix and
                // the " - " separator.
                var actionFilter
                    = filteredBy.Replace(AppResources.Filter_Actions, "")
                        .Replace(" - ", "");

                // show the custom list    
                if (Globals.UseThirdLanguage)
                {
                    // Blocks on .Result twice. It gets the ids of the follow-up actions whose
                    // third-language description matches, then the ids of the objects that carry
                    // those actions.
                    var inspectionObjectsToShow = DataService
                        .GetKeuringsObjectenByActions(
                            DataService
                                .GetStamtabelKeuringsResultaatVervolgAktieAsync()
                                .Result
                                .Where(x => x.ThirdLanguageDescription == actionFilter)
                                .Select(x => x.KeuringsResultaatVervolgAktieId).ToArray())
                        .Result
                        .Select(x => x.KeuringsObjectId)
                        .ToList();

                    // Both expressions test membership in the same id list. The first works on
                    // list items, the second on the entities used when loading on search.
                    filterExpression
                        = e => inspectionObjectsToShow.Contains(e.KeuringsObject.KeuringsObjectId);

                    mLoadOnSearchExpression
                        = e => inspectionObjectsToShow.Contains(e.KeuringsObjectId);
                }
                else
                {
                    // Same lookup as above, matched on Omschrijving instead of the third-language
                    // description.
                    var inspectionObjectsToShow =  DataService
                        .GetKeuringsObjectenByActions(
                            DataService
                                .GetStamtabelKeuringsResultaatVervolgAktieAsync()
                                .Result
                                .Where(x => x.Omschrijving == actionFilter)
                                .Select(x => x.KeuringsResultaatVervolgAktieId).ToArray())
                        .Result
                        .Select(x => x.KeuringsObjectId)
                        .ToList();

                    filterExpression
                        = e => inspectionObjectsToShow.Contains(e.KeuringsObject.KeuringsObjectId);

                    mLoadOnSearchExpression
                        = e => inspectionObjectsToShow.Contains(e.KeuringsObjectId);
                }

                filteredBy = ""; // otherwise the categories will not work
            }
            else
            {
                keuringsResultaatActieID = -1;
            }

            // With no action prefix, this sets the predicate that accepts every item.
            ActiveStateFilter
                = filterExpression;
        }

        /// <summary>
        /// Builds a status filter like the action filter above, but uses the FilterStatus prefix
        /// and asks DataService for objects by result status ids.
        /// </summary>
        void FilterByActionCheckedStatus()
        {
            Expression<Func<KeuringsObjectListItem, bool>> filterExpressionStatusMessage
                = PredicateBuilder.New<KeuringsObjectListItem>(true);

            if (filteredBy.StartsWith(AppResources.FilterStatus))
            {
                var statusFilter
                    = filteredBy.Replace(AppResources.FilterStatus, "")
                        .Replace(" - ", "");

                // show the custom list
                if (Globals.UseThirdLanguage)
                {
                    // Gets the status ids whose description matches, then the ids of the objects
                    // with those statuses. Both steps block on .Result.
                    var inspectionObjectsToShow = DataService
                        .GetKeuringsObjectenByStates(
                            DataService
                                .GetKeuringsresultaatStatusAsync()
                                .Result
                                .Where(x =>
                                    x.ThirdLanguageDescription == statusFilter)
                                .Select(x =>
                                    x.KeuringsresultaatStatusId)
                                .ToArray())
                        .Result
                        .Select(x => x.KeuringsObjectId)
                        .ToList();

                    filterExpressionStatusMessage
                        = item => inspectionObjectsToShow.Contains(item.KeuringsObject.KeuringsObjectId);

                    mLoadOnSearchExpression
                        = item =>
                            inspectionObjectsToShow
                                .Contains(item.KeuringsObjectId);
                }
                else
                {
                    var inspectionObjectsToShow = DataService
                        .GetKeuringsObjectenByStates(
                            DataService
                                .GetKeuringsresultaatStatusAsync()
                                .Result
                                .Where(x =>
                                    x.Omschrijving == statusFilter)
                                .Select(x =>
                                    x.KeuringsresultaatStatusId)
                                .ToArray())
                        .Result
                        .Select(x => x.KeuringsObjectId)
                        .ToList();

                    filterExpressionStatusMessage
                        = item =>
                            inspectionObjectsToShow
                                .Contains(item.KeuringsObject.KeuringsObjectId);

                    mLoadOnSearchExpression
                        = item =>
                            inspectionObjectsToShow
                                .Contains(item.KeuringsObjectId);
                }

                // Clearing filteredBy also means the next FilterByActionOnceOnly call sees a
                // changed value and resets keuringsResultaatActieID.
                filteredBy = ""; // otherwise the categories will not work
            }

            // If the prefix was absent, the predicate that accepts every item is assigned and
            // mLoadOnSearchExpression stays as it was.
            ActiveStateFilter
                = filterExpressionStatusMessage;
        }
    }
}

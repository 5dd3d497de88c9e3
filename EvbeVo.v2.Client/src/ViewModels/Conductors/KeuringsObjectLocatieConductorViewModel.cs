/*
 * A Xamarin.Forms view model for browsing, picking, adding, renaming and deactivating hierarchical
 * inspection-object locations of the current relation, shown in a Syncfusion tree view. On
 * initialization, GenerateSource loads root locations on a background task. It narrows them by the
 * active object's location path when there is one, and replaces Locations on the main thread.
 * Child nodes load lazily through LoadOnDemandCommand, which fetches sub-locations per node.
 * Tapping a leaf writes its id and backslash-joined path into the last KeuringsObjectViewModel on
 * the navigation stack and pops the page; holding a node opens an action sheet that offers
 * removal. The view must assign CurrentTreeView before the add commands run, because they expand
 * and scroll through it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reactive.Disposables;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using EvbeVo.v2.Client.BusinessLogic;
using EvbeVo.v2.Client.BusinessLogic.Dialogs;
using EvbeVo.v2.Client.BusinessLogic.Interfaces;

using EvbeVo.v2.Client.Domain.Entities;
using EvbeVo.v2.Client.Domain.Services.Interfaces;
using EvbeVo.v2.Client.Extensions.Helper;
using EvbeVo.v2.Client.Localization;
using EvbeVo.v2.Client.ViewModels.KeuringsObject;
using Acr.UserDialogs;
using Syncfusion.TreeView.Engine;
using Syncfusion.XForms.TreeView;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace EvbeVo.v2.Client.ViewModels.Conductors
{
    using KeuringsObject = global::EvbeVo.v2.Client.Domain.Entities.KeuringsObject;
    /// <summary>
    /// The commands exposed here take TreeViewNode parameters whose Content is expected to be a
    /// KeuringsObjectLokatie; other content is ignored by most handlers.
    /// </summary>
    public class KeuringsObjectLocatieConductorViewModel : CYSANOScreen
    {
        /// <summary>
        /// Disposed when Dispose runs with disposing true.
        /// </summary>
        private readonly CompositeDisposable mDisposable;
        private readonly IDataService mDataService;
        private readonly IInspectionObjectLocationService mInpsectionObjectLocationService;
        private readonly IStateManager mStateManager;
        private readonly IAPKLogger mLogger;
        private readonly IModalNavigationService mNavigator;
        private readonly IAPKUserDialogs mUserDialogs;
        private readonly IInspectionObjectService mInspectionObjectService;
        /// <summary>
        /// Guards Dispose so that a second call neither disposes mDisposable again nor reaches
        /// base.Dispose again.
        /// </summary>
        private bool mDisposed;
        
        public KeuringsObjectLocatieConductorViewModel
        (
            IModalNavigationService navigator,
            IDataService dataService,
            IInspectionObjectLocationService inpsectionObjectLocationService,
            IInspectionObjectService inspectionObjectService,
            IStateManager stateManager,
            IAPKLogger logger,
            IAPKUserDialogs userDialogs)
        {
            mNavigator = navigator;
            mDataService = dataService;
            // This is the only dependency checked for null; a null argument throws
            // ArgumentException naming the parameter.
            mInpsectionObjectLocationService =
                inpsectionObjectLocationService ?? throw new ArgumentException(nameof(inpsectionObjectLocationService));
            mStateManager = stateManager;
            mLogger = logger;
            mUserDialogs = userDialogs;
            mDisposable = new CompositeDisposable();
            mInspectionObjectService = inspectionObjectService; 

            // Starts with an empty collection so bindings have a non-null list before
            // initialization replaces it.
            Locations = new ObservableCollection<KeuringsObjectLokatie>();
            AddCommand = new AsyncCommand(Add, null, mLogger);
            HoldCommand = new Command<TreeViewNode>(Hold);
            // The Command starts Search without awaiting it; Search either reloads all roots or
            // filters them by SearchText.
            SearchCommand = new Command(async () => await Search());
            // CanExecuteOnDemandLoading decides whether a node may load children, and
            // ExecuteOnDemandLoading fetches them.
            LoadOnDemandCommand = new Command<object>(ExecuteOnDemandLoading, CanExecuteOnDemandLoading);
            AddLocation = new Command<TreeViewNode>(async (TreeViewNode c) => await AddLocationCommand(c));
            EditLocation = new Command<TreeViewNode>((TreeViewNode c) => EditLocationCommand(c));
            SelectLocation = new Command<TreeViewNode>(SelectLocationCommand);
        }

        protected override void Dispose(bool disposing)
        {

            if (mDisposed) return;
            mDisposed = true;
            if (disposing)
            {
                mDisposable?.Dispose();
            }

            base.Dispose(disposing);
        }

        public override string Title => AppResources.Keuringsobjectlokaties;
        
        /// <summary>
        /// When true, tapping a leaf opens the action sheet instead of choosing the location and
        /// closing the page.
        /// </summary>
        private bool relatieBoom;
        public bool RelatieBoom
        {
            set
            {
                if (relatieBoom == value) return;

                relatieBoom = value;
                OnPropertyChanged(nameof(RelatieBoom));
            }
            get => relatieBoom;
        } 


        /// <summary>
        /// The last description entered in an add prompt; it pre-fills the next add prompt.
        /// </summary>
        private string mPreviousText;

        private string searchText;
        public string SearchText
        {
            get => searchText;

            set
            {
                // The comparison is ordinal, so a change only in letter case still raises
                // PropertyChanged.
                if (string.Equals(searchText, value, StringComparison.Ordinal))
                {
                    return;
                }
                searchText = value;

                OnPropertyChanged(nameof(SearchText));
            }
        }

        public ICommand SearchCommand { get; }

        private ICommand loadOnDemandCommand;
        public ICommand LoadOnDemandCommand
        {
            get => loadOnDemandCommand;
            set
            {
                if (Equals(loadOnDemandCommand, value)) return;

                loadOnDemandCommand = value;
                OnPropertyChanged(nameof(LoadOnDemandCommand));
            }
        }
        private ICommand mHoldCommand;
        public ICommand HoldCommand
        {
            get => mHoldCommand;
            set
            {
                if (Equals(mHoldCommand, value)) return;

                mHoldCommand = value;
                OnPropertyChanged(nameof(HoldCommand));
            }
        }

        private ICommand mAddCommand;

        public ICommand AddCommand
        {
            get => mAddCommand;
            set
            {
                if (Equals(mAddCommand, value)) return;

                mAddCommand = value;
                OnPropertyChanged(nameof(AddCommand));
            }
        }

        private ICommand addlocation;
        public ICommand AddLocation
        {
            get => addlocation;
            set
            {
                if (Equals(addlocation, value)) return;

                addlocation = value;
                OnPropertyChanged(nameof(AddLocation));
            }
        }

        private ICommand editlocation;

        public ICommand EditLocation
        {
            get => editlocation;
            set
            {
                if (Equals(editlocation, value)) return;

                editlocation = value;
                OnPropertyChanged(nameof(EditLocation));
            }
        }

        private ICommand selectLocation;
        public ICommand SelectLocation
        {
            get => selectLocation;
            set
            {
                if (Equals(selectLocation, value)) return;

                selectLocation = value;
                OnPropertyChanged(nameof(SelectLocation));
            }
        }
        
        private SfTreeView currentTreeView;
        public SfTreeView CurrentTreeView
        {
            get => currentTreeView;
            set
            {
                if (Equals(currentTreeView, value)) return;

                currentTreeView = value;
                OnPropertyChanged(nameof(CurrentTreeView));
            }
        }

        private ObservableCollection<KeuringsObjectLokatie> locations;
        public ObservableCollection<KeuringsObjectLokatie> Locations
        {
            get => locations;
            set
            {
                if (Equals(locations, value)) return;

                locations = value;
                OnPropertyChanged(nameof(Locations));
            }
        }

        private KeuringsObjectLokatie selectedLocation;
        public KeuringsObjectLokatie SelectedLocation
        {
            get => selectedLocation;
            set
            {
                if (Equals(selectedLocation, value)) return;

                selectedLocation = value;
                OnPropertyChanged(nameof(SelectedLocation));
            }
        }
        
        /// <summary>
        /// Starts true so the view shows loading until OnInitializeAsync finishes.
        /// </summary>
        private bool isLoading = true;
        public bool IsLoading
        {
            get => isLoading;
            set
            {
                if (isLoading == value) return;

                isLoading = value;
                OnPropertyChanged(nameof(IsLoading));
            }
        }

        /// <summary>
        /// Finds the last KeuringsObjectViewModel in the navigation stack and returns its object's
        /// location id. It is null when no such view model exists or it has no current object, and
        /// every read queries the stack again.
        /// </summary>
        public Guid? ActiveKeuringsObjectLokatieId => (mNavigator.ListStack().LastOrDefault(c => c is KeuringsObjectViewModel) as KeuringsObjectViewModel)?.CurrentKeuringsObject?.LokatieId;

        /// <summary>
        /// After a child is created under node, expands the node and, when it reports
        /// sub-locations, runs the loader. Because Add(node) already rebuilt ChildNodes, the loader
        /// then only sets IsExpanded; if the prompt was cancelled it may fetch the children
        /// instead.
        /// </summary>
        private async Task AddLocationCommand(TreeViewNode node)
        {
            await Add(node);
            CurrentTreeView.ExpandNode(node);
            if (CanExecuteOnDemandLoading(node))
            {
                ExecuteOnDemandLoading(node);
            }
        }

        private void EditLocationCommand(TreeViewNode node)
        {
            Edit(node); 
        }

        private async void SelectLocationCommand(TreeViewNode node)
        {
            await Tap(node);
        }

        /// <summary>
        /// True only when the node's location reports sub-locations.
        /// </summary>
        private bool CanExecuteOnDemandLoading(object sender)
        {
            var node = (sender as TreeViewNode);

            var location = (node.Content as KeuringsObjectLokatie); 
             return location.HasSubLocations ;
        }

        /// <summary>
        /// Nodes that already have children are simply expanded. Otherwise the expander animation
        /// runs while sub-locations are fetched and populated. For example, a node with 3 loaded
        /// children expands at once, while an unloaded node whose fetch returns 0 locations stays
        /// collapsed and its animation stops.
        /// </summary>
        private void ExecuteOnDemandLoading(object obj)
        {
            var node = (obj as TreeViewNode);
            if (node.ChildNodes.Count > 0)
            {
                node.IsExpanded = true;
                return;
            }

            node.ShowExpanderAnimation = true;

            var location = node.Content as KeuringsObjectLokatie;
            
            // The fetch and the node updates run inside a main-thread callback, so the tree is
            // changed on the UI thread; this method returns before the children arrive.
            MainThread.BeginInvokeOnMainThread(async () =>
            {
                var locations = await mInpsectionObjectLocationService.GetSubLocationsForLocationAsync(location.LokatieId);
                node.PopulateChildNodes(locations);
                if (locations.Count() > 0)
                {
                    node.IsExpanded = true;
                }
                var nc = node.VisibleNodesCount;
                node.ShowExpanderAnimation = false;
            });
        }

        /// <summary>
        /// A null or empty SearchText reloads every root location; any other text filters the roots
        /// through the service.
        /// </summary>
        private Task Search()
        {
            if (string.IsNullOrEmpty(SearchText))
            {
                return ReloadAll();
            }
            else
            {
                return FilterLocation(SearchText);
            }
        }

        /// <summary>
        /// Opens an action sheet titled with the location's description, with a single remove
        /// option; non-location nodes are ignored.
        /// </summary>
        public void Hold(TreeViewNode node)
        {
            if (!(node.Content is KeuringsObjectLokatie location)) return;

            UserDialogs.ActionSheet(new TALNOFENActionSheetConfig
            {
                Title =string.Format(AppResources.KeuringsObjectLocatieConductorViewModel_locatie___0_,location.Omschrijving),
                Options = new System.Collections.Generic.List<CustomActionSheetOption>
                {
                    new CustomActionSheetOption(AppResources.LocationRemove, new Command(async () =>  await Remove(node) ), "far-trash-alt")
                }
            }); 
        }

        /// <summary>
        /// Only leaf locations can be picked, and nodes with sub-locations return here. In
        /// relation-tree mode a leaf opens the action sheet. Otherwise the path is written into the
        /// calling object before the page is popped, so the previous page sees the new value.
        /// </summary>
        public async Task Tap(TreeViewNode node)
        {
            if (!(node.Content is KeuringsObjectLokatie location)) return;
            if(location.HasSubLocations) return;

            if (RelatieBoom)
            { 
                Hold(node);
                return;
            }

            await UpdateLocationPath(location);
            await mNavigator.PopAsync();
        }
        
        /// <summary>
        /// Builds the backslash path from the root to location by fetching each ancestor by id
        /// until one has no ParentId, then reversing the collected list. For example, "Room 2"
        /// under "Floor 1" under the root "Building A" yields "Building A\Floor 1\Room 2".
        /// </summary>
        private async Task UpdateLocationPath(KeuringsObjectLokatie location)
        {
            var po = mNavigator.ListStack()
                .LastOrDefault(c => c is KeuringsObjectViewModel);
            if (po is KeuringsObjectViewModel povm)
            {
                // The id is assigned on the calling thread, while the path is built inside
                // Task.Run, off the UI thread.
                povm.CurrentKeuringsObject.LokatieId = location.LokatieId;
                await Task.Run(async () =>
                {
                    var parents = new List<KeuringsObjectLokatie>();
                    if (location.ParentId.HasValue)
                    {
                        var arrivedAtroot = false;
                        string current = location.ParentId.ToString();
                        do
                        {
                            // Each loop step is one service call, so a location n levels deep
                            // costs n lookups; the loop ends only when a fetched ancestor has no
                            // ParentId.
                            var nextParent = await mInpsectionObjectLocationService.GetByIdAsync(current);
                            parents.Add(nextParent);
                            if (!nextParent.ParentId.HasValue)
                            {
                                arrivedAtroot = true;
                            }
                            else
                            {
                                current = nextParent.ParentId.ToString();
                            }
                        } while (!arrivedAtroot);
                        parents.Reverse();
                    }
                    // For a root location parents is empty, so the join gives "" and the result
                    // becomes "\Building A"; the check below removes that separator.
                    povm.CurrentKeuringsObject.Lokatiepad = string.Join(@"\",parents.Select(x => x.Omschrijving)) + @"\" + location.Omschrijving;
                });
                // Strips the single leading separator produced for root locations.
                if (povm.CurrentKeuringsObject.Lokatiepad.StartsWith(@"\"))
                {
                    povm.CurrentKeuringsObject.Lokatiepad = povm.CurrentKeuringsObject.Lokatiepad.Remove(0, 1);
                }
            }
        }

        /// <summary>
        /// GenerateSource runs on a pool thread, and IsLoading turns false after it and base
        /// initialization complete. Locations itself is replaced by a posted main-thread callback,
        /// which may run later.
        /// </summary>
        protected override async Task OnInitializeAsync(CancellationToken cancellationToken)
        {
            IsLoading = true;
            await Task.Run(GenerateSource);
            await base.OnInitializeAsync(cancellationToken);
            IsLoading = false;
        }



        /// <summary>
        /// When the active object already has a location, SearchText is read as its backslash path.
        /// The last segment becomes the visible search text, and at most the first two segments are
        /// sent to narrow the roots. For example, "Building A\Floor 1\Room 2" shows "Room 2" and
        /// queries with ["Building A", "Floor 1"], while "Building A" alone queries with ["Building
        /// A"]. SearchText must be non-null on this branch.
        /// </summary>
        public async Task GenerateSource()
        {
            if (ActiveKeuringsObjectLokatieId != null && ActiveKeuringsObjectLokatieId != Guid.Empty)
            {
                var splittedPath = SearchText.Split(@"\", StringSplitOptions.None);
                SearchText = splittedPath.Last();
                if (splittedPath.Count() >= 2)
                {
                    splittedPath = new[] { splittedPath[0], splittedPath[1] };
                }
                else
                {
                    splittedPath = new[] { splittedPath[0] };
                }
                // Requires a current relation in StateManager.
                var locations = await mInpsectionObjectLocationService.GetFilteredRootLocationsForRelationByKeuringsobjectLokatiepad(StateManager.CurrentRelatie.Value, splittedPath);
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    Locations = new ObservableCollection<KeuringsObjectLokatie>(locations);
                });
            }
            else
            {
                await ReloadAll();
            }
        }

        /// <summary>
        /// Loads all roots of the current relation and, on the main thread, swaps in a new
        /// collection. It then preselects the active object's location if that location is itself a
        /// root; a deeper location is not selected here.
        /// </summary>
        private async Task ReloadAll()
        {
            var locations = await mInpsectionObjectLocationService.GetRootLocationsForRelationAsync(StateManager.CurrentRelatie.Value);
            MainThread.BeginInvokeOnMainThread(() =>
            {
                Locations = new ObservableCollection<KeuringsObjectLokatie>(locations);

                if (ActiveKeuringsObjectLokatieId != null && ActiveKeuringsObjectLokatieId != Guid.Empty)
                {
                    SelectedLocation = Locations.FirstOrDefault(l => l.LokatieId == ActiveKeuringsObjectLokatieId);
                }
            });
        }

        private async Task FilterLocation(string searchText)
        {
            var locations = await mInpsectionObjectLocationService.GetFilteredRootLocationsForRelationAsync(StateManager.CurrentRelatie.Value, searchText);
            MainThread.BeginInvokeOnMainThread(() =>
            {
                Locations = new ObservableCollection<KeuringsObjectLokatie>(locations);
            });
        }

        /// <summary>
        /// Adds a root location. It prompts for a description pre-filled with the previous entry
        /// and rejects a name already used by a loaded root. It then creates the location with a
        /// fresh id, reloads the roots, and highlights and scrolls to the new node.
        /// </summary>
        public async Task Add()
        {
            try
            {
                var ask = await mUserDialogs.PromptAsync(new PromptConfig { Message = AppResources.KeuringsObjectLocatieConductorViewModel_Desc, Text = mPreviousText ?? "" });
                if (!ask.Ok)
                {
                    return;
                }

                // Checks only the currently loaded Locations, using exact ordinal equality and no
                // Actief filter, unlike the child check in Add(node).
                if (Locations.Any(q => q.Omschrijving == ask.Value))
                {
                    await mUserDialogs.AlertAsync(
                        AppResources.KeuringsObjectLocatieConductorViewModel__locatie_bestaat_al_,
                        null);

                    return;

                }

                // The same Guid fills both the string Id and LokatieId.
                var id = Guid.NewGuid();

                KeuringsObjectLokatie newItem = new KeuringsObjectLokatie
                {
                    Actief = true,
                    Deleted = false,
                    Id = id.ToString(),
                    LokatieId = id,
                    Omschrijving = ask.Value,
                    RelatieId = mStateManager.CurrentRelatie ?? Guid.Empty
                };

                await mInpsectionObjectLocationService.CreateAsync(newItem);

                // ReloadAll posts the new collection to the main thread without waiting for it to
                // be applied.
                await ReloadAll();
                

                // pn is null when the new item is not among the tree's top-level Nodes, and the
                // highlight and scroll are then skipped.
                var pn = CurrentTreeView.Nodes.Where(n => ((KeuringsObjectLokatie)n.Content).LokatieId == newItem.LokatieId).FirstOrDefault();

                if ( pn != null)
                {
                    var location = pn.Content as KeuringsObjectLokatie;
                    // The new entry has no ParentId, so normally no root matches and SubLocations
                    // is left unchanged.
                    var p = Locations.FirstOrDefault(x => x.LokatieId == location.ParentId);
                    if(p != null)
                    {
                        p.SubLocations.Add(location);
                    }
                    location.BackGroundColor = "#3399FF";
                    CurrentTreeView.BringIntoView(pn, false, false, ScrollToPosition.Center);

                }

                mPreviousText = ask.Value;
                // Clearing SearchText does not reload anything by itself; Search runs only through
                // SearchCommand.
                SearchText = "";
            }
            catch(Exception ex)
            {
                // The error is logged and then rethrown, so the calling command still receives it.
                mLogger.WriteError(ex);
                throw;
            }
        }

        /// <summary>
        /// Adds a child under node. Duplicates are checked only among active siblings, where a null
        /// Actief counts as active. Root highlights are reset, the new item is created highlighted,
        /// and the node's children are fetched again and rebuilt.
        /// </summary>
        public async Task Add(TreeViewNode node)
        {
            try
            {
                var content = node.Content;
                if (!(content is KeuringsObjectLokatie location)) return;


                var ask = await mUserDialogs.PromptAsync(new PromptConfig
                { Message = AppResources.Lokatie_Onder + " " + location.Omschrijving, Text = mPreviousText ?? "" });
                if (!ask.Ok)
                {
                    return;
                }

                if (location.SubLocations.Any(q => q.Omschrijving == ask.Value && (!q.Actief.HasValue || q.Actief.Value)))
                {
                    await mUserDialogs.AlertAsync(
                        AppResources.KeuringsObjectLocatieConductorViewModel__locatie_bestaat_al_,
                        null);

                    return;
                }

                var id = Guid.NewGuid();

                // Only the root entries in Locations are reset to white.
                foreach (var l in Locations)
                {
                    l.BackGroundColor = "#FFFFFF";
                }
                KeuringsObjectLokatie newItem = new KeuringsObjectLokatie
                {
                    Actief = true,
                    Deleted = false,
                    Id = id.ToString(),
                    LokatieId = id,
                    ParentId = location.LokatieId,
                    Omschrijving = ask.Value,
                    RelatieId = mStateManager.CurrentRelatie ?? Guid.Empty,
                    BackGroundColor = "#3399FF"
                };

                await mInpsectionObjectLocationService.CreateAsync(newItem);

                // Fetching after the create makes the rebuilt children reflect stored data; the
                // highlight is then applied again to the fetched entry whose id matches newItem.
                var locations = await mInpsectionObjectLocationService.GetSubLocationsForLocationAsync(location.LokatieId);

                (node.Content as KeuringsObjectLokatie).ForceSubLocations = true;
                
                var l2 = locations.FirstOrDefault(x => x.LokatieId == newItem.LokatieId);
                l2.BackGroundColor = "#3399FF";
                // Existing children are cleared first, so the node is rebuilt only from the
                // fetched list.
                node.ChildNodes.Clear();
                node.PopulateChildNodes(locations);
         
                mPreviousText = ask.Value;
            }
            catch (Exception ex)
            {
                mLogger.WriteError(ex);
                throw;
            }

        }

        /// <summary>
        /// Renames a location and saves it under a loading indicator. When a
        /// KeuringsObjectViewModel is on the stack, the inspection object service updates locations
        /// and returns a path, which replaces the object's path only if it is not blank. Finally
        /// the node is told its description changed.
        /// </summary>
        public async void Edit(TreeViewNode node)
        {
            try { 
                var content = node.Content;
                if (!(content is KeuringsObjectLokatie location)) return;

                var config = new PromptConfig
                {
                    Text = location.Omschrijving,
                    Title = AppResources.EditButton
                };

                var ask = await mUserDialogs.PromptAsync(config);

                if (!ask.Ok)
                {
                    return;
                }

                // The description changes in memory before UpdateAsync, so if the update throws,
                // the in-memory entry keeps the new text.
                location.Omschrijving = ask.Value;

                // The using closes the loading dialog when both service calls finish or throw.
                using (UserDialogs.Loading(AppResources.UpdatingInspectiobnObjectLocations))
                {
                    await mInpsectionObjectLocationService.UpdateAsync(location);

                    if (mNavigator.ListStack().LastOrDefault(c => c is KeuringsObjectViewModel) is KeuringsObjectViewModel povm)
                    {
                        var newPath = await mInspectionObjectService.UpdateKeuringsobjectLocations(location, povm.CurrentKeuringsObject.LokatieId);
                        if(!string.IsNullOrWhiteSpace(newPath))
                            povm.CurrentKeuringsObject.Lokatiepad = newPath;
                    }
                }
                
                node.Content = location;
                // Notifies the tree that the node's description changed.
                node.RaisedOnPropertyChanged("Omschrijving");
            }
            catch(Exception ex)
            {
                mLogger.WriteError(ex);
                throw;
            }

        }

        /// <summary>
        /// Deactivates a location after three checks in order: it has no sub-locations, no
        /// KeuringsObject references it, and the user confirms. The parent's children, or the whole
        /// root list, are then reloaded.
        /// </summary>
        public async Task Remove(TreeViewNode node)
        {
          
            var content = node.Content;
            if (!(content is KeuringsObjectLokatie location)) return;

            if (location.HasSubLocations)
            {
                await mUserDialogs.AlertAsync(
                    AppResources.KeuringsObjectLocatieConductorViewModel_Bevat_onderliggende_locaties_,
                    null);

                return;
            }

            // Any stored inspection object that points at this location blocks the removal.
            var hasChildren = await DataService.Any<KeuringsObject>(c => c.LokatieId == location.LokatieId);
            if(hasChildren)
            {
                await mUserDialogs.AlertAsync(
                    AppResources.Lokatie_Has_Children,
                    null);
                return;
            }

            var ask = await mUserDialogs.ConfirmAsync(new ConfirmConfig
            {
                Message = AppResources.CONFIRM_DELETE,
                Title = "",
                OkText = AppResources.DeleteButton,
                CancelText = AppResources.CANCEL
            });

            if (!ask)
            {
                return;
            }

            // Removal is soft: the entry stays stored with Actief false, and Add(node) skips
            // inactive siblings when checking for duplicate names.
            location.Actief = false;
            await mInpsectionObjectLocationService.UpdateAsync(location);

            // A child refreshes only its parent's children; a root refreshes the whole root list.
            if (node.ParentNode != null)
            {
                var locations = await mInpsectionObjectLocationService.GetSubLocationsForLocationAsync((node.ParentNode.Content as KeuringsObjectLokatie).LokatieId);

                node.ParentNode.ChildNodes.Clear();
                node.ParentNode.PopulateChildNodes(locations);
            }
            else
            {
                await ReloadAll();
            }

        }
    }
}

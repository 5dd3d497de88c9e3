/*
 * Drives a step-by-step picker for an inspection object's four-level characteristic path
 * (Categorie, Soort, Merk, Type), with a list of most-used paths as a shortcut. The conductor
 * shows one KenmerkViewModel per level. Next records the chosen id and opens the child level, and
 * Back re-opens the level above. After the last level the four ids are written onto
 * KeuringsObject, saved and recorded as an activity, and the page is popped. The activity history
 * is grouped into counted paths and shown in pages of 15 through a SourceCache bound to MostUsed.
 * Level editing can be blocked by settings that are checked up the parent chain, and a shared
 * Filter subject carries search predicates to each level's view model.
 */
using EvbeVo.v2.Client.BusinessLogic.Datamodels;
using EvbeVo.v2.Client.BusinessLogic.Interfaces;
using EvbeVo.v2.Client.Domain.Entities;
using EvbeVo.v2.Client.Domain.Services;
using EvbeVo.v2.Client.Domain.Services.Helpers;
using EvbeVo.v2.Client.Domain.Services.Helpers.ActivityTracking;
using EvbeVo.v2.Client.Domain.Services.Interfaces;
using EvbeVo.v2.Client.Extensions.Helper;
using EvbeVo.v2.Client.Localization;
using EvbeVo.v2.Client.Extensions.Annotations;
using EvbeVo.v2.Client.ViewModels.KeuringsObject;
using Acr.UserDialogs;
using Caliburn.Micro;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using static EvbeVo.v2.Shared.Common.Constantes;
using EvbeVo.v2.Shared.Common.Models;
using DynamicData;
using DynamicData.Binding;
using Newtonsoft.Json;
using Xamarin.Essentials;
using Xamarin.Forms;
using ReactiveUI;

namespace EvbeVo.v2.Client.ViewModels.Conductors
{
    /// <summary>
    /// As a OneActive conductor it keeps at most one KenmerkViewModel active, so activating another
    /// level's view model deactivates the one before it.
    /// </summary>
    public class KeuringsObjectKenmerkenConductorViewModel :
        Conductor<KenmerkViewModel>.Collection.OneActive, IDisposable
    {
        #region Private members
        private readonly ISyncService mSyncService;
        private readonly IDataService mDataService;
        private readonly IPdaSettingsService mPdaSettingsService;
        /// <summary>
        /// Root table of characteristic records, each with a KenmerkId, a ParentId pointing at the
        /// record one level up, an Omschrijving and a History flag that Remove sets instead of
        /// deleting.
        /// </summary>
        private readonly IGenericDataService<StamtabelKeuringsObjectKenmerk> mRootTableInspectionObjectPropertyService;
        private readonly IModalNavigationService mNavigationService;
        private readonly IInspectionObjectService mInspectionObjectService;
        private readonly IAPKUserDialogs mUserDialogs;
        private readonly IAPKLogger mLogger;
        /// <summary>
        /// Source of the usage history: SaveToKeuringsObjectAsync writes to it, LoadMostUsed counts
        /// it and DeleteMostUsed prunes it.
        /// </summary>
        private readonly IActivityTracker mActivityTracker;

        /// <summary>
        /// Keyed by KenmerkPath, so adding a path that is already present updates that entry
        /// instead of duplicating it; its contents reach MostUsed through the binding set up in the
        /// constructor.
        /// </summary>
        private SourceCache<KermerkActivity, KenmerkPath> mMostUsedCache;
        
        #endregion
        /// <summary>
        /// Wires the commands and the most-used pipeline only; no data is loaded until
        /// OnInitializeAsync runs.
        /// </summary>
        public KeuringsObjectKenmerkenConductorViewModel(
            IModalNavigationService navigationService,
            ISyncService syncService,
            IDataService dataService,
            IPdaSettingsService pdaSettingsService,
            IInspectionObjectService inspectionObjectService,
            IGenericDataService<StamtabelKeuringsObjectKenmerk> rootTableInspectionObjectPropertyService,
            IAPKLogger logger, IAPKUserDialogs userDialogs, IActivityTracker activityTracker)
        {
            mSyncService = syncService;
            mDataService = dataService;
            // Only this dependency and the root-table service are null-checked; the others are
            // stored as given.
            mPdaSettingsService = pdaSettingsService ?? throw new ArgumentNullException();
            mRootTableInspectionObjectPropertyService = rootTableInspectionObjectPropertyService ?? throw new ArgumentNullException();
            mNavigationService = navigationService;
            mUserDialogs = userDialogs;
            mLogger = logger;
            mActivityTracker = activityTracker;
            mInspectionObjectService = inspectionObjectService;
            
            mDisposable = new CompositeDisposable();

            BackCommand = new AsyncCommand(Back,
                null,
                logger);

            AddCommand = new AsyncCommand(Add,
                null,
                logger);

            ProgressBarVisible = false;
            
            // One subject is handed to every KenmerkViewModel this conductor creates, so a
            // predicate pushed here by OnCurrentFilterChanged or Add goes to the level view
            // models.
            Filter = new Subject<Func<StamtabelKeuringsObjectKenmerkListItem, bool>>();
            Filter.OnNext(b => true);
            
            // The key selector makes the four-id path the identity of each most-used entry.
            mMostUsedCache = new SourceCache<KermerkActivity, KenmerkPath>(c => c.Item);
            MostUsed = new ObservableCollectionExtended<KermerkActivity>();

            // Each entry added to the cache first loads its display data from the root table; Bind
            // mirrors the cache into MostUsed and does a full reset when one change set holds more
            // than 25 changes.
            mMostUsedCache.Connect().OnItemAdded(async c =>
                    {
                        await c.Load(rootTableInspectionObjectPropertyService);
                    })
                .SubscribeOn(RxApp.MainThreadScheduler)
                .Bind(MostUsed, 25)
                .Subscribe();


            KenmerkActivityChosenCommnand  = ReactiveCommand.CreateFromTask<KermerkActivity>(KenmerkActivityChosen);
            DeleteMostUsedCommand = ReactiveCommand.Create<KermerkActivity, Unit>(DeleteMostUsed);
            MostUsedThresholdReachedCommand = ReactiveCommand.Create(LoadMostUsedOverThreshhold);

            // Selecting an entry in the most-used list runs KenmerkActivityChosenCommnand with it;
            // the initial null that WhenAnyValue emits is ignored by the null check in
            // KenmerkActivityChosen.
            this.WhenAnyValue(c => c.SelectedMostUsedKenmerk).InvokeCommand(KenmerkActivityChosenCommnand);
        }

        /// <summary>
        /// Collects every KenmerkViewModel created by OnInitializeAsync, Next and Back so that
        /// Dispose can release them together.
        /// </summary>
        private readonly CompositeDisposable mDisposable;
        private bool mDisposed;

        #region Properties
        /// <summary>
        /// Must be set before initialization, because OnInitializeAsync reads its four ids and
        /// SaveToKeuringsObjectAsync writes the chosen ids back into it.
        /// </summary>
        public EvbeVo.v2.Client.Domain.Entities.KeuringsObject KeuringsObject
        {
            get => mKeuringsObject;
            set
            {
                if (Equals(mKeuringsObject, value)) return;
                mKeuringsObject = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(KeuringsObject)));
            }
        }

        public Guid? ParentKo
        {
            get => mParentKo;
            set
            {
                if (Equals(mParentKo, value)) return;
                mParentKo = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(ParentKo)));
            }
        }

        /// <summary>
        /// Passed only to the first level's view model in OnInitializeAsync; Next and Back pass
        /// null instead.
        /// </summary>
        public Expression<Func<StamtabelKeuringsObjectKenmerk, bool>> PreloadFilter
        {
            get => mPreloadFilter;
            set
            {
                if (Equals(mPreloadFilter, value)) return;
                mPreloadFilter = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(PreloadFilter)));
            }
        }

        public Subject<Func<StamtabelKeuringsObjectKenmerkListItem, bool>> Filter { get; }

        /// <summary>
        /// Next and Back move this with ++ and --, relying on consecutive enum values from None
        /// through Categorie, Soort and Merk up to Type.
        /// </summary>
        public KenmerkSelectionStep CurrentStep
        {
            get => mCurrentStep;
            set
            {
                if (mCurrentStep == value) return;
                mCurrentStep = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(CurrentStep)));
            }
        }

        /// <summary>
        /// The new predicate is pushed before the change notification, so the list is already
        /// refiltered when bindings see the new text.
        /// </summary>
        public string CurrentFilter
        {
            get => mCurrentFilter;
            set
            {
                if (string.Equals(mCurrentFilter, value)) return;
                mCurrentFilter = value;
                OnCurrentFilterChanged();
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(CurrentFilter)));
            }
        }

        public string Title
        {
            get => mTitle;
            set
            {
                if (string.Equals(mTitle, value)) return;
                mTitle = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Title)));
            }
        }

        public string NavigationPath
        {
            get => mNavigationPath;
            set
            {
                if (string.Equals(mNavigationPath, value)) return;
                mNavigationPath = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(NavigationPath)));
            }
        }

        public ICommand BackCommand
        {
            get => mBackCommand;
            set
            {
                if (Equals(mBackCommand, value)) return;
                mBackCommand = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(BackCommand)));
            }
        }

        public ICommand AddCommand
        {
            get => mAddCommand;
            set
            {
                if (Equals(mAddCommand, value)) return;
                mAddCommand = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(AddCommand)));
            }
        }

        /// <summary>
        /// These four ids hold the choice made at each level: Next fills them one by one,
        /// KenmerkActivityChosen sets all of them at once, and GetCurrentStepGuid reads them back
        /// per step.
        /// </summary>
        public Guid? CategorieId
        {
            get => mCategorieId;
            set
            {
                if (Equals(mCategorieId, value)) return;
                mCategorieId = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(CategorieId)));
            }
        }

        public Guid? SoortId
        {
            get => mSoortId;
            set
            {
                if (Equals(mSoortId, value)) return;
                mSoortId = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(SoortId)));
            }
        }

        public Guid? MerkId
        {
            get => mMerkId;
            set
            {
                if (Equals(mMerkId, value)) return;
                mMerkId = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(MerkId)));
            }
        }

        public Guid? TypeId
        {
            get => mTypeId;
            set
            {
                if (Equals(mTypeId, value)) return;
                mTypeId = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(TypeId)));
            }
        }
        /// <summary>
        /// Set in ActivateItemAsync from CheckForItemBlocking for the level just activated, and
        /// copied onto that level's view model.
        /// </summary>
        public bool BlockEditing
        {
            get => mBlockEditing;
            set
            {
                if (mBlockEditing == value) return;
                mBlockEditing = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(BlockEditing)));
            }
        }
        
        public bool ProgressBarVisible
        {
            get => mProgressBarVisible;
            set
            {
                if (mProgressBarVisible == value) return;
                mProgressBarVisible = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(ProgressBarVisible)));
            }
        }
        
        public ObservableCollectionExtended<KermerkActivity> MostUsed
        {
            get => mMostUsed;
            set
            {
                if (Equals(mMostUsed, value)) return;
                mMostUsed = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(MostUsed)));
            }
        }

        /// <summary>
        /// Besides ShowMostUsed it also raises a change for ToggleMostUsedCommand, whose getter
        /// builds a new Command on every read, so bindings fetch a fresh instance.
        /// </summary>
        public bool ShowMostUsed
        {
            get => mShowMostUsed;
            set
            {
                if (mShowMostUsed == value) return;
                mShowMostUsed = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(ToggleMostUsedCommand)));
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(ShowMostUsed)));
            }
        }
        
        public bool DeleteMostUsedMode
        {
            get => mDeleteMostUsedMode;
            set
            {
                if (mDeleteMostUsedMode == value) return;
                mDeleteMostUsedMode = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(ToggleDeleteModeCommand)));
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(DeleteMostUsedMode)));
            }
        }
       
        public ICommand ToggleMostUsedCommand => new Command(ToggleMostUsed);

        public ICommand ToggleDeleteModeCommand => new Command(ToggleDeleteMode);

        public ReactiveCommand<KermerkActivity, Unit> KenmerkActivityChosenCommnand
        {
            get => mKenmerkActivityChosenCommnand;
            set
            {
                if (Equals(mKenmerkActivityChosenCommnand, value)) return;
                mKenmerkActivityChosenCommnand = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(KenmerkActivityChosenCommnand)));
            }
        }

        public ReactiveCommand<KermerkActivity, Unit> DeleteMostUsedCommand
        {
            get => mDeleteMostUsedCommand;
            set
            {
                if (Equals(mDeleteMostUsedCommand, value)) return;
                mDeleteMostUsedCommand = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(DeleteMostUsedCommand)));
            }
        }

        public KermerkActivity SelectedMostUsedKenmerk
        {
            get => mSelectedMostUsedKenmerk;
            set
            {
                if (Equals(mSelectedMostUsedKenmerk, value)) return;
                mSelectedMostUsedKenmerk = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(SelectedMostUsedKenmerk)));
            }
        }

        public ReactiveCommand<Unit, Unit> MostUsedThresholdReachedCommand
        {
            get => mMostUsedThresholdReachedCommand;
            set
            {
                if (Equals(mMostUsedThresholdReachedCommand, value)) return;
                mMostUsedThresholdReachedCommand = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(MostUsedThresholdReachedCommand)));
            }
        }
        
        
        /// <summary>
        /// Prunes the history behind one most-used entry. An activity is removed when every related
        /// id in it equals one of the entry's four ids, in any position. With path ids A, B, C, D,
        /// an activity related to A, B, C, D goes, while one related to A, B, C, E stays.
        /// Activities whose Related is null are kept through the ?? false, while an empty list
        /// passes TrueForAll and is removed. Removing the entry from the cache then removes it from
        /// MostUsed.
        /// </summary>
        private Unit DeleteMostUsed(KermerkActivity arg)
        {
            // A null arg stops here without touching the history or the cache.
            if (arg?.Item == null) return Unit.Default;

            mActivityTracker.Activities.RemoveAll(c =>
            {
                return c.Related?.ToList().TrueForAll(h =>
                {
                    if (arg.Item.Categorie == h.Id || arg.Item.Soort == h.Id
                                                            || arg.Item.Merk == h.Id || arg.Item.Type == h.Id) return true;
                    return false;
                })??false;
            });
            
            mMostUsedCache.Remove(arg);
            
            return Unit.Default;
        }
        
        #endregion
        /// <summary>
        /// The object's stored ids are copied into the four step ids before the first view model is
        /// built, because GetCurrentStepGuid reads them to find that level's parent.
        /// </summary>
        protected override async Task OnInitializeAsync(CancellationToken cancellationToken)
        {
            CategorieId = KeuringsObject.Categorieid;
            SoortId = KeuringsObject.Soortid;
            MerkId = KeuringsObject.Merkid;
            TypeId = KeuringsObject.Typeid;

            // Routes the navigation service's back action through Back, so going back walks up one
            // level instead of leaving the page; OnDeactivateAsync restores a plain pop.
            mNavigationService.BackCommand = BackCommand;

            // The parent is the id chosen one level up: with CurrentStep at Soort it is
            // CategorieId, and at Categorie the level before is None, so the fixed default id from
            // GetCurrentStepGuid is used.
            var itemViewModel = new KenmerkViewModel(mSyncService, mRootTableInspectionObjectPropertyService, CurrentStep, GetCurrentStepGuid(CurrentStep - 1), PreloadFilter, Filter);
            mDisposable.Add(itemViewModel);

            await ActivateItemAsync(itemViewModel, cancellationToken);

            // If activation left no active item, the most-used list is not loaded and the base
            // initialization is skipped.
            if (ActiveItem == null)
                return;

            // Reads the same preference key that ToggleMostUsed writes; the first page of up to 15
            // most-used paths is then put into the cache.
            ShowMostUsed = Preferences.Get("ShowMostUsed", false);
            mMostUsedCache.AddOrUpdate(LoadMostUsed());

            await base.OnInitializeAsync(cancellationToken);
        }

        protected override Task OnDeactivateAsync(bool close, CancellationToken cancellationToken)
        {
            mNavigationService.BackCommand = ReactiveCommand.CreateFromTask<Page>(mNavigationService.PopAsync);
            return base.OnDeactivateAsync(close, cancellationToken);
        }

        /// <summary>
        /// After the base activation this builds up the item through IoC, ties its deactivation to
        /// this conductor and loads its entries. It then computes the path text, the title and the
        /// blocking state. The progress bar stays visible for that whole sequence.
        /// </summary>
        public override async Task ActivateItemAsync(KenmerkViewModel item, CancellationToken cancellationToken)
        {
            await base.ActivateItemAsync(item, cancellationToken);

            ProgressBarVisible = true;
            IoC.BuildUp(item);
            item.DeactivateWith(this);
            await item.LoadData();

            await Task.Yield();
            // Builds the breadcrumb from the ids chosen on earlier levels, each looked up in the
            // root table and joined with a backslash. At Merk this gives CategorieText\SoortText,
            // and at Categorie it is empty. A record that is not found adds an empty segment.
            NavigationPath = await Task.Run(async () =>
            {
                if (CurrentStep != KenmerkSelectionStep.Categorie)
                {
                    List<StamtabelKeuringsObjectKenmerk> parents = new();

                    switch (CurrentStep)
                    {
                        case KenmerkSelectionStep.Categorie:
                            parents.Add(await GetCurrentStepValue(KenmerkSelectionStep.None));
                            break;
                        case KenmerkSelectionStep.Soort:
                            parents.Add(await GetCurrentStepValue(KenmerkSelectionStep.Categorie));
                            break;
                        case KenmerkSelectionStep.Merk:
                            parents.Add(await GetCurrentStepValue(KenmerkSelectionStep.Categorie));
                            parents.Add(await GetCurrentStepValue(KenmerkSelectionStep.Soort));
                            break;
                        case KenmerkSelectionStep.Type:
                            parents.Add(await GetCurrentStepValue(KenmerkSelectionStep.Categorie));
                            parents.Add(await GetCurrentStepValue(KenmerkSelectionStep.Soort));
                            parents.Add(await GetCurrentStepValue(KenmerkSelectionStep.Merk));
                            break;
                        case KenmerkSelectionStep.None:
                            break;
                    }

                    // With Globals.UseThirdLanguage set, ThirdLanguageDescription is used where
                    // present and Omschrijving otherwise.
                    return string.Join("\\", parents.Select(x => Globals.UseThirdLanguage
                        ? x?.ThirdLanguageDescription ?? x?.Omschrijving
                        : x?.Omschrijving))??"";
                }

                return "";
            }, cancellationToken);

            // The title is the enum member's name, for example Merk.
            Title = $"{CurrentStep}";

            // The result is also pushed onto the item, and NotifyOfPropertyChange raises the
            // change again even when the setter saw no difference.
            BlockEditing = await CheckForItemBlocking(item.CurrentStep, item.ParentId);
            item.BlockEditing = BlockEditing;
            NotifyOfPropertyChange(() => BlockEditing);
            
            // At the first level a list with a single entry is picked automatically unless the
            // user has gone back. Without the mHasGoneBack guard, going back to Categorie would
            // jump straight forward again.
            if (CurrentStep == KenmerkSelectionStep.Categorie)
            {
                if (item.KenmerkList?.Count == 1 && !mHasGoneBack)
                {
                    await Next(item.KenmerkList?.FirstOrDefault()?.Kenmerk);
                }
            }

            ProgressBarVisible = false;
        }

        /// <summary>
        /// Set by Back and never reset in this class, so after the first Back the automatic pick at
        /// Categorie stops for this conductor.
        /// </summary>
        private bool mHasGoneBack = false;

        /// <summary>
        /// Loads the next page by skipping what the cache already holds: with 15 cached entries,
        /// entries 16 to 30 of the ranking are added.
        /// </summary>
        private void LoadMostUsedOverThreshhold()
        {
            mMostUsedCache.AddOrUpdate(LoadMostUsed(mMostUsedCache.Count));
        }
        
        /// <summary>
        /// Ranks the recorded path choices. Only activities carrying both the KeuringsObjectKenmerk
        /// and Use flags count, which are the ones SaveToKeuringsObjectAsync records. Equal paths
        /// are grouped by the struct's field-wise equality and counted, so three saves of path P
        /// and one of Q give (3, P) then (1, Q). After sorting by count, skip and take 15 select
        /// one page.
        /// </summary>
        private KermerkActivity[] LoadMostUsed(int skip = 0)
        {
            return mActivityTracker.Activities.Where(c =>
                {
                    return c.ActivityType.HasFlag(ActivityType.KeuringsObjectKenmerk | ActivityType.Use);
                })
                .Select(KermerkPathFromActivity)
                .GroupBy(c => c)
                .Select(c => new KermerkActivity(c.Count(), c.FirstOrDefault()))
                .OrderByDescending(c => c.UseCount)
                .Skip(skip)
                .Take(15)
                .ToArray();
        }
        
        /// <summary>
        /// Turns an activity's related entries into a four-id path by taking, for each level, the
        /// first entry whose type fits that level.
        /// </summary>
        private KenmerkPath KermerkPathFromActivity(ActivityItem c)
        {
            // (h.objectType | X) == X holds when h.objectType has no bits outside X, which includes
            // a type of zero. When no related entry matches, FirstOrDefault gives an empty entry
            // whose Id is null.
            var categorie = c.Related.FirstOrDefault(h => (h.objectType | RelatedObjectType.KenmerkCategorie) == RelatedObjectType.KenmerkCategorie);
            var soort = c.Related.FirstOrDefault(h => (h.objectType | RelatedObjectType.KenmerkSoort) == RelatedObjectType.KenmerkSoort);
            var merk = c.Related.FirstOrDefault(h => (h.objectType | RelatedObjectType.KenmerkMerk) == RelatedObjectType.KenmerkMerk);
            var type = c.Related.FirstOrDefault(h => (h.objectType | RelatedObjectType.KenmerkType) == RelatedObjectType.KenmerkType);
            return new KenmerkPath()
            {
                Categorie = categorie.Id,
                Soort = soort.Id,
                Merk = merk.Id,
                Type = type.Id
            };
        }

        /// <summary>
        /// Applies a most-used path in one go. The ids are copied into the step ids only when all
        /// four parse as GUIDs; they are then saved onto the inspection object and the page is
        /// popped. Otherwise nothing changes. Saving also records a new use of that path.
        /// </summary>
        public async Task<Unit> KenmerkActivityChosen([NotNull] KermerkActivity item)
        {
            if (item != null)
            {
                if (Guid.TryParse(item.Item.Categorie, out var categorie)
                    && Guid.TryParse(item.Item.Soort, out var soort)
                    && Guid.TryParse(item.Item.Merk, out var merk)
                    && Guid.TryParse(item.Item.Type, out var type))
                {
                    CategorieId = categorie;
                    SoortId = soort;
                    MerkId = merk;
                    TypeId = type;

                    await SaveToKeuringsObjectAsync();
                    await mNavigationService.PopAsync();
                }
            }
            return Unit.Default;
        }

        /// <summary>
        /// Holds the four ids as strings, in the form they come from activity entries. As a struct
        /// with default value equality, two paths with the same four strings are equal, which
        /// GroupBy in LoadMostUsed and the cache key rely on.
        /// </summary>
        public struct KenmerkPath
        {
            public string Categorie { get; set; }
            public string Soort { get; set; }
            
            public string Merk { get; set; }
            
            public string Type { get; set; }
            
        }
        
        /// <summary>
        /// Decides whether the level being shown may be edited. Unless the new configuration
        /// setting parses as true, the legacy check decides. Otherwise a global block setting wins,
        /// and after that a JSON object of lock flags is consulted.
        /// </summary>
        private async Task<bool> CheckForItemBlocking(KenmerkSelectionStep step, Guid? parentId)
        {
            if (!((await mPdaSettingsService.GetSetting("configUseNewPdaConfiguration"))?.Value is { } stgNewPdaConfiguration && bool.TryParse(stgNewPdaConfiguration, out var useNewPdaConfiguration) && useNewPdaConfiguration))
                return await LegacyCheckForItemBlocking(step, parentId);
            
            if ((await mPdaSettingsService.GetSetting("configBlockStamtabelKeuringsobjectKenmerkEditing"))?.Value is { } stgBlocked && bool.TryParse(stgBlocked, out var blocked) && blocked)
                return true;
            
            if ((await mPdaSettingsService.GetSetting("configStamtabelKeuringsobjectKenmerkLocks"))?.Value is not {} stgBlockades || string.IsNullOrEmpty(stgBlockades))
                return false;
            
            // The dictionary compares keys case-sensitively, which is why the step name and GUIDs
            // are upper-cased before lookup; a setting like {"MERK": true} blocks the Merk level.
            var blockades = JsonConvert.DeserializeObject<Dictionary<string, bool>>(stgBlockades);

            if (!blockades.Any())
                return false;
            
            // Only the current step's name is checked here; the names of the levels above it are
            // not.
            var key = step.ToString().ToUpper();
            if (blockades.ContainsKey(key))
                if (blockades[key] == true)
                    return true;

            // Walks up the parent chain once per level above None. At Type with parent MerkId it
            // checks the chosen Merk record, then its parent Soort record, then the Categorie
            // record. An ancestor id set to true blocks; false or a missing key lets the walk
            // continue.
            while (step != KenmerkSelectionStep.None)
            {
                var parentIdInterpreted = string.Empty;
                if (parentId.HasValue)
                {
                    parentIdInterpreted = parentId.Value.ToString().ToUpper();
                }
                if (!string.IsNullOrEmpty(parentIdInterpreted) && blockades.ContainsKey(parentIdInterpreted) && blockades[parentIdInterpreted])
                    return true;

                // The parent's record is found by KenmerkId. A missing record makes the next id
                // null, which the check above then skips.
                var p = await mRootTableInspectionObjectPropertyService.GetAsync(r => r.KenmerkId == parentId);
                parentId = p?.ParentId;
                step--;
            }

            return false;
        }

        [Obsolete]
        private async Task<bool> LegacyCheckForItemBlocking(KenmerkSelectionStep step, Guid? ParentId)
        {
            bool blocked;

            while (true)
            {
                blocked = false;
                bool foundSetting = false;

                // CompletelyBlockEditingKenmerken blocks at once, whatever the per-level entries
                // say.
                if (mDataService.ConfigFile.CompletelyBlockEditingKenmerken)
                {
                    blocked = true;
                    foundSetting = true;
                }
                else
                {
                    // The outer table is found by a lower-case name, and the entries inside it by
                    // upper-case step names and GUIDs.
                    if (mDataService.ConfigFile.Blockades.ContainsKey("StamtabelKeuringsObjectKenmerk".ToLower()))
                    {
                        if (mDataService.ConfigFile.Blockades["StamtabelKeuringsObjectKenmerk".ToLower()]
                            .ContainsKey(step.ToString().ToUpper()))
                        {
                            blocked = mDataService.ConfigFile.Blockades["StamtabelKeuringsObjectKenmerk".ToLower()][
                                step.ToString().ToUpper()];
                            foundSetting = true;
                        }

                        // At one level the parent-id entry, when present, overrides the step-name
                        // entry because it is read second.
                        if (ParentId.HasValue)
                        {
                            if (mDataService.ConfigFile.Blockades["StamtabelKeuringsObjectKenmerk".ToLower()]
                                .ContainsKey(ParentId.Value.ToString().ToUpper()))
                            {
                                blocked = mDataService.ConfigFile.Blockades["StamtabelKeuringsObjectKenmerk".ToLower()][
                                    ParentId.Value.ToString().ToUpper()];
                                foundSetting = true;
                            }
                        }
                    }
                }

                if (foundSetting)
                {
                    break;
                }
                else
                {
                    if (step == KenmerkSelectionStep.None)
                    {
                        return false;
                    }
                    else
                    {
                        // Here the parent record is fetched by its id, not by KenmerkId as in the
                        // newer check.
                        var parent =  await mRootTableInspectionObjectPropertyService.GetByIdAsync(ParentId);
                        step--;
                        ParentId = parent?.ParentId;
                    }
                }
            }

            return blocked;
        }

        /// <summary>
        /// Records the choice for the current level and opens the next one, listing children of the
        /// chosen record. At Type the path is complete: CurrentStep becomes None, the ids are saved
        /// and the page is popped. A null item only shows an alert.
        /// </summary>
        public async Task Next(StamtabelKeuringsObjectKenmerk item)
        {
            if (item == null)
            {
                await mUserDialogs.AlertAsync(AppResources.NOTHING_SELECTED);
                return;
            }

            var step = KenmerkSelectionStep.Categorie;

            Guid? ParentId = null;
            switch (CurrentStep)
            {
                case KenmerkSelectionStep.Categorie:
                    CategorieId = item.KenmerkId;
                    step = KenmerkSelectionStep.Soort;
                    ParentId = CategorieId;
                    break;
                case KenmerkSelectionStep.Soort:
                    SoortId = item.KenmerkId;
                    step = KenmerkSelectionStep.Merk;
                    ParentId = SoortId;
                    break;
                case KenmerkSelectionStep.Merk:
                    MerkId = item.KenmerkId;
                    step = KenmerkSelectionStep.Type;
                    ParentId = MerkId;
                    break;
                case KenmerkSelectionStep.Type:
                    TypeId = item.KenmerkId;
                    CurrentStep = KenmerkSelectionStep.None;
                    await SaveToKeuringsObjectAsync();
                    await mNavigationService.PopAsync();
                    return;
                // None, or any other value, leaves the page without saving.
                default:
                    await mNavigationService.PopAsync();
                    return;
            }

            KenmerkViewModel itemViewModel;

            // After ++ the conductor's CurrentStep equals step, so the new view model and the
            // conductor agree on the level.
            CurrentStep++;

            // The preload filter applies only to the first level, so null is passed here, together
            // with the shared Filter.
            itemViewModel = new KenmerkViewModel(mSyncService, mRootTableInspectionObjectPropertyService, step, ParentId, null, Filter);
            mDisposable.Add(itemViewModel);

            await ActivateItemAsync(itemViewModel, CancellationToken.None);
        }

        /// <summary>
        /// Moves up one level; from Categorie, -- reaches None and the page is popped. Otherwise
        /// the active list's ParentId is the record chosen at the new CurrentStep, and that
        /// record's own ParentId becomes the parent of the re-opened list. For example, going back
        /// to Soort lists the children of the chosen Categorie again.
        /// </summary>
        public async Task Back()
        {
            mHasGoneBack = true;
            CurrentStep--;
            if (CurrentStep == KenmerkSelectionStep.None)
            {
                await mNavigationService.PopAsync();
                return;
            }

            var aParent = ActiveItem.ParentId;

            // The current level is closed, so DeactivateItemAsync detaches its view before the
            // next one is shown.
            await DeactivateItemAsync(ActiveItem, true, CancellationToken.None);

            var par = await mRootTableInspectionObjectPropertyService.GetByIdAsync(aParent);
            var itemViewModel = new KenmerkViewModel(mSyncService, mRootTableInspectionObjectPropertyService, CurrentStep, par.ParentId, null, Filter);

            mDisposable.Add(itemViewModel);

            await ActivateItemAsync(itemViewModel, CancellationToken.None);
        }

        /// <summary>
        /// Does nothing unless all four ids are set. The ids are written onto the object first. The
        /// use is then recorded with the object id and one related entry per level, which
        /// LoadMostUsed and KermerkPathFromActivity read back. Finally the object is saved.
        /// </summary>
        private async Task SaveToKeuringsObjectAsync()
        {
            if (CategorieId != null && SoortId != null && MerkId != null && TypeId != null)
            {
                KeuringsObject.Categorieid = CategorieId;
                KeuringsObject.Soortid = SoortId;
                KeuringsObject.Merkid = MerkId;
                KeuringsObject.Typeid = TypeId;
                
                mActivityTracker.AddActivity(new ActivityItem(ActivityType.KeuringsObjectKenmerk | ActivityType.Use, DateTimeOffset.Now, this.KeuringsObject.KeuringsObjectId.ToString(), 
                    (RelatedObjectType.KenmerkCategorie, CategorieId?.ToString()),
                    (RelatedObjectType.KenmerkSoort, SoortId?.ToString()),
                    (RelatedObjectType.KenmerkMerk, MerkId?.ToString()),
                    (RelatedObjectType.KenmerkType, TypeId?.ToString())));

                await mInspectionObjectService.UpdateAsync(KeuringsObject);
            }
        }

        /// <summary>
        /// Creates a new record at the current level under the id chosen on the level above; at
        /// Categorie the fixed default id and group Categorie are used. Nothing is created when the
        /// prompt is cancelled, when there is no inspection object, or when the active list already
        /// holds an entry with the exact same description. Errors are logged and rethrown.
        /// </summary>
        public async Task Add()
        {
            try
            {
                var result = await mUserDialogs.PromptAsync(AppResources.AddButton);

                if (!result.Ok || this.KeuringsObject == null)
                    return;

                if (ActiveItem.KenmerkList.Any(b => b.Kenmerk?.Omschrijving == result.Value))
                {
                    await mUserDialogs.AlertAsync(AppResources.KeuringsObjectKenmerkenConductorViewModel__Bestaat_al, null, AppResources.OK);
                    return;
                }

                Guid? parentId = Guid.Parse("9dc18d60-51c1-dd11-b649-0013216bf032");
                var groep = "Categorie";
                switch (CurrentStep)
                {
                    case KenmerkSelectionStep.Soort:
                        parentId = CategorieId;
                        groep = "Soort";
                        break;
                    case KenmerkSelectionStep.Merk:
                        parentId = SoortId;
                        groep = "Merk";
                        break;
                    case KenmerkSelectionStep.Type:
                        parentId = MerkId;
                        groep = "Type";
                        break;
                }

                var guid = Guid.NewGuid();
                // The same new GUID serves as the string Id and as KenmerkId, so lookups by either
                // one find the record.
                var newItem = new StamtabelKeuringsObjectKenmerk() { Id = guid.ToString(), KenmerkId = guid, Omschrijving = result.Value, ParentId = parentId, Groep = groep, History = false};
                await mRootTableInspectionObjectPropertyService.CreateAsync(newItem);
                // The entry is appended to the shown list directly instead of reloading it,
                // reusing the active list's gesture handler.
                ActiveItem.KenmerkList.Add(new()
                {
                    Kenmerk = newItem, 
                    GestureRelay = ActiveItem.Gesture
                });
                // The match-all predicate makes the new entry visible; text in CurrentFilter no
                // longer filters until it changes again.
                Filter.OnNext(b => true);
            }
            catch (Exception e)
            {
                mLogger.WriteError(e);
                throw;
            }
        }

        /// <summary>
        /// Renames a record. The prompt starts with the current Omschrijving, and only on OK is the
        /// record changed and saved. Errors are logged and rethrown.
        /// </summary>
        public async Task Edit(StamtabelKeuringsObjectKenmerk item)
        {
            try
            {
                var prompConfig = new PromptConfig()
                {
                    Text = item.Omschrijving,
                    Title = AppResources.EditButton
                };
                var result = await mUserDialogs.PromptAsync(prompConfig);
                if (result.Ok)
                {
                    item.Omschrijving = result.Value;
                    await mRootTableInspectionObjectPropertyService.UpdateAsync(item);
                    // Caliburn raises this change on the conductor itself, under the name
                    // KenmerkList.
                    NotifyOfPropertyChange(() => ActiveItem.KenmerkList);
                }
            }
            catch (Exception e)
            {
                mLogger.WriteError(e);
                throw;
            }
        }

        /// <summary>
        /// After confirmation, removes a record by marking it History and saving it rather than
        /// deleting it, then reloads the active list.
        /// </summary>
        public async Task Remove(StamtabelKeuringsObjectKenmerk item)
        {
            if (item == null)
            {
                await mUserDialogs.AlertAsync(AppResources.NOTHING_SELECTED);
                return;
            }

            var result = await mUserDialogs.ConfirmAsync(
                new ConfirmConfig()
                {
                    Message = AppResources.CONFIRM_DELETE, Title = string.Empty
                });

            if (result)
            {
                item.History = true;
                await mRootTableInspectionObjectPropertyService.UpdateAsync(item);

                if (ActiveItem == null)
                    return;

                await ActiveItem?.LoadData();
            }
        }

        /// <summary>
        /// Loads the record chosen at the given level, for the breadcrumb built in
        /// ActivateItemAsync.
        /// </summary>
        private Task<StamtabelKeuringsObjectKenmerk> GetCurrentStepValue(KenmerkSelectionStep step)
        {
            var guid = GetCurrentStepGuid(step);
            return mRootTableInspectionObjectPropertyService.GetByIdAsync(guid);
        }

        /// <summary>
        /// Maps a level to the id chosen for it. None and any other value give the fixed default
        /// id, which Add also uses as the top-level parent.
        /// </summary>
        private Guid? GetCurrentStepGuid(KenmerkSelectionStep step)
        {
            return step switch
            {
                KenmerkSelectionStep.Categorie => CategorieId,
                KenmerkSelectionStep.Soort => SoortId,
                KenmerkSelectionStep.Merk => MerkId,
                KenmerkSelectionStep.Type => TypeId,
                _ => Guid.Parse("9dc18d60-51c1-dd11-b649-0013216bf032")
            };
        }

        public override Task DeactivateItemAsync(KenmerkViewModel item, bool close, CancellationToken cancellationToken)
        { 
            // When the next viewmodel is opening (deactivating this one) remove the reference
            // to the view of this conductor to prevent UI from breaking.
            if (close && item is not null && item.GetView() is ContentView view)
            {
                view.BindingContext = null;
                view.Content = null;
            }
            return base.DeactivateItemAsync(item, close, cancellationToken);
        }
        private EvbeVo.v2.Client.Domain.Entities.KeuringsObject mKeuringsObject;
        private Guid? mParentKo;
        private Expression<Func<StamtabelKeuringsObjectKenmerk, bool>> mPreloadFilter;
        private KenmerkSelectionStep mCurrentStep;
        private string mCurrentFilter;
        private string mTitle;
        private string mNavigationPath;
        private ICommand mBackCommand;
        private ICommand mAddCommand;
        private Guid? mCategorieId;
        private Guid? mSoortId;
        private Guid? mMerkId;
        private Guid? mTypeId;
        private bool mBlockEditing;
        private bool mProgressBarVisible;
        private ObservableCollectionExtended<KermerkActivity> mMostUsed;
        private bool mShowMostUsed;
        private bool mDeleteMostUsedMode;
        private ReactiveCommand<KermerkActivity, Unit> mKenmerkActivityChosenCommnand;
        private ReactiveCommand<KermerkActivity, Unit> mDeleteMostUsedCommand;
        private KermerkActivity mSelectedMostUsedKenmerk;
        private ReactiveCommand<Unit, Unit> mMostUsedThresholdReachedCommand;

        /// <summary>
        /// Pushes a predicate that keeps entries whose Omschrijving contains the current text,
        /// ignoring case, and keeps all entries when the text is blank. The lambda reads
        /// CurrentFilter each time it runs. While text is set, entries with no Omschrijving drop
        /// out.
        /// </summary>
        public void OnCurrentFilterChanged()
        {
            Filter.OnNext(b =>
            {
                if (!string.IsNullOrWhiteSpace(CurrentFilter))
                {
                    return b?.Kenmerk?.Omschrijving?.ToLower().Contains(CurrentFilter.ToLower()) == true;
                }
                return true;
            });
        }


        /// <summary>
        /// Flips the visibility and stores it under the key that OnInitializeAsync reads, so the
        /// choice persists across app starts.
        /// </summary>
        void ToggleMostUsed()
        {
            ShowMostUsed= !ShowMostUsed;
            Preferences.Set("ShowMostUsed", ShowMostUsed);
        }
        
        void ToggleDeleteMode()
        {
            DeleteMostUsedMode= !DeleteMostUsedMode;
        }

        /// <summary>
        /// The flag makes the body run once. Disposing mDisposable disposes every KenmerkViewModel
        /// created here.
        /// </summary>
        public void Dispose()
        {
            if (mDisposed)
                return;

            mDisposed = true;

            Filter?.Dispose();
            mDisposable.Dispose();
        }
    }
}

/*
 * Backs a screen that lists inspection objects for the service order and relation held in
 * StateManager, exposing bindable commands, two observable item collections and change-notifying
 * properties. The constructor stores the injected services and builds every command and
 * action-sheet option up front, including a filter sheet that opens a nested advanced-filter
 * sheet. OnActivateAsync closes the screen when StateManager lacks a service order or relation;
 * otherwise it takes over the navigator's back command, listens for NFC tags, loads data and
 * subscribes to search text and scanner input. OnDeactivateAsync undoes the back command, NFC and
 * scanner hookups, so activation and deactivation must alternate.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using EvbeVo.v2.Client.BusinessLogic;
using EvbeVo.v2.Client.BusinessLogic.Dialogs;
using EvbeVo.v2.Client.BusinessLogic.Interfaces;
using EvbeVo.v2.Client.Domain.Entities;
using EvbeVo.v2.Client.Domain.Services.Interfaces;
using EvbeVo.v2.Client.Extensions.Helper;
using EvbeVo.v2.Client.Localization;
using EvbeVo.v2.Shared.Common;
using DynamicData.Binding;
using Nito.AsyncEx;
using NodaTime;
using ReactiveUI;
using Syncfusion.ListView.XForms;
using Xamarin.Forms;
using EvbeVo.v2.Client.ViewModels.Static;

namespace EvbeVo.v2.Client.ViewModels.KeuringsObject
{
    using ServiceOrder = global::EvbeVo.v2.Client.Domain.Entities.ServiceOrder;
    public partial class KeuringsObjectenListViewModel : CYSANOScreen
    {
        /// <summary>
        /// Collects the search-text subscription, the scanner subscription and a hook that calls
        /// HandleDeactivation; disposing it runs that hook.
        /// </summary>
        private readonly CompositeDisposable mDisposable;
        private readonly IScanner mScanner;
        private readonly INfcReader mNfcReader;
        private readonly IServiceOrderService mServiceOrderService;
        private readonly IInspectionObjectService mInspectionObjectService;
        private readonly IInspectionResultService mInspectionResultService;
        private readonly IGenericDataService<StamtabelKeuringsObjectKenmerk> mRootTableInspectionObjectCharacteristicService;
        private readonly IGenericDataService<ReparatieStatus> mRepairstateService;
        private readonly IPdaSettingsService mPdaSettingsService;
        private readonly IValidationService mValidationService;
        private readonly IGenericDataService<StamtabelKeuringsResultaatVervolgAktie> mRootTableInspectionNextAction;
        private readonly IGenericDataService<Keuzelijst> mKeuzelijstService;
        private readonly IGenericDataService<Annotations> mAnnotationSerivce;
        private readonly IGenericDataService<AnnotationMaps> mAnnotationMapService;
        /// <summary>
        /// Built once in the constructor, so the filter options stay fixed for the lifetime of the
        /// view model.
        /// </summary>
        private readonly TALNOFENActionSheetConfig mFilterconfig;
        private readonly CustomActionSheetOption mFilterOption;
        private readonly CustomActionSheetOption mCountActionOption;
        private readonly CustomActionSheetOption mOpenLocationTreeOption;
        private readonly CustomActionSheetOption mCopyActionOption;
        private readonly CustomActionSheetOption mCopyBulk;
        private readonly CustomActionSheetOption mOpenAnnotationMapOption;
        private ICommand mChangeAnnotationMapCommand;
        private Guid mActiveAnnotationMapId;        

        /// <summary>
        /// A dedicated private object, usable as a lock target because no outside code can reach
        /// it.
        /// </summary>
        private readonly object mMenuLockObject = new object();
        private bool mMenuLock;
        private bool mScreenIsActive;
        private IDisposable mScanDisposable;
        private string mScanResult;
        private ServiceOrder mCurrentServiceorder;
        private List<StamtabelKeuringsResultaatVervolgAktie> mVervolgAkties;
        private List<Keuzelijst> mInspectionStatuses;
        private KeuringsObjectListItem mSelectedItem;
        private bool mHistoryUpdating;
        private bool mDoNotShowMenuOnActivate;
        private string mActiveTextFilter;
        private List<string> mObjectInvalidCharacters;
        private Guid? mLastCheckedObjectId = null;
        private List<ValidationRules> mValidationRules;
        private bool mShowGroundPlan;
        private bool mOpenOrderWhenAllObjectsInspected;
        private Guid? mSelectedServiceOrderType;
        private Guid? mParentId;
        private string mCurrentFilter;
        private Command<object> mScrollToCommand;
        private string mKlantNaam;
        private string mSearchFilterQuery;
        private bool mIsRefreshing;
        private KeuringsObjectListItem mListSelectedItem;
        private bool mViewOnly;
        /// <summary>
        /// Starts true, so the service order filter counts as active until something sets
        /// ServiceOrderFilterActive to false.
        /// </summary>
        private bool mServiceorderFilterActive = true;

        /// <summary>
        /// Every dependency except scanner is rejected with an exception when null; scanner is
        /// stored as given, so a null scanner only surfaces when OnActivateAsync reads
        /// mScanner.SdkScannerSupported.
        /// </summary>
        public KeuringsObjectenListViewModel(IScanner scanner, INfcReader nfcReader, IServiceOrderService serviceOrderService, IInspectionObjectService inspectionObjectService, IInspectionResultService inspectionResultService, IGenericDataService<StamtabelKeuringsObjectKenmerk> rootTableInspectionObjectCharacteristicService, IGenericDataService<ReparatieStatus> repairstateService, IPdaSettingsService pdaSettingsService, IValidationService validationService, IGenericDataService<StamtabelKeuringsResultaatVervolgAktie> rootTableInspectionNextAction, IGenericDataService<Keuzelijst> keuzelijstService, IGenericDataService<Annotations> annotationSerivce, IGenericDataService<AnnotationMaps> annotationMapSerive)
        {
            mScanner = scanner;
            mNfcReader = nfcReader ?? throw new ArgumentNullException();
            mServiceOrderService = serviceOrderService ?? throw new ArgumentException(nameof(serviceOrderService));
            mInspectionObjectService = inspectionObjectService ?? throw new ArgumentException(nameof(inspectionObjectService));
            mInspectionResultService = inspectionResultService ?? throw new ArgumentException(nameof(inspectionResultService));
            mRootTableInspectionObjectCharacteristicService = rootTableInspectionObjectCharacteristicService ?? throw new ArgumentException(nameof(rootTableInspectionObjectCharacteristicService));
            mRepairstateService = repairstateService ?? throw new ArgumentNullException(nameof(repairstateService));
            mPdaSettingsService = pdaSettingsService ?? throw new ArgumentNullException(nameof(pdaSettingsService));
            mValidationService = validationService ?? throw new ArgumentNullException("Validation");
            mRootTableInspectionNextAction = rootTableInspectionNextAction ?? throw new ArgumentNullException(nameof(rootTableInspectionNextAction));
            mKeuzelijstService = keuzelijstService ?? throw new ArgumentNullException(nameof(keuzelijstService));
            mAnnotationMapService = annotationMapSerive ?? throw new ArgumentNullException(nameof(annotationMapSerive));
            mAnnotationSerivce = annotationSerivce ?? throw new ArgumentNullException(nameof(annotationSerivce));

            // The commands are created before the action-sheet options below because mFilterOption
            // captures FilterCommand's value at construction; building the options first would
            // store null.
            FilterCommand = new Xamarin.Forms.Command(FilterToolbar);
            ScanCommand = new Xamarin.Forms.Command(async () => await Scan().ConfigureAwait(false));
            MenuCommand = new Xamarin.Forms.Command(MenuToolbar);
            MapSubMenuCommand = new Xamarin.Forms.Command(MapSubMenuToolbar);
            BackCommand = new Xamarin.Forms.Command(async () => await Back().ConfigureAwait(false));
            // The pull-to-refresh argument is ignored; every refresh goes through ReloadAll.
            ReloadAllCommand = new Xamarin.Forms.Command<object>((pullingEventArgs) => ReloadAll().ConfigureAwait(true));
            InspectionObjectTappedCommand = new Xamarin.Forms.Command<Syncfusion.ListView.XForms.ItemTappedEventArgs>(ItemTapped);
            // Runs ReloadObjects immediately with the current query, bypassing the 250 ms throttle
            // that OnActivateAsync applies to typed changes.
            SearchCommand = new Xamarin.Forms.Command(() => ReloadObjects(SearchFilterQuery));
            ChangeAnnotationMapCommand = new Xamarin.Forms.Command(async () => await ChangeAnnotationMap());

            InspectionObjectSource = new ObservableCollection<KeuringsObjectListItem>();
            InspectionChildObjectSource = new ObservableCollection<KeuringsObjectListItem>();
            mFilterOption = new CustomActionSheetOption(AppResources.FilterMenu, FilterCommand, "fas-filter");
            mCountActionOption = new CustomActionSheetOption(AppResources.CountLabel, Commands.NavigateToServiceOrderCountCommand, "fas-chart-bar");
            mCopyActionOption = new CustomActionSheetOption(AppResources.COPY_OBJECT, new Extensions.Helper.AsyncCommand(CopyAsync), "far-copy");
            mCopyBulk = new CustomActionSheetOption(AppResources.KeuringsObjectenListViewModel__Copybulk, new Extensions.Helper.AsyncCommand(BulkCopy), "fas-clone");
            mOpenLocationTreeOption = new CustomActionSheetOption(AppResources.LocationTree, Commands.NavigateToLoctionTreeRelationCommand, "fas-tree");
            mOpenAnnotationMapOption = new CustomActionSheetOption(AppResources.LayoutLocationLabel, new Xamarin.Forms.Command(() => OpenLayout(null)), "fas-search-location");

            // A local sheet captured by the AdvancedFiltering option's lambda below; it is never
            // stored in a field, so the nested menu lives only through that closure.
            TALNOFENActionSheetConfig AdvancedFilterconfig = new TALNOFENActionSheetConfig()
            {
                Title = AppResources.Advanced,
                Options = new List<CustomActionSheetOption>
                {
                    new CustomActionSheetOption(AppResources.PreviousState, new Extensions.Helper.AsyncCommand(async () => await FilterByPreviousState()),"fas-filter"),
                    new CustomActionSheetOption(AppResources.PreviousNextAction, new Extensions.Helper.AsyncCommand(async () => await FilterByPreviousFollowupAction()),"fas-filter"),
                    new CustomActionSheetOption(AppResources.ShowPreviousStateColor, new Extensions.Helper.AsyncCommand(async ()=> await PaintRowsWithLastStateColor()),"fas-filter"),
                    new CustomActionSheetOption(AppResources.LabelRepairState, new Extensions.Helper.AsyncCommand(InitSortenAsync),"fas-filter")
                }
            };

            // The top-level filter sheet; its last option opens the nested AdvancedFilterconfig
            // sheet through UserDialogs.ActionSheet, and Reset calls ResetFilters.
            mFilterconfig = new TALNOFENActionSheetConfig()
            {
                Title = AppResources.FilterMenu,
                Options = new List<CustomActionSheetOption>
                {
                    new CustomActionSheetOption(AppResources.Reset, new Extensions.Helper.AsyncCommand(ResetFilters),"fas-filter"),
                    new CustomActionSheetOption(AppResources.State, new Xamarin.Forms.Command(async () => await FilterByStatus()),"fas-filter"),
                    new CustomActionSheetOption(AppResources.FollowupAction, new Extensions.Helper.AsyncCommand(async() => await FilterByNextAction()),"fas-filter"),
                    new CustomActionSheetOption(AppResources.Location, new Extensions.Helper.AsyncCommand(async () => await FilterByLocation()),"fas-filter"),
                    new CustomActionSheetOption(AppResources.Inspected, new Xamarin.Forms.Command(FilterByInspected),"fas-filter"),
                    new CustomActionSheetOption(AppResources.ToInspect, new Xamarin.Forms.Command(FilterByToInspect),"fas-filter"),
                    new CustomActionSheetOption(AppResources.Category, new Extensions.Helper.AsyncCommand(async() => await FilterByCategories()),"fas-filter"),
                    new CustomActionSheetOption(AppResources.AdvancedFiltering, new Xamarin.Forms.Command(() => UserDialogs.ActionSheet(AdvancedFilterconfig)),"fas-filter")
                }
            };
            mDisposable = new CompositeDisposable();
        }

        protected override async Task OnActivateAsync(CancellationToken cancellationToken)
        {
            try
            {
                // A null Guid? never equals Guid.Empty, so the empty and the null cases are tested
                // separately; either missing id shows an alert, logs the message and pops the
                // screen before any subscription is made, leaving mScreenIsActive unchanged.
                if (StateManager.CurrentServiceOrder == Guid.Empty || StateManager.CurrentRelatie == Guid.Empty || StateManager.CurrentServiceOrder == null || StateManager.CurrentRelatie == null)
                {
                    await UserDialogs.AlertAsync(AppResources.ServiceOrderOrRelationCouldNotBeLoadedScreenWillBeClosed);
                    Logger.WriteError(new TornevelManualException(AppResources.ServiceOrderOrRelationCouldNotBeLoadedScreenWillBeClosed));
                    await Navigator.PopAsync();
                    return;
                }

                mScreenIsActive = true;

                // Routes navigator back actions through Back() while the screen is active;
                // OnDeactivateAsync replaces it with a plain PopAsync command.
                Navigator.BackCommand = BackCommand;

                // Attached here and detached in OnDeactivateAsync; two activations without a
                // deactivation in between would attach OnNfcTagRead twice, so it would run twice
                // per tag.
                mNfcReader.NfcTagReadEvent += OnNfcTagRead;
                // ConfigureAwait(false) lets the code after LoadAsync continue on a thread-pool
                // thread, so the subscriptions below are not guaranteed to be set up on the UI
                // thread.
                await LoadAsync().ConfigureAwait(false);

                // WhenValueChanged emits the current SearchFilterQuery and each later change;
                // Throttle passes a value only after 250 ms without a newer one, so typing "p",
                // "pu", "pum" quickly yields a single SetFilterQuery("pum"). Subscribe with no
                // handler just starts the pipeline, and SetFilterQuery runs on the Rx default
                // scheduler rather than the UI thread.
                this.WhenValueChanged(t => t.SearchFilterQuery)
                    .Throttle(TimeSpan.FromMilliseconds(250))
                    .Select(SetFilterQuery)
                    .Subscribe()
                    .DisposeWith(mDisposable);

                try
                {
                    // With SDK scanner support each scan is handed to OnScanResult asynchronously;
                    // otherwise key presses go to OnKeyPress. The ?. leaves mScanDisposable null
                    // when the chosen observable is null.
                    mScanDisposable = mScanner.SdkScannerSupported
                        ? mScanner.ScanObservable?.Subscribe(async scan => await OnScanResult(scan))
                        : mScanner.KeyPressObservable?.Subscribe(OnKeyPress);

                    mScanDisposable.DisposeWith(mDisposable);
                }
                catch (Exception e)
                {
                    // Logged here and rethrown, so the outer handler logs the same exception again
                    // and the HandleDeactivation hook below is never registered.
                    Logger.WriteError(e);
                    throw;
                }                    

                // Disposable.Create runs HandleDeactivation when mDisposable is disposed.
                Disposable.Create(HandleDeactivation).DisposeWith(mDisposable);
            }
            catch (Exception ex)
            {
                // Exceptions are logged and swallowed, so activation completes without error even
                // when loading or subscribing failed.
                Logger.WriteError(ex);
            }
        }

        protected override Task OnDeactivateAsync(bool close, CancellationToken cancellationToken)
        {
            // Set false here and true only in OnActivateAsync, after the service order and
            // relation check passes.
            mScreenIsActive = false;

            // Replaces the BackCommand set during activation with a command that only pops the
            // page.
            if (Navigator != null)          
                Navigator.BackCommand = ReactiveCommand.CreateFromTask(Navigator.PopAsync);          

            if (mNfcReader != null)
                mNfcReader.NfcTagReadEvent -= OnNfcTagRead;

            // Only the scanner subscription is disposed; mDisposable stays alive, so the search
            // pipeline and the HandleDeactivation hook are not released here.
            if (mScanDisposable != null)
                mScanDisposable?.Dispose();

            return base.OnDeactivateAsync(close, cancellationToken);
        }

        /// <summary>
        /// Computed from KlantNaam on each read, which is why the KlantNaam setter also raises a
        /// change for Title.
        /// </summary>
        public override string Title => string.Format(AppResources.KeuringsObjectenListViewModel__Objecten____0_, KlantNaam);

        public override bool AllowSyncForce => true;

        public Guid? ServiceOrderType
        {
            get => mSelectedServiceOrderType;
            set
            {
                // Nullable.Equals treats two nulls as equal and a null against a Guid as
                // different, so only real changes raise a ServiceOrderType notification.
                if (Nullable.Equals(mSelectedServiceOrderType, value)) return;
                mSelectedServiceOrderType = value;
                OnPropertyChanged(nameof(ServiceOrderType));
            }
        }

        public Guid? ParentId
        {
            get => mParentId;
            set
            {
                if (Nullable.Equals(mParentId, value)) return;
                mParentId = value;
                OnPropertyChanged(nameof(ParentId));
            }
        }

        public string CurrentFilter
        {
            get => mCurrentFilter;
            set
            {
                // Ordinal comparison: "Abc" and "abc" count as different, so a case-only change
                // still notifies.
                if (string.Equals(mCurrentFilter, value, StringComparison.Ordinal)) return;
                mCurrentFilter = value;
                OnPropertyChanged(nameof(CurrentFilter));
            }
        }

        public Command<object> ScrollToCommand
        {
            get => mScrollToCommand;
            set
            {
                if (Equals(mScrollToCommand, value)) return;
                mScrollToCommand = value;
                OnPropertyChanged(nameof(ScrollToCommand));
            }
        }

        public string KlantNaam
        {
            get => mKlantNaam;
            set
            {
                if (string.Equals(mKlantNaam, value, StringComparison.Ordinal)) return;
                mKlantNaam = value;
                // Title has no backing field of its own, so it must be announced here whenever the
                // name it is built from changes.
                OnPropertyChanged(nameof(Title));
                OnPropertyChanged(nameof(KlantNaam));
            }
        }

        public string SearchFilterQuery
        {
            get => mSearchFilterQuery;
            set
            {
                // Each accepted change also feeds the throttled search pipeline created in
                // OnActivateAsync.
                if (string.Equals(mSearchFilterQuery, value, StringComparison.Ordinal)) return;

                mSearchFilterQuery = value;
                OnPropertyChanged(nameof(SearchFilterQuery));
            }
        }

        public bool IsRefreshing
        {
            get => mIsRefreshing;
            set
            {
                if (mIsRefreshing == value) return;
                mIsRefreshing = value;
                OnPropertyChanged(nameof(IsRefreshing));
            }
        }

        public KeuringsObjectListItem ListSelectedItem
        {
            get => mListSelectedItem;
            set
            {
                // Uses object.Equals, so assigning the same instance, or an equal one if the item
                // type overrides Equals, raises no notification.
                if (Equals(mListSelectedItem, value)) return;
                mListSelectedItem = value;
                OnPropertyChanged(nameof(ListSelectedItem));
            }
        }

        public bool ViewOnly
        {
            get => mViewOnly;
            set
            {
                if (mViewOnly == value) return;
                mViewOnly = value;
                OnPropertyChanged(nameof(ViewOnly));
            }
        }

        public bool ServiceOrderFilterActive
        {
            get => mServiceorderFilterActive;
            set
            {
                if (mServiceorderFilterActive == value) return;
                mServiceorderFilterActive = value;
                OnPropertyChanged(nameof(ServiceOrderFilterActive));
            }
        }

        /// <summary>
        /// These get-only commands are assigned once in the constructor, so bindings never need a
        /// change notification for them.
        /// </summary>
        public ICommand ScanCommand { get; }
        public ICommand FilterCommand { get; }
        public ICommand MenuCommand { get; }
        public ICommand MapSubMenuCommand { get; }
        public ICommand BackCommand { get; }

        public ICommand ChangeAnnotationMapCommand
        {
            get => mChangeAnnotationMapCommand;
            // The private setter is only used in the constructor, where the command wraps
            // ChangeAnnotationMap.
            private set
            {
                if (Equals(mChangeAnnotationMapCommand, value))
                    return;
                mChangeAnnotationMapCommand = value;
                OnPropertyChanged(nameof(ChangeAnnotationMapCommand));
            }
        }

        /// <summary>
        /// A non-nullable Guid, so it reads as Guid.Empty until a map id is set.
        /// </summary>
        public Guid ActiveAnnotationMapId
        {
            get => mActiveAnnotationMapId;
            set
            {
                if (mActiveAnnotationMapId == value) 
                    return;
                mActiveAnnotationMapId = value;
                OnPropertyChanged(nameof(ActiveAnnotationMapId));
            }
        }
    }
}

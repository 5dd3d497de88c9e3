/*
 * Holds the state of the screen for one inspection result and wires up its child view models. The
 * constructor stores the injected services and creates two ShoppingCartViewModel instances, one
 * for replacement articles and one flagged for advice articles. It also creates a checklist view
 * model; all three are conducted with this screen. It then builds the commands for opening
 * articles, turning earlier part requests into cart items, accepting advice selections and driving
 * the next-inspection date picker. The bindable properties raise a change notification only when
 * the stored value actually changes. Replacing CurrentKeuringsResultaat also re-raises every
 * property that reads from the current result.
 */
#region

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows.Input;
using EvbeVo.v2.Client.BusinessLogic;
using EvbeVo.v2.Client.BusinessLogic.Datamodels;
using EvbeVo.v2.Client.BusinessLogic.Dialogs;
using EvbeVo.v2.Client.BusinessLogic.Interfaces;
using EvbeVo.v2.Client.Controls;
using EvbeVo.v2.Client.Data;
using EvbeVo.v2.Client.Domain.Entities;
using EvbeVo.v2.Client.Domain.Services;
using EvbeVo.v2.Client.Domain.Services.Interfaces;
using EvbeVo.v2.Client.Extensions;
using EvbeVo.v2.Client.Extensions.Icons;
using EvbeVo.v2.Client.Localization;
using EvbeVo.v2.Client.ViewModels.Article;
using EvbeVo.v2.Shared.Common;
using static EvbeVo.v2.Shared.Common.Constantes;
using Caliburn.Micro;
using Newtonsoft.Json;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Xamarin.Forms;
using KeuringsType = EvbeVo.v2.Client.Domain.Entities.KeuringsType;

#endregion

namespace EvbeVo.v2.Client.ViewModels.KeuringsResultaat
{
    using KeuringsObject = global::EvbeVo.v2.Client.Domain.Entities.KeuringsObject;
    using ServiceOrder = global::EvbeVo.v2.Client.Domain.Entities.ServiceOrder;
    public partial class KeuringsResultaatViewModel : CYSANOScreen
    {
        #region properties

        /// <summary>
        /// Starts as an empty list rather than null, so code that reads these ids can run before
        /// anything has been added.
        /// </summary>
        private List<Guid> mOptionFilterVervolgActiesStatusNieuwGeleverdIds = new List<Guid>();
        /// <summary>
        /// Created once in the constructor and never replaced, so every subscription added to it
        /// can be disposed together through this one container.
        /// </summary>
        private readonly CompositeDisposable mDisposable;


        /// <summary>
        /// Five of these services and mActionService are stored as given, even when null. The
        /// constructor null-checks the others and throws ArgumentNullException if any of them is
        /// missing.
        /// </summary>
        private readonly IFileHelper mFileHelper;
        private readonly IServiceOrderService mServiceOrderService;
        private readonly IInspectionObjectService mInspectionObjectService; 
        private readonly IInspectionResultService mInspectionResultService;
        private readonly IPriceAgreementService mPriceAgreementService;
        private readonly IPdaSettingsService mPdaSettingsService;
        private readonly IInspectionChecklistService mInspectionChecklistService;
        private readonly IInspectionResultChecklistService mInspectionResultChecklistService;
        /// <summary>
        /// Supplies the master table of follow-up actions that this screen offers for an inspection
        /// result.
        /// </summary>
        private readonly IGenericDataService<StamtabelKeuringsResultaatVervolgAktie> mRootTableNextInpsectionActionService;
        /// <summary>
        /// mKeuzelijstService and mKeuzelijstDataService have the same type but come from separate
        /// constructor parameters. They may or may not be the same instance.
        /// </summary>
        private readonly IGenericDataService<Keuzelijst> mKeuzelijstService;
        private readonly IGenericDataService<KeuringsType> mInspectionTypeService;
        private readonly IGenericDataService<Keuzelijst> mKeuzelijstDataService;
        private readonly IGenericDataService<KeuringsResultaatBevindingen> mActionService;
        private readonly IArticleService mArticleService;
        private readonly IBomListActionService mBomListActionService;
        private readonly ICustomizationsService mCustomizationsService;

        /// <summary>
        /// Like the other bindable properties here, the setter returns early on an equal value, so
        /// bound views are notified only on a real change.
        /// </summary>
        public bool OverrideClose
        {
            get { return mOverrideClose; }
            set
            {
                if (value == mOverrideClose) return;

                mOverrideClose = value;

                NotifyOfPropertyChange(nameof(OverrideClose));
            }
        }

        /// <summary>
        /// Defaults to true through its backing field mDoDispose.
        /// </summary>
        public bool DoDispose
        {
            get { return mDoDispose; }
            set
            {
                if (value == mDoDispose) return;

                mDoDispose = value;

                NotifyOfPropertyChange(nameof(DoDispose));
            }
        }

        /// <summary>
        /// Starts false and is only raised when the value flips.
        /// </summary>
        public bool LoadCompleted
        {
            get { return _loadCompleted; }
            set
            {
                if (value == _loadCompleted) return;

                _loadCompleted = value;

                NotifyOfPropertyChange(nameof(LoadCompleted));
            }
        }

        // Vanuit getpredetermined status -> geen referentiebewegingen verwerking
        public bool FromPredeterminedStatus
        {
            get { return _fromPredeterminedStatus; }
            set
            {
                if (value == _fromPredeterminedStatus) return;

                _fromPredeterminedStatus = value;

                NotifyOfPropertyChange(nameof(FromPredeterminedStatus));
            }
        }

        public bool ViewOnly
        {
            get { return _viewOnly; }
            set
            {
                if (value == _viewOnly) return;

                _viewOnly = value;

                NotifyOfPropertyChange(nameof(ViewOnly));
            }
        }

        private bool mOverrideClose;
        private bool mDoDispose = true;
        private bool _loadCompleted;
        private bool _fromPredeterminedStatus;
        private bool _viewOnly;

        /// <summary>
        /// Until a status is assigned, the icon shows the generic question-mark font icon.
        /// </summary>
        private string _statusIcon = IconFunctions.GetFontIcon("fas-question");
        public string StatusIcon
        {
            get { return _statusIcon; }
            set
            {
                // Ordinal comparison, so a change in letter case counts as a different icon and
                // raises a notification.
                if (string.Equals(_statusIcon, value, StringComparison.Ordinal)) return;

                _statusIcon = value;

                NotifyOfPropertyChange(nameof(StatusIcon));
            }
        }

        /// <summary>
        /// Color is a struct, so this starts at its default value and is compared by value in the
        /// setter.
        /// </summary>
        private Color _statusIconColor;
        public Color StatusIconColor
        {
            get { return _statusIconColor; }
            set
            {
                if (_statusIconColor == value) return;

                _statusIconColor = value;

                NotifyOfPropertyChange(nameof(StatusIconColor));
            }
        }

        /// <summary>
        /// Zero-based page index, starting at the first page.
        /// </summary>
        private int _currentPageIndex;

        public int CurrentPageIndex
        {
            get { return _currentPageIndex; }
            set
            {
                if (_currentPageIndex == value) return;

                _currentPageIndex = value;
                NotifyOfPropertyChange(nameof(CurrentPageIndex));
            }
        }

        private string _objectDescription;
        public string ObjectDescription
        {
            get { return _objectDescription; }
            set
            {
                if (string.Equals(_objectDescription, value, StringComparison.Ordinal)) return;

                _objectDescription = value;

                NotifyOfPropertyChange(nameof(ObjectDescription));
            }
        }


        /// <summary>
        /// Declared without an access modifier, so the field is private.
        /// </summary>
        Domain.Entities.KeuringsResultaat _currentKeuringsResultaat;
        public Domain.Entities.KeuringsResultaat CurrentKeuringsResultaat
        {
            get { return _currentKeuringsResultaat; }
            set
            {
                // object.Equals handles null on either side. Assigning the same instance, or an
                // equal one, raises nothing.
                if (Equals(_currentKeuringsResultaat, value)) return;

                _currentKeuringsResultaat = value;

                // Each of these properties is computed from the current result. Raising them here
                // refreshes the view when a different result is swapped in, and
                // CurrentKeuringsResultaat itself is raised last.
                NotifyOfPropertyChange(nameof(Opmerkingen));
                NotifyOfPropertyChange(nameof(CurrentKeuringsType));
                NotifyOfPropertyChange(nameof(SelectedInspectionType));
                NotifyOfPropertyChange(nameof(CurrentStatus));
                NotifyOfPropertyChange(nameof(SelectedInspectionStatus));
                NotifyOfPropertyChange(nameof(CurrentStatusText));
                NotifyOfPropertyChange(nameof(NextInspectionDateEntry));
                NotifyOfPropertyChange(nameof(NextInspectionDate));
                NotifyOfPropertyChange(nameof(CurrentKeuringsResultaat));
            }
        }

        private StamtabelKeuringsResultaatVervolgAktie mSelectedVervolgActie;
        /// <summary>
        /// Nullable, so "no status chosen yet" can be told apart from any real status value.
        /// </summary>
        private KeuringsStatus? mCurrentStatus;
        /// <summary>
        /// Written with its full name because the KeuringsType alias at the top of the file points
        /// to the domain entity, not to this enum.
        /// </summary>
        private EvbeVo.v2.Shared.Common.Constantes.KeuringsType? mCurrentKeuringsType;

        private bool mAfvoerkostenVraagIsGesteld;
        // Vlag, wordt aangezet wanneer de Artikelen form wordt geopend, 
        // zodat de skipcheck goed uitgevoerd wordt bij de OnNavigatingFrom
        private bool mActionArticleFormOpened;
        private bool mIsNewInspection;
        private string mStatusWasAfgekeurd;
        private bool mUpdateStatus;

        /// <summary>
        /// Nullable id; null means no follow-up action was recorded when it was captured.
        /// </summary>
        private Guid? mOriginalVervolgActie;

        /// <summary>
        /// Explicitly false, so loading is not blocked when the screen first starts.
        /// </summary>
        private bool mLoadLock = false;
        private bool mArticleLock;
        private KeuringsResultaatChecklistViewModel mKeuringsResultaatChecklistViewModel;
        private KeuringsObject mCurrentKeuringsobject;
        private bool mIsExecuteProposal;
        private TALNOFENActionSheetConfig mHintActionSheet;
        private ServiceOrder mCurrentServiceOrder;
        private ServiceOrder mSubServiceOrder;
        private ShoppingCartViewModel _vervangenShoppingCartViewModel;
        private ShoppingCartViewModel _adviesShoppingCartViewModel;
        /// <summary>
        /// Backing fields for properties shown elsewhere in this class. Each of the two flags has
        /// both an underscore-prefixed field and an m-prefixed field.
        /// </summary>
        private bool _showNextInspectionDate;
        private bool _canCreateSubOrder;
        private bool mShowNextInspectionDate;
        private bool mCanCreateSubOrder;
        private int mInspectionDateFieldHeight;
        private ObservableCollection<BevindingListItem> _bevindingen;
        /// <summary>
        /// Initialised to an empty collection, so bindings see no items instead of null before the
        /// list is loaded.
        /// </summary>
        private ObservableCollection<StamtabelKeuringsResultaatVervolgAktie> _vervolgAktieList = new ObservableCollection<StamtabelKeuringsResultaatVervolgAktie>();
        /// <summary>
        /// Not initialised, so it stays null until a list is assigned.
        /// </summary>
        private List<StamtabelKeuringsResultaatVervolgAktie> _unfilteredVervolgAktieList;
        private ObservableCollection<GroupedListViewItems<PartRequestHistoryObject>> _previousAdviesItemSource;
        /// <summary>
        /// Both lookup lists start empty, so pickers bound to them have nothing to show rather than
        /// failing on null.
        /// </summary>
        private List<Keuzelijst> _inspectionStatuses = new List<Keuzelijst>();
        private List<KeuringsType> _inspectionTypes = new List<KeuringsType>();
        private Guid? _previousObjectId;
        private bool _followUpActionMandatory;
        private Command<object> _articlesCommand;
        private Command _articlesTappedCommand;
        private Command _adviceArticlesTappedCommand;
        private ICommand _previousAdviesOkCommand;
        private ICommand _currentAdviesOkCommand;
        private Command _vervangenSelectedCommand;
        private Command _adviceSelectedCommand;
        private Command _inspectionTypeSelectedCommand;
        private Command _inspectionStatusSelectedCommand;

        #endregion

        /// <summary>
        /// Receives every service through the constructor. It builds the child view models and
        /// commands up front, so they exist before the screen is activated or bound.
        /// </summary>
        public KeuringsResultaatViewModel(
            IFileHelper fileHelper,
            IServiceOrderService serviceOrderService,
            IInspectionResultService inspectionResultService,
            IPriceAgreementService priceAgreementService,
            IPdaSettingsService pdaSettingsService,
            IInspectionChecklistService inspectionChecklistService,
            IInspectionResultChecklistService inspectionResultChecklistService,
            IInspectionObjectService inspectionObjectService,
            IChecklistService checklistService,
            IGenericDataService<StamtabelKeuringsResultaatActie> rootTableInspectionResultAction,
            IGenericDataService<StamtabelKeuringsResultaatVervolgAktie> rootTableNextInspectionActionService,
            IGenericDataService<Keuzelijst> keuzelijstService,
            IGenericDataService<KeuringsType> inspectionTypeService,
            IArticleService articleService,
            IBomListActionService bomListActionService,
            ICustomizationsService customizationsService,
            IGenericDataService<Keuzelijst> keuzelijstDataService,
            IGenericDataService<KeuringsResultaatBevindingen> actionService)
        {
            // The first five assignments, and mActionService, are kept as given, so a null here
            // only fails later when that service is used.
            mFileHelper = fileHelper;
            mServiceOrderService = serviceOrderService;
            mInspectionResultService = inspectionResultService;
            mPriceAgreementService = priceAgreementService;
            mPdaSettingsService = pdaSettingsService;
            // Each of these checks throws ArgumentNullException at construction time, naming the
            // missing parameter.
            mInspectionChecklistService = inspectionChecklistService ?? throw new ArgumentNullException(nameof(inspectionChecklistService));
            mInspectionResultChecklistService = inspectionResultChecklistService ?? throw new ArgumentNullException(nameof(inspectionResultChecklistService));
            mInspectionObjectService = inspectionObjectService ?? throw new ArgumentNullException(nameof(inspectionObjectService));
            mRootTableNextInpsectionActionService = rootTableNextInspectionActionService ?? throw new ArgumentNullException(nameof(rootTableNextInspectionActionService));
            mKeuzelijstService = keuzelijstService ?? throw new ArgumentNullException(nameof(keuzelijstService));
            mInspectionTypeService = inspectionTypeService ?? throw new ArgumentNullException(nameof(inspectionTypeService));
            mArticleService = articleService ?? throw new ArgumentNullException(nameof(articleService));
            mBomListActionService = bomListActionService ?? throw new ArgumentNullException(nameof(bomListActionService));
            mCustomizationsService = customizationsService ?? throw new ArgumentNullException(nameof(customizationsService));
            mKeuzelijstDataService = keuzelijstDataService ?? throw new ArgumentNullException(nameof(keuzelijstDataService));
            mActionService = actionService;

            mDisposable = new CompositeDisposable();

            // Both commands call OpenArticles: false opens the replacement articles and true opens
            // the advice articles. Either command can run only while ArticleLock is false, because
            // its can-execute stream is the negated value of ArticleLock.
            ArticlesCommand = ReactiveCommand.CreateFromTask(() => OpenArticles(false, false), this.WhenAnyValue(c => c.ArticleLock, c => !c));
            AdviceArticlesCommand = ReactiveCommand.CreateFromTask(() => OpenArticles(true, false), this.WhenAnyValue(c => c.ArticleLock, c => !c));

            // Assigned before any data is loaded, so the view binds to an empty grouped list.
            PreviousAdviesItemSource = new ObservableCollection<GroupedListViewItems<PartRequestHistoryObject>>();

            // One conversion routine serves both targets. The flag picks the advice cart (true) or
            // the replacement cart (false).
            ConvertPartRequestToVervangenCommand = ReactiveCommand.CreateFromTask(() => ConvertPartRequestToVervangen(false));
            ConvertPartRequestToAdviceCommand = ReactiveCommand.CreateFromTask(() => ConvertPartRequestToVervangen(true));

            // Each OK command takes the list of selected items from the view and returns Unit when
            // done.
            PreviousAdviesOkCommand = ReactiveCommand.CreateFromTask<IList<object>, Unit>(PreviousAdviesOk);
            CurrentAdviesOkCommand = ReactiveCommand.CreateFromTask<IList<object>, Unit>(CurrentAdviesOk);

            // Both carts are built from the same services. IoC.BuildUp then fills in any
            // property-injected dependencies, and ConductWith ties each cart's activation,
            // deactivation and closing to this screen.
            VervangenShoppingCartViewModel = new ShoppingCartViewModel(priceAgreementService,
                                                                                pdaSettingsService,
                                                                                articleService,
                                                                                customizationsService,
                                                                                keuzelijstDataService);
            IoC.BuildUp(VervangenShoppingCartViewModel);
            VervangenShoppingCartViewModel.ConductWith(this);

            // Same construction as the replacement cart, except AdviesArtikelen is true, which
            // marks this instance as the advice cart.
            AdviesShoppingCartViewModel = new ShoppingCartViewModel(priceAgreementService,
                                                                    pdaSettingsService,
                                                                    articleService,
                                                                    customizationsService,
                                                                    keuzelijstDataService)
            {
                AdviesArtikelen = true
            };

            IoC.BuildUp(AdviesShoppingCartViewModel);
            AdviesShoppingCartViewModel.ConductWith(this);

            // The checklist also needs rootTableInspectionResultAction, which is passed straight
            // through and not kept on this class. Assigning the model through the property setter
            // also connects its status-changed delegate.
            KeuringsResultaatChecklistViewModel = new KeuringsResultaatChecklistViewModel(mInspectionResultChecklistService, mInspectionChecklistService, checklistService, rootTableInspectionResultAction);
            IoC.BuildUp(KeuringsResultaatChecklistViewModel);
            KeuringsResultaatChecklistViewModel.ConductWith(this);

            // Toggles the picker: opens it when closed and closes it when open.
            OpenDatePickerCommand = new Command(() => { PickerIsOpen = !PickerIsOpen; });

            PickerClosed = new Command(() =>
            {
                // Only writes when the picker is still open, so closing an already closed picker
                // raises no change.
                if (PickerIsOpen)
                {
                    PickerIsOpen = false;
                }
            });

            // Recomputes the next date as the inspection date plus the object's inspection
            // frequency in months. For example, a frequency of 12 moves it one year on. With no
            // current object the frequency falls back to 0, so the next date equals the inspection
            // date. A null inspection date gives a null next date.
            ResetDatePickerCommand = new Command(() =>
            {
                if (CurrentKeuringsResultaat != null)
                {
                    CurrentKeuringsResultaat.Volgendekeuringsdatum = CurrentKeuringsResultaat.Keuringsdatum?.AddMonths(mCurrentKeuringsobject?.KeuringsFrequentie ?? 0);
                }

                // Raised even when there is no current result, so the bound entry always re-reads
                // its value.
                NotifyOfPropertyChange(nameof(NextInspectionDateEntry));
            });

            SetNextInspectionDateCommand = new Command(() =>
            {
                // Sends the currently shown NextInspectionDate through SetNextInspectionDate.
                SetNextInspectionDate(NextInspectionDate);
            });
        }

        /// <summary>
        /// Inserts the current object's number into the localized title format. With no current
        /// object the argument is null, and string.Format writes it as empty text.
        /// </summary>
        public override string Title => String.Format(AppResources.KeuringsResultaatViewModel__Keuringsresultaat____0_, mCurrentKeuringsobject?.Nummmer);

        /// <summary>
        /// Kan gezet worden vanuit de KeuringObjectZoeken, als tijdens het schannen de barcode niet gevonden wordt
        /// </summary>
        public Guid? PreviousObjectId
        {
            get { return _previousObjectId; }
            set
            {
                // Uses object.Equals on the nullable Guid, so a change from null to an id, or
                // between ids, raises the notification.
                if (Equals(_previousObjectId, value)) return;

                _previousObjectId = value;

                NotifyOfPropertyChange(nameof(PreviousObjectId));
            }
        }

        /// <summary>
        /// Verplichte vervolgactie wanneer er niet afgesloten is
        /// </summary>
        public bool FollowUpActionMandatory
        {
            get { return _followUpActionMandatory; }
            set
            {
                // Only notifies when the flag really flips.
                if (_followUpActionMandatory == value) return;

                _followUpActionMandatory = value;

                NotifyOfPropertyChange(nameof(FollowUpActionMandatory));
            }
        }

        /// <summary>
        /// Created once in the constructor and only replaceable through the private setter.
        /// </summary>
        public KeuringsResultaatChecklistViewModel KeuringsResultaatChecklistViewModel
        {
            get { return mKeuringsResultaatChecklistViewModel; }
            private set
            {
                if (Equals(mKeuringsResultaatChecklistViewModel, value)) return;

                mKeuringsResultaatChecklistViewModel = value;

                NotifyOfPropertyChange(nameof(KeuringsResultaatChecklistViewModel));
                // A null model is stored and announced, but no delegate is wired to it.
                if (KeuringsResultaatChecklistViewModel == null) return;
                // Only hooks this screen's handler when no delegate is set yet, so a handler
                // assigned elsewhere is not replaced.
                if (KeuringsResultaatChecklistViewModel.ChecklistStatusChangedDelegate == null)
                    KeuringsResultaatChecklistViewModel.ChecklistStatusChangedDelegate = KeuringsResultaatChecklistViewModel_ChecklistStatusChanged;
            }
        }

        /// <summary>
        /// View model for the Articles that need to be replaced or installed
        /// </summary>
        public ShoppingCartViewModel VervangenShoppingCartViewModel
        {
            get { return _vervangenShoppingCartViewModel; }
            // Private setter, so the replacement cart can only be swapped from inside this class.
            private set
            {
                if (Equals(_vervangenShoppingCartViewModel, value)) return;

                _vervangenShoppingCartViewModel = value;

                NotifyOfPropertyChange(nameof(VervangenShoppingCartViewModel));
            }
        }

        /// <summary>
        /// View model for the Articles that are given as advices
        /// </summary>
        public ShoppingCartViewModel AdviesShoppingCartViewModel
        {
            get { return _adviesShoppingCartViewModel; }
            // Private setter, matching the replacement cart; the constructor sets this instance
            // with AdviesArtikelen already true.
            private set
            {
                if (Equals(_adviesShoppingCartViewModel, value)) return;

                _adviesShoppingCartViewModel = value;

                NotifyOfPropertyChange(nameof(AdviesShoppingCartViewModel));
            }
        }

        /// <summary>
        /// Collection of the Bevindingen for this Keuring
        /// </summary>
        public ObservableCollection<BevindingListItem> Bevindingen
        {
            // Starts null and stays null until a collection is assigned, so bindings must accept a
            // null source.
            get { return _bevindingen; }
            private set
            {
                if (Equals(_bevindingen, value)) return;

                _bevindingen = value;

                NotifyOfPropertyChange(nameof(Bevindingen));
            }
        }

        public ObservableCollection<StamtabelKeuringsResultaatVervolgAktie> VervolgAktieList
        {
            get { return _vervolgAktieList; }
            set
            {
                // Compares by reference, so assigning a new collection with the same items still
                // raises the notification.
                if (Equals(_vervolgAktieList, value)) return;

                _vervolgAktieList = value;

                NotifyOfPropertyChange(nameof(VervolgAktieList));
            }
        }

        /// <summary>
        /// Starts null, unlike VervolgAktieList, which is initialised empty.
        /// </summary>
        public List<StamtabelKeuringsResultaatVervolgAktie> UnfilteredVervolgAktieList
        {
            get { return _unfilteredVervolgAktieList; }
            set
            {
                if (Equals(_unfilteredVervolgAktieList, value)) return;

                _unfilteredVervolgAktieList = value;

                NotifyOfPropertyChange(nameof(UnfilteredVervolgAktieList));
            }
        }

        /// <summary>
        /// Previous inspection advices collection with the articles
        /// </summary>
        public ObservableCollection<GroupedListViewItems<PartRequestHistoryObject>> PreviousAdviesItemSource
        {
            get { return _previousAdviesItemSource; }
            set
            {
                // The constructor assigns an empty collection, so later assignments replace that
                // instance rather than fill it.
                if (Equals(_previousAdviesItemSource, value)) return;

                _previousAdviesItemSource = value;

                NotifyOfPropertyChange(nameof(PreviousAdviesItemSource));
            }
        }

        public List<Keuzelijst> InspectionStatuses
        {
            get { return _inspectionStatuses; }
            private set
            {
                // Compares list references, not contents, so assigning a new list with the same
                // entries still raises all three notifications.
                if (Equals(_inspectionStatuses, value)) return;

                _inspectionStatuses = value;

                // The selected status and its text are looked up in this list, so they are raised
                // again after the list (a picker given its selection before its items resets it).
                NotifyOfPropertyChange(nameof(InspectionStatuses));
                NotifyOfPropertyChange(nameof(SelectedInspectionStatus));
                NotifyOfPropertyChange(nameof(CurrentStatusText));
            }
        }

        public List<KeuringsType> InspectionTypes
        {
            get { return _inspectionTypes; }
            private set
            {
                // Reference comparison as for InspectionStatuses: any new list instance triggers
                // both notifications, even with identical contents.
                if (Equals(_inspectionTypes, value)) return;

                _inspectionTypes = value;

                // The selected type is resolved against this list, so it must be raised again after
                // the list is replaced.
                NotifyOfPropertyChange(nameof(InspectionTypes));
                NotifyOfPropertyChange(nameof(SelectedInspectionType));
            }
        }
    }
}

/*
 * Drives the screen for a single service order. LoadData reads a set of configuration settings,
 * the order and its child orders, the customer relation, hints, category items and the follow-up
 * action list, and derives the visibility and lock flags from them. The editable properties write
 * straight into CurrentServiceOrder and set mIsDirty, and SaveData persists the order and relation
 * only when that flag is set. Sign-off runs from AfgemeldChanged through
 * CheckServiceorderAfgemeldAsync to SaveData, and it may create a delivery sub-order and move
 * articles into it. The order and relation ids are shared with other screens through StateManager,
 * which Dispose clears.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Reactive.Disposables;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using EvbeVo.v2.Client.BusinessLogic;
using EvbeVo.v2.Client.BusinessLogic.DataSync;
using EvbeVo.v2.Client.BusinessLogic.Dialogs;
using EvbeVo.v2.Client.BusinessLogic.Interfaces;
using EvbeVo.v2.Client.Domain.Entities;

using EvbeVo.v2.Client.Domain.Services;
using EvbeVo.v2.Client.Domain.Services.Helpers;
using EvbeVo.v2.Client.Domain.Services.Interfaces;
using EvbeVo.v2.Client.Domain.Services.Remote;
using EvbeVo.v2.Client.Domain.Services.Remote.Interfaces;
using EvbeVo.v2.Client.Extensions.Annotations;
using EvbeVo.v2.Client.Extensions.Converter;


using EvbeVo.v2.Client.Extensions.Helper;

using EvbeVo.v2.Client.Localization;
using EvbeVo.v2.Client.Shared;
using EvbeVo.v2.Client.ViewModels.Article;
using EvbeVo.v2.Client.ViewModels.Contact;
using EvbeVo.v2.Client.ViewModels.KeuringsObject;
using EvbeVo.v2.Client.ViewModels.Misc;
using EvbeVo.v2.Client.ViewModels.Shared.Tasks;
using EvbeVo.v2.Client.ViewModels.Static;
using EvbeVo.v2.Client.ViewModels.Timetable;


using static EvbeVo.v2.Shared.Common.Constantes;
using Caliburn.Micro;
using Caliburn.Micro.Xamarin.Forms;
using DynamicData;
using DynamicData.Binding;
using Newtonsoft.Json;
using ReactiveUI;
using Syncfusion.Data.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Task = System.Threading.Tasks.Task;

namespace EvbeVo.v2.Client.ViewModels.ServiceOrder
{
    using ServiceOrder = EvbeVo.v2.Client.Domain.Entities.ServiceOrder;

    /// <summary>
    /// Base screen type supplying Navigator, StateManager, UserDialogs, Logger, CurrentServiceman,
    /// ActiveModules and the Set/NotifyOfPropertyChange helpers used throughout. Most bindable
    /// properties raise change notifications by hand and return early when the value is unchanged.
    /// </summary>
    public class ServiceOrderViewModel : CYSANOScreen
    {
        /// <summary>
        /// Holds the handles returned by UserDialogs.Alert so that Dispose can close any alert
        /// still open when the screen goes away.
        /// </summary>
        private readonly CompositeDisposable mDisposable;
        private readonly ISyncService mSyncService;
        private readonly IDevice mDevice;
        private readonly IPdaConfigService mPdaConfigService;
        private readonly IPdaSettingsService mPdaSettingService;
        private readonly IServiceOrderService mServiceOrderService;
        private readonly IEmployeeService mEmployeeService;
        private readonly IGenericDataService<Relatie> mRelationService;
        private readonly IGenericDataService<Keuzelijst> mChoiseListService;

        private readonly IGenericDataService<ServiceOrderKeuringsObjectCategorie>
            mServiceOrderKeuringsObjectCategorieService;


        private readonly IGenericDataService<ContactPersoon> mContactService;

        private readonly IGenericDataService<StamtabelKeuringsResultaatWerkzaamheden>
            mStamtabelKeuringsResultaatWerkzaamhedenService;

        private readonly IGenericDataService<Keuzelijst>
            mKeuzelijstDataService;

        private readonly IRemoteGpsLogService
            mRemoteGpsLogService;

        private readonly IWorkShiftService mWorkShiftService;
        private readonly IInspectionResultService mInspectionResultService;
        private readonly ITaskService mTaskService;
        private readonly ICustomizationsService mCustomizationsService;
        /// <summary>
        /// Backing store for SignaturePoints. LoadData fills it from the stored signature string
        /// through Set, so loading alone never marks the order dirty.
        /// </summary>
        private Point[] mSignaturePoints;
        /// <summary>
        /// Mirror of CurrentServiceOrder.RechtOpCertificaat. The RechtOpCertificaat setter compares
        /// against this field rather than against the order.
        /// </summary>
        private bool mRechtOpCertificaat;
        /// <summary>
        /// True until LoadData reaches its last line. AfgemeldChanged skips the sign-off checks and
        /// the email screen while it is true. If loading aborts because the order or relation is
        /// missing, it stays true.
        /// </summary>
        private bool mInit = true;
        /// <summary>
        /// Set by every editable setter that changes the order. SaveData writes the order and
        /// relation to storage only when it is true.
        /// </summary>
        private bool mIsDirty;
        /// <summary>
        /// Child order whose MoederServiceOrderId is the current order. LoadData fetches it first,
        /// and ShowMenu, UpdateDeliveryOrder and OpenAndCreateDeliveryOrder fetch or create it when
        /// it is still null.
        /// </summary>
        private ServiceOrder mDeliveryOrder;
        /// <summary>
        /// True when the delivery-order setting is on and the order's TypeBon appears in the
        /// configured order-type list. It gates the delivery-order menu entry and article moving
        /// during sign-off.
        /// </summary>
        private bool mCanCreateSubOrder;
        /// <summary>
        /// Set when the inspection object list is opened. Together with mForceSignoff it makes
        /// OnActivateAsync jump to the sign-off tab on return.
        /// </summary>
        private bool mHasOpenedInspectionObjectList;
        /// <summary>
        /// Parsed from the force sign-off setting in LoadData. BackAsync uses it to block leaving a
        /// main order that has not been signed off.
        /// </summary>
        private bool mForceSignoff;
        private ICommand _showHintsCommand;
        private ICommand _insertUserNameCommand;
        private ICommand _insertDateTimeCommand;
        private ICommand _tabViewSelectionChangedCommand;
        private bool _showSecondMechanicInfoButton;
        private Guid? _currentServiceOrderId;
        private ServiceOrder _currentServiceOrder;
        private Relatie _currentRelatie;
        private string _klantNaam;
        private string _type;
        private string _orderNumber;
        private ObservableCollection<ServiceOrderCategorieItem> _serviceOrderCategorieItems;
        private ObservableCollection<Medewerker> _employeeList;
        private bool _tasksRequiredToComplete;
        private bool _mShowVervolgActie;
        private KeyValuePair<int?, string> _selectedVervolgActie;
        private ObservableCollection<object> _vervolgAktieList;
        private List<KeyValuePair<int?, string>> _mKeuzeLijstKeyValueItems;
        private List<Keuzelijst> _mKeuzeLijstItems;
        private bool _showVervolgActie;


        /// <summary>
        /// Stores the services and wires up the commands. All dependencies except the first four
        /// are null-checked and fail construction with the parameter name as the exception message.
        /// The first four are stored as given.
        /// </summary>
        public ServiceOrderViewModel(ISyncService syncService,
            IDevice device,
            IPdaConfigService pdaConfigService,
            IPdaSettingsService pdaSettingsService,
            IServiceOrderService serviceOrderService,
            IGenericDataService<Relatie> relationService,
            IGenericDataService<Keuzelijst> choiseList,
            IWorkShiftService workShiftService,
            IGenericDataService<ServiceOrderKeuringsObjectCategorie> serviceOrderKeuringsObjectCategorieService,
            IGenericDataService<ContactPersoon> contactService,
            IGenericDataService<StamtabelKeuringsResultaatWerkzaamheden>
                stamtabelKeuringsResultaatWerkzaamhedenService,
            IRemoteGpsLogService remoteGpsLogService,
            IEmployeeService employeeService,
            IInspectionResultService inspectionResultService,
            ITaskService taskService,
            ICustomizationsService customizationsService,
            IGenericDataService<Keuzelijst> keuzelijstDataService)
        {
            mSyncService = syncService;
            mDevice = device;
            mPdaConfigService = pdaConfigService;
            mPdaSettingService = pdaSettingsService;
            
            mServiceOrderService = serviceOrderService ?? throw new ArgumentException(nameof(serviceOrderService));
            mRelationService = relationService ?? throw new ArgumentException(nameof(relationService));
            mChoiseListService = choiseList ?? throw new ArgumentException(nameof(choiseList));
            mWorkShiftService = workShiftService ?? throw new ArgumentException(nameof(workShiftService));
            mServiceOrderKeuringsObjectCategorieService = serviceOrderKeuringsObjectCategorieService ??
                                                          throw new ArgumentException(
                                                              nameof(serviceOrderKeuringsObjectCategorieService));
            mContactService = contactService ?? throw new ArgumentException(nameof(contactService));
            mStamtabelKeuringsResultaatWerkzaamhedenService = stamtabelKeuringsResultaatWerkzaamhedenService ??
                                                              throw new ArgumentException(nameof(stamtabelKeuringsResultaatWerkzaamhedenService));
            this.mRemoteGpsLogService =
                remoteGpsLogService ?? throw new ArgumentException(nameof(remoteGpsLogService));
            mEmployeeService = employeeService ?? throw new ArgumentException(nameof(employeeService));
            mInspectionResultService = inspectionResultService ?? throw new ArgumentException(nameof(inspectionResultService));
            mTaskService = taskService ?? throw new ArgumentException(nameof(taskService));
            mCustomizationsService = customizationsService ?? throw new ArgumentException(nameof(customizationsService));
            mKeuzelijstDataService = keuzelijstDataService ?? throw new ArgumentNullException(nameof(keuzelijstDataService));
            
            // Created before anything else can call Dispose, so mDisposable.Dispose there never
            // meets a null.
            mDisposable = new CompositeDisposable();
            ServiceOrderCategorieItems = new ObservableCollection<ServiceOrderCategorieItem>();
            // Created empty here so that SelectedSecondEngineer can query it before
            // GetAllEmployees has filled it.
            EmployeeList =  new ObservableCollection<Medewerker>();
            TabViewSelectionChangedCommand = new Command<Syncfusion.XForms.TabView.SelectionChangedEventArgs>(TabViewSelectionChanged);
            InsertDateTimeCommand = new Command(InsertDateTime);
            InsertUserNameCommand = new Command(InsertUserName);
            // LoadData and sign-off do not use this command. OnActivateAsync installs it as
            // Navigator.BackCommand, so the back button goes through BackAsync and its force
            // sign-off rule.
            BackCommand = ReactiveCommand.CreateFromTask(BackAsync);
                ShowSecondMechanicInfoCommand = new Command(async () =>
            {
                await ShowSecondMechanicInfo();
            });
        }
        public ReactiveCommand<System.Reactive.Unit, System.Reactive.Unit> BackCommand { get; }
        /// <summary>
        /// This and the next few commands are expression-bodied, so each read builds a new command
        /// instance. Raising change for their names, as the setters below do, makes bound controls
        /// fetch a fresh one.
        /// </summary>
        public ICommand SaveCommand => new AsyncCommand(SaveData, errorHandler: Logger);
        public  ICommand KeuringsObjectenCommand => new Command(OpenKeuringsObjectList);
        public  ICommand ArtikelenCommand => new Command(OpenArtikelen);
        /// <summary>
        /// CurrentServiceOrder is read when the command runs, not when it is built, so it uses
        /// whatever order is loaded at that moment.
        /// </summary>
        public ICommand NavigateToTasksCommand => new Command(() =>
        {
            Navigator.For<TaskListViewModel>().WithParam(x => x.TaskParentId, CurrentServiceOrder.ServiceOrderId)
                .Navigate(true);
        });
        public ICommand MenuCommand => new Command(async () => await ShowMenu());
        /// <summary>
        /// Replaced by LoadHints with a command that opens the hint action sheet. Until then it
        /// holds null.
        /// </summary>
        public ICommand ShowHintsCommand
        {
            get => _showHintsCommand;
            set
            {
                if (Equals(_showHintsCommand, value))
                {
                    return;
                }

                _showHintsCommand = value;
                OnPropertyChanged(nameof(ShowHintsCommand));
            }
        }
        public ICommand InsertUserNameCommand
        {
            get => _insertUserNameCommand;
            set
            {
                if (Equals(_insertUserNameCommand, value))
                {
                    return;
                }

                _insertUserNameCommand = value;
                OnPropertyChanged(nameof(InsertUserNameCommand));
            }
        }
        public ICommand InsertDateTimeCommand
        {
            get => _insertDateTimeCommand;
            set
            {
                if (Equals(_insertDateTimeCommand, value))
                {
                    return;
                }

                _insertDateTimeCommand = value;
                OnPropertyChanged(nameof(InsertDateTimeCommand));
            }
        }
        public ICommand TabViewSelectionChangedCommand
        {
            get => _tabViewSelectionChangedCommand;
            set
            {
                if (Equals(_tabViewSelectionChangedCommand, value))
                {
                    return;
                }

                _tabViewSelectionChangedCommand = value;
                OnPropertyChanged(nameof(TabViewSelectionChangedCommand));
            }
        }
        public ICommand ShowSecondMechanicInfoCommand { get; }
        /// <summary>
        /// Turned on by CheckForSecondEngineer at the end of LoadData when the order has a second
        /// mechanic. Nothing shown turns it off again.
        /// </summary>
        public bool ShowSecondMechanicInfoButton
        {
            get => _showSecondMechanicInfoButton;
            set
            {
                if (_showSecondMechanicInfoButton == value)
                {
                    return;
                }

                _showSecondMechanicInfoButton = value;
                OnPropertyChanged(nameof(ShowSecondMechanicInfoButton));
            }
        }
        public override bool AllowSyncForce => true;
        
        /// <summary>
        /// Recomputed on each read. The KlantNaam setter raises Title so the header follows the
        /// customer name, including the customer-type prefix added later in LoadData.
        /// </summary>
        public override string Title => "_ServiceOrder - " + KlantNaam;
        public Guid? CurrentServiceOrderId
        {
            get => _currentServiceOrderId;
            set
            {
                // Uses Nullable.Equals so that null compared with null, and equal Guids, both
                // count as no change.
                if (Nullable.Equals(_currentServiceOrderId, value))
                {
                    return;
                }

                _currentServiceOrderId = value;
                OnPropertyChanged(nameof(CurrentServiceOrderId));
            }
        }
        /// <summary>
        /// Several bindable properties read through the order instead of storing their own values.
        /// Every property derived from it is therefore re-announced whenever a different order
        /// instance is assigned.
        /// </summary>
        public ServiceOrder CurrentServiceOrder
        {
            get => _currentServiceOrder;
            set
            {
                if (Equals(_currentServiceOrder, value))
                {
                    return;
                }

                _currentServiceOrder = value;
                OnPropertyChanged(nameof(KeuringsObjectenCommand));
                OnPropertyChanged(nameof(NavigateToTasksCommand));
                OnPropertyChanged(nameof(Afgemeld));
                OnPropertyChanged(nameof(IsMainServiceMan));
                OnPropertyChanged(nameof(EnableEditing));
                OnPropertyChanged(nameof(Opdrachtnummer));
                OnPropertyChanged(nameof(Opmerkingen));
                OnPropertyChanged(nameof(NaamVanHandtekening));
                OnPropertyChanged(nameof(SelectedSecondEngineer));
                OnPropertyChanged(nameof(ProvisionPercentage));
                OnPropertyChanged(nameof(CompensationPercentage));
                OnPropertyChanged(nameof(IsSubServiceOrder));
                OnPropertyChanged(nameof(ShowMandateAmount));
                OnPropertyChanged(nameof(CurrentServiceOrder));
            }
        }
        public Relatie CurrentRelatie
        {
            get => _currentRelatie;
            set
            {
                if (Equals(_currentRelatie, value))
                {
                    return;
                }

                _currentRelatie = value;
                OnPropertyChanged(nameof(CurrentRelatie));
            }
        }
        /// <summary>
        /// Set twice in LoadData: first to the plain relation name, then possibly to a prefixed
        /// form. Ordinal comparison means a change in case alone still counts as a change.
        /// </summary>
        public string KlantNaam
        {
            get => _klantNaam;
            set
            {
                if (string.Equals(_klantNaam, value, StringComparison.Ordinal))
                {
                    return;
                }

                _klantNaam = value;
                OnPropertyChanged(nameof(Title));
                OnPropertyChanged(nameof(KlantNaam));
            }
        }
        public string Type
        {
            get => _type;
            set
            {
                if (string.Equals(_type, value, StringComparison.Ordinal))
                {
                    return;
                }

                _type = value;

                OnPropertyChanged(nameof(Type));
            }
        }
        
        public string OrderNumber {
            get => _orderNumber;
            set
            {
                if (string.Equals(_orderNumber, value, StringComparison.Ordinal))
                {
                    return;
                }

                _orderNumber = value;
                OnPropertyChanged(nameof(OrderNumber));

            }
        }
        
        /// <summary>
        /// Also announces CategorieItemsHeight because that height is computed from the item count.
        /// </summary>
        public ObservableCollection<ServiceOrderCategorieItem> ServiceOrderCategorieItems
        {
            get => _serviceOrderCategorieItems;
            set
            {
                if (Equals(_serviceOrderCategorieItems, value))
                {
                    return;
                }

                _serviceOrderCategorieItems = value;
                OnPropertyChanged(nameof(CategorieItemsHeight));
                OnPropertyChanged(nameof(ServiceOrderCategorieItems));
            }
        }

        /// <summary>
        /// SelectedSecondEngineer looks its value up in this list, so replacing the list
        /// re-announces it. GetAllEmployees adds to the existing instance and raises that
        /// notification itself.
        /// </summary>
        public ObservableCollection<Medewerker> EmployeeList
        {
            get => _employeeList;
            private set
            {
                if (Equals(_employeeList, value))
                {
                    return;
                }

                _employeeList = value;
                OnPropertyChanged(nameof(SelectedSecondEngineer));
                OnPropertyChanged(nameof(EmployeeList));
            }
        }
        
        /// <summary>
        /// True only when the force-tasks setting is on and at least one task is keyed to this
        /// order. AfgemeldChanged then refuses sign-off while any task is incomplete.
        /// </summary>
        public bool TasksRequiredToComplete
        {
            get => _tasksRequiredToComplete;
            set
            {
                if (_tasksRequiredToComplete == value)
                {
                    return;
                }

                _tasksRequiredToComplete = value;
                OnPropertyChanged(nameof(TasksRequiredToComplete));
            }
        }
        
        /// <summary>
        /// Two category items share a row of 30 units. For example, 5 items give Ceiling(5 / 2) = 3
        /// rows, which is 90. Zero items or a null collection give 0. The decimal cast keeps the
        /// division from truncating before Ceiling.
        /// </summary>
        public int CategorieItemsHeight => (int) Math.Ceiling((decimal) (ServiceOrderCategorieItems?.Count ?? 0) / 2) * 30;
        public bool mShowVervolgActie
        {
            get => _mShowVervolgActie;
            set
            {
                if (_mShowVervolgActie == value)
                {
                    return;
                }

                _mShowVervolgActie = value;
                OnPropertyChanged(nameof(mShowVervolgActie));
            }
        }

        /// <summary>
        /// Only the Key is persisted: SaveData copies it into VervolgActieId. A default pair has a
        /// null Key, which clears the follow-up action on save.
        /// </summary>
        public KeyValuePair<int?, string> SelectedVervolgActie
        {
            get => _selectedVervolgActie;
            set
            {
                if (Equals(_selectedVervolgActie, value))
                {
                    return;
                }

                _selectedVervolgActie = value;
                OnPropertyChanged(nameof(SelectedVervolgActie));
            }
        }

        /// <summary>
        /// Typed as object so that the "-" placeholder pair with a null key can sit in the picker
        /// next to the pairs built from the choice list.
        /// </summary>
        public ObservableCollection<object> VervolgAktieList
        {
            get => _vervolgAktieList;
            set
            {
                if (Equals(_vervolgAktieList, value))
                {
                    return;
                }

                _vervolgAktieList = value;
                OnPropertyChanged(nameof(VervolgAktieList));
            }
        }

        /// <summary>
        /// Pairs of LijstId and description built in LoadData, ordered by Snelcode.
        /// SelectedVervolgActie is matched against this list.
        /// </summary>
        public List<KeyValuePair<int?, string>> mKeuzeLijstKeyValueItems
        {
            get => _mKeuzeLijstKeyValueItems;
            set
            {
                if (Equals(_mKeuzeLijstKeyValueItems, value))
                {
                    return;
                }

                _mKeuzeLijstKeyValueItems = value;
                OnPropertyChanged(nameof(mKeuzeLijstKeyValueItems));
            }
        }

        /// <summary>
        /// Active entries of the follow-up choice group, ordered by Sortering. The key/value list
        /// above is then re-sorted by Snelcode.
        /// </summary>
        public List<Keuzelijst> mKeuzeLijstItems
        {
            get => _mKeuzeLijstItems;
            set
            {
                if (Equals(_mKeuzeLijstItems, value))
                {
                    return;
                }

                _mKeuzeLijstItems = value;
                OnPropertyChanged(nameof(mKeuzeLijstItems));
            }
        }

        public bool ShowVervolgActie
        {
            get => _showVervolgActie;
            set
            {
                if (_showVervolgActie == value)
                {
                    return;
                }

                _showVervolgActie = value;
                OnPropertyChanged(nameof(ShowVervolgActie));
            }
        }

#region Editable Values

        /// <summary>
        /// Converts between the drawn signature and the string stored in HandtekeningKlant. Only a
        /// non-null point set that differs element by element from the current one is written back
        /// and marks the order dirty.
        /// </summary>
        public Point[] SignaturePoints
        {
            get => mSignaturePoints;
            set
            {
                // Arrays compare by reference here, so this returns early only for the same array
                // instance. The SequenceEqual test below catches equal content in a new array.
                if (Equals(SignaturePoints, value))
                {
                    return;
                }

                // On the first signature mSignaturePoints is null, so the ?? false makes the test
                // pass. A later array with the same points in the same order is skipped. Null is
                // never stored, so clearing the pad does not erase the stored signature.
                if (value != null && !(mSignaturePoints?.SequenceEqual(value) ?? false))
                {
                    Set(ref mSignaturePoints, value);
                    CurrentServiceOrder.HandtekeningKlant = SignatureConverter.ConvertBack(mSignaturePoints);
                    NotifyOfPropertyChange(()=>SignaturePoints);
                    NotifyOfPropertyChange(()=>CurrentServiceOrder);
                    mIsDirty = true;
                }

                
                
                // Raised even when nothing was stored, so the bound signature control re-reads the
                // current points.
                OnPropertyChanged(nameof(SignaturePoints));
            }
        }
        
        /// <summary>
        /// The attribute tells the property-changed weaver not to add its own equality check,
        /// leaving only the hand-written comparison below.
        /// </summary>
        [PropertyChanged.DoNotCheckEquality]
        public bool Afgemeld
        {
            // Reads the order's completion flag, which is false when no order is loaded.
            get => CurrentServiceOrder?.ControleVoltooid ?? false;
            set
            {
                // Returns early only when an order is loaded and already holds the requested
                // value.
                if (CurrentServiceOrder != null && CurrentServiceOrder?.ControleVoltooid == value)
                {
                    return;
                }

                // Marks the order as signed off. SaveData later stamps the mechanic, date and
                // location when the flag is true.
                CurrentServiceOrder.ControleVoltooid = value;
                mIsDirty = true;

                OnPropertyChanged(nameof(Afgemeld));
            }
        }

        /// <summary>
        /// Writes the certificate flag into the order and marks it dirty. It does nothing while no
        /// order is loaded. LoadData seeds the backing field through Set, which bypasses this
        /// setter, so loading does not mark the order dirty.
        /// </summary>
        public bool RechtOpCertificaat
        {
            get => mRechtOpCertificaat;
            set
            {
                if (mRechtOpCertificaat == value)
                {
                    return;
                }

                if (CurrentServiceOrder == null)
                {
                    return;
                }

                CurrentServiceOrder.RechtOpCertificaat = value;

                Set(ref mRechtOpCertificaat, value);
                mIsDirty = true;

                // Re-announces the same derived properties as the CurrentServiceOrder setter,
                // because the order instance changed in place.
                OnPropertyChanged(nameof(CurrentServiceOrder));
                OnPropertyChanged(nameof(KeuringsObjectenCommand));
                OnPropertyChanged(nameof(NavigateToTasksCommand));
                OnPropertyChanged(nameof(Afgemeld));
                OnPropertyChanged(nameof(IsMainServiceMan));
                OnPropertyChanged(nameof(EnableEditing));
                OnPropertyChanged(nameof(Opdrachtnummer));
                OnPropertyChanged(nameof(Opmerkingen));
                OnPropertyChanged(nameof(NaamVanHandtekening));
                OnPropertyChanged(nameof(SelectedSecondEngineer));
                OnPropertyChanged(nameof(ProvisionPercentage));
                OnPropertyChanged(nameof(CompensationPercentage));
                OnPropertyChanged(nameof(IsSubServiceOrder));
                OnPropertyChanged(nameof(ShowMandateAmount));
                OnPropertyChanged(nameof(RechtOpCertificaat));
            }
        }

        #region "Determines active config"
        private bool _CertificateCheckBoxVisable;
        /// <summary>
        /// Fed from the certificate-checkbox setting by SetCertificateCheckCheckBoxVisible. An
        /// absent or unparseable setting leaves it false.
        /// </summary>
        public bool CertificateCheckBoxVisible
        {
            get => _CertificateCheckBoxVisable;
            private set
            {
                if (_CertificateCheckBoxVisable == value)
                {
                    return;
                }

                _CertificateCheckBoxVisable = value;
                OnPropertyChanged(nameof(CertificateCheckBoxVisible));
            }
        }

        /// <summary>
        /// Set in LoadData from the provision setting. When it is true, opening the signature tab
        /// loads the employee list.
        /// </summary>
        private bool _ProvisionGridVisible;
        public bool ProvisionGridVisible
        {
            get => _ProvisionGridVisible;
            private set
            {
                if (_ProvisionGridVisible == value)
                {
                    return;
                }

                _ProvisionGridVisible = value;
                OnPropertyChanged(nameof(ProvisionGridVisible));
            }
        }


        /// <summary>
        /// Fed by LoadEmailAdressValidationSetting. The sign-off check itself reads the email
        /// setting again from the settings service instead of using this property.
        /// </summary>
        private bool _EmailRequiredSettingEnabled;
        public bool EmailRequiredSettingEnabled
        {
            get => _EmailRequiredSettingEnabled;
            private set
            {
                if (_EmailRequiredSettingEnabled == value)
                {
                    return;
                }

                _EmailRequiredSettingEnabled = value;
                OnPropertyChanged(nameof(EmailRequiredSettingEnabled));
            }
        }

        #endregion


        /// <summary>
        /// Editing needs both a screen that is not locked and the current user being the order's
        /// default mechanic.
        /// </summary>
        public bool EnableEditing => !ViewOnly && IsMainServiceMan;

        /// <summary>
        /// True only when the order's default mechanic id equals the current serviceman's id. With
        /// no order or no default mechanic, the comparison yields null, which is not 0, so the
        /// result is false.
        /// </summary>
        public bool IsMainServiceMan => CurrentServiceOrder?.StandaardMonteurId?.CompareTo(CurrentServiceman.MedewerkerId) == 0;

        /// <summary>
        /// The getter reads the order. The setter writes only when an order is loaded and the value
        /// differs, and it raises change in every case so the field re-reads the stored value.
        /// </summary>
        public string Opdrachtnummer
        {
            get => CurrentServiceOrder?.Opdrachtnummer;
            set
            {
                if (string.Equals(Opdrachtnummer, value, StringComparison.Ordinal))
                {
                    return;
                }

                if (CurrentServiceOrder != null && CurrentServiceOrder?.Opdrachtnummer != value)
                {
                    CurrentServiceOrder.Opdrachtnummer = value;

                    mIsDirty = true;
                }

                OnPropertyChanged(nameof(Opdrachtnummer));
            }
        }
        
        /// <summary>
        /// Also the target of InsertDateTime, InsertUserName and the hint options. Because each of
        /// them appends through this setter, the order is marked dirty only when an order is
        /// loaded.
        /// </summary>
        public string Opmerkingen
        {
            get => CurrentServiceOrder?.Opmerkingen;
            set
            {
                if (string.Equals(Opmerkingen, value, StringComparison.Ordinal))
                {
                    return;
                }

                if (CurrentServiceOrder != null && CurrentServiceOrder?.Opmerkingen != value)
                {
                    CurrentServiceOrder.Opmerkingen = value;

                    mIsDirty = true;
                }

                OnPropertyChanged(nameof(Opmerkingen));
            }
        }
        
        public string NaamVanHandtekening
        {
            get => CurrentServiceOrder?.NaamVanHandtekening;
            set
            {
                if (string.Equals(NaamVanHandtekening, value, StringComparison.Ordinal))
                {
                    return;
                }

                if (CurrentServiceOrder != null && CurrentServiceOrder?.NaamVanHandtekening != value)
                {
                    CurrentServiceOrder.NaamVanHandtekening = value;

                    mIsDirty = true;
                }

                OnPropertyChanged(nameof(NaamVanHandtekening));
            }
        }
        
        /// <summary>
        /// Resolved by searching EmployeeList for the order's second mechanic id. It is null when
        /// the order has no second mechanic or when the list has not been loaded yet. Assigning
        /// null is ignored, so the field cannot be cleared from here.
        /// </summary>
        public Medewerker SelectedSecondEngineer
        {
            get
            {
                if (CurrentServiceOrder?.TweedeMonteurId != null)
                {
                    return EmployeeList.FirstOrDefault(x => x.MedewerkerId == CurrentServiceOrder?.TweedeMonteurId);
                }

                return null;
            }
            set
            {
                if (Equals(SelectedSecondEngineer, value))
                {
                    return;
                }

                if (value != null)
                {
                    mIsDirty = true;
                    CurrentServiceOrder.TweedeMonteurId = value.MedewerkerId;
                }

                OnPropertyChanged(nameof(SelectedSecondEngineer));
            }
        }
        
        /// <summary>
        /// Accepts whole percentages from 0 to 100. A byte of 150, for example, shows the
        /// out-of-range alert and leaves the order unchanged, and the change notification below
        /// then makes the control show the stored value again. Null input is ignored.
        /// </summary>
        public byte? ProvisionPercentage
        {
            get => CurrentServiceOrder?.ProvisionPercentage;
            set
            {
                if (Nullable.Equals(ProvisionPercentage, value))
                {
                    return;
                }

                if (CurrentServiceOrder != null && (CurrentServiceOrder?.ProvisionPercentage != value && value != null))
                {
                    if (value.HasValue && !Enumerable.Range(0, 101).Contains(value.Value))
                    {
                        UserDialogs.Alert(AppResources.ValueNotInRange);
                    }
                    else
                    {
                        CurrentServiceOrder.ProvisionPercentage = value.Value;
                        mIsDirty = true;
                    }
                }

                OnPropertyChanged(nameof(ProvisionPercentage));
            }
        }
        
        /// <summary>
        /// Same range rule and handling as ProvisionPercentage, applied to the compensation
        /// percentage.
        /// </summary>
        public byte? CompensationPercentage
        {
            get => CurrentServiceOrder?.CompensationPercentage;
            set
            {
                if (Nullable.Equals(CompensationPercentage, value))
                {
                    return;
                }
                if (CurrentServiceOrder != null && (CurrentServiceOrder?.CompensationPercentage != value && value != null))
                {
                    if (value.HasValue && !Enumerable.Range(0, 101).Contains(value.Value))
                    {
                        UserDialogs.Alert(AppResources.ValueNotInRange);
                    }
                    else
                    {
                        CurrentServiceOrder.CompensationPercentage = value.Value;
                        mIsDirty = true;
                    }
                }

                OnPropertyChanged(nameof(CompensationPercentage));
            }
        }

#endregion
        

        private bool _hintsVisible;

        private int _currentPageIndex;

        /// <summary>
        /// Becomes true in LoadHints when at least one hint was loaded.
        /// </summary>
        public bool HintsVisible
        {
            get => _hintsVisible;
            set
            {
                if (_hintsVisible == value)
                {
                    return;
                }

                _hintsVisible = value;
                OnPropertyChanged(nameof(HintsVisible));
            }
        }

        private bool _viewOnly;
        /// <summary>
        /// Locks the screen. LoadData sets it when the sign-off predates the last sync or when the
        /// order-lock setting applies, and navigation passes it on to child screens. It
        /// re-announces the commands and EnableEditing that depend on it.
        /// </summary>
        public bool ViewOnly
        {
            get => _viewOnly;

              private set
            {
                if (_viewOnly == value)
                {
                    return;
                }

                _viewOnly = value;
                OnPropertyChanged(nameof(KeuringsObjectenCommand));
                OnPropertyChanged(nameof(ArtikelenCommand));
                OnPropertyChanged(nameof(EnableEditing));
                OnPropertyChanged(nameof(ViewOnly));
            }
        }
        
        bool mIsSubServiceOrder;

        /// <summary>
        /// True when navigation set the flag or when the loaded order has a mother order. It
        /// decides whether back navigation and the menu lead to the main order or away from it.
        /// </summary>
        public bool IsSubServiceOrder
        {
            get => mIsSubServiceOrder ? true : CurrentServiceOrder?.MoederServiceOrderId != null;

            set
            {
                if (mIsSubServiceOrder == value)
                {
                    return;
                }

                mIsSubServiceOrder = value;
                OnPropertyChanged(nameof(IsSubServiceOrder));
            }
        }

        /// <summary>
        /// Shown only for a positive mandate amount. A null amount or an amount of zero hides it.
        /// </summary>
        public bool ShowMandateAmount =>
            CurrentServiceOrder?.MandaatBedrag != null && CurrentServiceOrder.MandaatBedrag > 0;

        /// <summary>
        /// OnActivateAsync sets it to 2 to select the sign-off tab when sign-off is being forced.
        /// </summary>
        public int CurrentPageIndex
        {
            get => _currentPageIndex;
            set
            {
                if (_currentPageIndex == value)
                {
                    return;
                }

                _currentPageIndex = value;
                OnPropertyChanged(nameof(CurrentPageIndex));
            }
        }


        /// <summary>
        /// Appends the local time in the current culture's default format, then a line break. Both
        /// steps go through the Opmerkingen setter, so each one raises a change and marks the order
        /// dirty.
        /// </summary>
        public void InsertDateTime()
        {
            Opmerkingen += DateTime.Now.ToLocalTime().ToString();
            Opmerkingen += "\r\n";
        }

        /// <summary>
        /// Appends the signed-in serviceman's name and a line break to the notes in the same way.
        /// </summary>
        public void InsertUserName()
        {
            Opmerkingen += CurrentServiceman.Naam;
            Opmerkingen += "\r\n";
        }

        /// <summary>
        /// Tabs are identified by comparing their names with the localized labels. The employee
        /// list is loaded before the sign-off check so the second-mechanic picker can resolve. Only
        /// the default mechanic may sign or add notes; other users get a warning, but the tab still
        /// switches.
        /// </summary>
        public async void TabViewSelectionChanged(Syncfusion.XForms.TabView.SelectionChangedEventArgs selectionChangedEventArgs)
        {
             
            if (selectionChangedEventArgs.Name.Equals(AppResources.SignatureLabel) && ProvisionGridVisible)
            {
                await GetAllEmployees();

            }
                
            if (selectionChangedEventArgs.Name.Equals(AppResources.SignatureLabel) && !IsMainServiceMan)
            {

                UserDialogs.Alert(AppResources.OnlyMainServiceManIsAllowedToSign);
            }
            else
            {
                if (selectionChangedEventArgs.Name.Equals(AppResources.NotesLabel) && !IsMainServiceMan)
                {
                    UserDialogs.Alert(AppResources.OnlyMainServicemanCanAddNotes);

                }
            }
        }
        /// <summary>
        /// Saves before the screen is left. The navigator's back command is then reset to a plain
        /// page pop, because OnActivateAsync had replaced it with BackCommand.
        /// </summary>
        protected override async Task OnDeactivateAsync(bool close, CancellationToken cancellationToken)
        {
            await SaveData();

            Navigator.BackCommand = ReactiveCommand.CreateFromTask<Page>(Navigator.PopAsync);
            
            await base.OnDeactivateAsync(close, cancellationToken);
        }
        /// <summary>
        /// LoadData is started but not awaited, so initialization finishes at once and the bound
        /// properties fill in as loading progresses.
        /// </summary>
        protected override Task OnInitializeAsync(CancellationToken cancellationToken)
        {
            LoadData().ConfigureAwait(false);

            return base.OnInitializeAsync(cancellationToken);
        }

        /// <summary>
        /// Routes the back button through BackAsync while this screen is active.
        /// </summary>
        protected override async Task OnActivateAsync(CancellationToken cancellationToken)
        {
            await base.OnActivateAsync(cancellationToken);

            Navigator.BackCommand = BackCommand;

            //Auto open afmelden when using force signoff after opening the inspection object list.
            if(mHasOpenedInspectionObjectList && mForceSignoff)
            {
                CurrentPageIndex = 2;
            }
        }


        /// <summary>
        /// Loads everything the screen shows. Most of the work is skipped when StateManager holds
        /// no current order. Category items, the certificate and email settings, and the
        /// second-mechanic check run in either case, and mInit is cleared last.
        /// </summary>
        public async Task LoadData()
        {
            // Fetches the listed settings in one query. Each one is then picked out by name, and a
            // missing entry reads as off through the TryParse checks below.
            var serviceOrderConfigs = await mPdaSettingService
                .GetAllAsync(x =>
                    x.Setting == "configProvisionPercentage" || x.Setting == "configCreateDeliveryOrderOnNewDelivery" || x.Setting == "configForceTasksOnServiceOrderToBeCompleted" || x.Setting == "configShowTypeCustomerInCustomerName" || x.Setting == "configForceSignoffOrder" || x.Setting == "configLockOrderAfterSignoff" || x.Setting == "configUseCheckboxCertificateOnServiceOrder"
                                                                             || x.Setting == "configOrderTypesBestelbon");

            if (StateManager.CurrentServiceOrder != null)
            {
                // An id passed in by navigation takes precedence over the shared state. A mismatch
                // is logged but does not stop loading.
                if (CurrentServiceOrderId != null)
                {
                    if (CurrentServiceOrderId != StateManager.CurrentServiceOrder)
                    {
                        Logger.Error(new Exception(string.Format("Statemanager serviceorderId wrong! Statemanager: {0} vs. Selected: {1}", StateManager.CurrentServiceOrder, CurrentServiceOrderId)));
                    }

                    StateManager.CurrentServiceOrder = CurrentServiceOrderId;
                }

                await LoadHints();

                var provisionSetting = serviceOrderConfigs.FirstOrDefault(x => x.Setting == "configProvisionPercentage");
                var createDeliveryOrderSetting = serviceOrderConfigs.FirstOrDefault(x =>x.Setting == "configCreateDeliveryOrderOnNewDelivery");
                var forceTasksToBeCompleted =
                    serviceOrderConfigs.FirstOrDefault(x => x.Setting == "configForceTasksOnServiceOrderToBeCompleted");
                var forceSignoff =
                    serviceOrderConfigs.FirstOrDefault(x => x.Setting == "configForceSignoffOrder");
                var showTypeCustomerSetting = serviceOrderConfigs.FirstOrDefault(x => x.Setting == "configShowTypeCustomerInCustomerName");
                var orderTypesBestelbon = serviceOrderConfigs.FirstOrDefault(x => x.Setting == "configOrderTypesBestelbon");

                // Each flag is true only when the setting exists and parses as true. A missing
                // setting or a value such as "yes" gives false.
                mForceSignoff = bool.TryParse(forceSignoff?.Value, out var fs) && fs;
                ProvisionGridVisible = bool.TryParse(provisionSetting?.Value, out var pgv) && pgv;

                if (bool.TryParse(forceTasksToBeCompleted?.Value, out var tasksRequiredToComplete) &&
                    tasksRequiredToComplete)
                {
                    TasksRequiredToComplete = await mTaskService.AnyAsync(q =>
                        q.Key == StateManager.CurrentServiceOrder);
                }

                // One query returns the order itself and its child orders, with their ticket types
                // included. The order and its delivery order are then picked out of the result.
                var serviceOrders = await mServiceOrderService.GetAllAsync(x =>
                        x.ServiceOrderId == StateManager.CurrentServiceOrder.Value ||
                        x.MoederServiceOrderId == StateManager.CurrentServiceOrder.Value,
                    s => s.TicketType);
                CurrentServiceOrder = serviceOrders.FirstOrDefault(x => x.ServiceOrderId == StateManager.CurrentServiceOrder.Value);
                if (CurrentServiceOrder?.ServiceOrderId != null)
                {
                    mDeliveryOrder = serviceOrders.FirstOrDefault(x => x.MoederServiceOrderId == CurrentServiceOrder.ServiceOrderId);

                }
                // Seeds the certificate flag with a change notification, bypassing the setter so
                // the order is not marked dirty.
                Set(ref mRechtOpCertificaat, CurrentServiceOrder?.RechtOpCertificaat ?? false, nameof(RechtOpCertificaat));

                // Makes the order's relation the shared current relation. The relation is then
                // loaded with its relation-type numbers included.
                if (CurrentServiceOrder != null)
                    StateManager.CurrentRelatie = CurrentServiceOrder?.RelatieId;

                if (StateManager.CurrentRelatie != null)
                {

                    CurrentRelatie = await mRelationService.GetByIdAsync(StateManager.CurrentRelatie.Value,
                        i => i.RelatieSoortNummers);

                }

                // Without an order or a relation the screen cannot work. An alert is shown, the
                // error is logged, and the page is popped. mInit stays true in this case.
                if (CurrentServiceOrder == null || CurrentRelatie == null)
                {
                    var message = AppResources.ServiceOrderViewModel__Fout_bij_laden_serviceorder__scherm_wordt_nu_gesloten_;
                    mDisposable.Add(UserDialogs.Alert(message));

                    Logger.WriteError(new NullReferenceException(message));
                    await Navigator.PopAsync();

                    return;
                }

                var bestelbonTypes = new List<Guid>();
                // The setting holds a JSON list of key/value pairs. Only keys that parse as a Guid
                // are kept. For example, the keys "abc" and a valid Guid yield a one-element list.
                if (!string.IsNullOrWhiteSpace(orderTypesBestelbon?.Value))
                {
                    var orderTypes = JsonConvert.DeserializeObject<List<KeyValuePair<string, string>>>(orderTypesBestelbon.Value);
                    bestelbonTypes.AddRange(orderTypes.Where(x => Guid.TryParse(x.Key , out Guid value)).Select(x => new Guid(x.Key)));
                }

                // An order with no TypeBon is compared as Guid.Empty, so it only matches if the
                // configured list contains Guid.Empty.
                mCanCreateSubOrder = bool.TryParse(createDeliveryOrderSetting?.Value, out var r) && r && bestelbonTypes.Any(x => x == (CurrentServiceOrder?.TypeBon ?? Guid.Empty));

                // Loads the stored signature into the pad without going through the
                // SignaturePoints setter, so loading does not mark the order dirty.
                Set(ref mSignaturePoints, SignatureConverter.Convert(CurrentServiceOrder.HandtekeningKlant),
                    "SignaturePoints");

                var ticketType = CurrentServiceOrder.TicketType;
                Type = EvbeVo.v2.Client.Domain.Services.Helpers.Globals.UseThirdLanguage ?
                    ticketType?.ThirdLanguageDescription :
                    ticketType?.Omschrijving;

                KlantNaam = CurrentRelatie?.Naam;


                // When this customization flag is on, the number is prefixed with the relation's
                // number of relation type 2. For relation number 123 and order 456 this gives
                // "(123) 456". Without a matching number it gives "() 456".
                if (CustomizationsService.IsTorvirixBE)
                {
                    OrderNumber = "(" + CurrentRelatie?.RelatieSoortNummers.FirstOrDefault(q => q.RelatieSoortId == 2L)?.Nummer  +""+ ") "+ CurrentServiceOrder?.Nummer;
                }
                else
                {
                    OrderNumber = CurrentServiceOrder?.Nummer;
                }

                if (CurrentRelatie != null)
                {
                        // When the customer-type setting is on and the relation has a type, the
                        // name is prefixed with that choice-list entry's quick code, for example
                        // "(A) Name".
                        if (CurrentRelatie.KlantType.HasValue && showTypeCustomerSetting != null &&
                            bool.TryParse(showTypeCustomerSetting?.Value, out var result) && result)
                        {
                            var klantType = await mChoiseListService.GetAsync(x =>
                                x.LijstId == CurrentRelatie.KlantType &&
                                x.GroepId == 1009);
                            KlantNaam = string.Concat("(", klantType.Snelcode, ") ", CurrentRelatie.Naam);
                        }
                }

                // Adds the offset to the stored moment once more. For example, 10:00 with an
                // offset of +02:00 becomes 12:00 with the same offset. The null case stays null.
                DateTimeOffset? lastSyncDate = LastSyncDate.HasValue ? LastSyncDate.GetValueOrDefault() + LastSyncDate?.Offset : null;

                // A signed-off order whose completion date is earlier than the last sync opens
                // read-only. If either date is null the comparison is false and the screen stays
                // editable.
                if (CurrentServiceOrder.ControleVoltooid == true)
                {
                    DateTimeOffset? updatedAt = CurrentServiceOrder.DatumControleVoltooid != null ? (DateTimeOffset?)CurrentServiceOrder.DatumControleVoltooid : null;

                    if (lastSyncDate > updatedAt)
                    {
                        ViewOnly = true;
                        UserDialogs.Alert(AppResources.AlleenInzienivmLastSyncHigherThenUpdatedAt);
                    }

                }
                
                if (ViewOnly == false)
                {
                    // With the lock setting on, an order that carries both a customer signature
                    // and the signed-off flag also opens read-only.
                    if(bool.TryParse(serviceOrderConfigs.FirstOrDefault(x => x.Setting == "configLockOrderAfterSignoff")?.Value, out var lockOrderAfterSignOff) && lockOrderAfterSignOff)
                    {
                        ViewOnly = !string.IsNullOrWhiteSpace(CurrentServiceOrder.HandtekeningKlant) && Afgemeld;
                    }
                }

                var vervolgActie = await mPdaSettingService.GetSetting("configEnableVervolgActieInServiceOrder");

                // The follow-up picker is built only when this separate setting parses as true.
                if (bool.TryParse(vervolgActie?.Value, out var r1) && r1)
                {
                    var file = await mKeuzelijstDataService.GetAllAsync(k =>
                        // keuzegroep 1040 - ServiceOrderActiesFollowUpTalnofen / Vervolgacties servicebon
                        k.GroepId == 1040 && (k.NietActief == false || k.NietActief == null));

                    mKeuzeLijstItems =
                        file.OrderBy(k => k.Sortering).ToList();
                    mKeuzeLijstKeyValueItems = mKeuzeLijstItems.OrderBy(x => x.Snelcode).Select(o =>
                        new KeyValuePair<int?, string>((int?)o.LijstId.Value, o.Omschrijving)).ToList();
                    
                    
                    VervolgAktieList = new ObservableCollection<object>();
                    // A "-" entry with a null key comes first, so choosing it clears the follow-up
                    // action when the order is saved.
                    VervolgAktieList.Add(new KeyValuePair<int?, string>(null, "-"));
                    
                    VervolgAktieList.AddRange(mKeuzeLijstKeyValueItems.Select(b => ((object)b)).ToObservableCollection());
                        
                    if (CurrentServiceOrder != null)
                    {
                        // When no entry matches the stored id, FirstOrDefault returns a default
                        // pair with a null key. Saving then writes null.
                        SelectedVervolgActie = mKeuzeLijstKeyValueItems.FirstOrDefault(x =>
                            x.Key == CurrentServiceOrder.VervolgActieId);
                    }
                    else
                    {
                        SelectedVervolgActie = new KeyValuePair<int?, string>(null,"");
                    }
                    
                  
                }
    
            }

            await LoadServiceOrderCategorieItems();

            SetCertificateCheckCheckBoxVisible(serviceOrderConfigs.FirstOrDefault(x => x.Setting == "configUseCheckboxCertificateOnServiceOrder"));
            
            LoadEmailAdressValidationSetting(serviceOrderConfigs.FirstOrDefault(x => x.Setting == "checkRelationEmailOnServiceOrderSignOff"));

            // Runs after the order is loaded so the second-mechanic button reflects it.
            CheckForSecondEngineer();

            // From here on, setting Afgemeld triggers the full sign-off checks in AfgemeldChanged.
            mInit = false;
        }

        /// <summary>
        /// Stops the serviceman's running activity only when a shift is open, an activity is active
        /// and that activity belongs to this order. Otherwise it returns without any change.
        /// </summary>
        private async Task CheckTimeRegistration(bool DirectStop)
        {
            var x = await mWorkShiftService.GetCurrentWorkshift(CurrentServiceman.MedewerkerId);

            if(x == null || x.StopTime != null) return;

            var workShiftActivity = await mWorkShiftService.GetActiveWorkShiftActivity(x.WorkShiftId);

            if(workShiftActivity == null) return;

            var diffOrderId = workShiftActivity.ServiceOrderId != CurrentServiceOrder?.ServiceOrderId;

            if(diffOrderId) return;

            // Once the activity is stopped, the order list and the timetable are refreshed, but
            // only if those screens are currently active.
            await mWorkShiftService.StopLastActivity(CurrentServiceman.MedewerkerId);
            
            var serviceOrderListViewModel = IoC.Get<ServiceOrderListViewModel>();

                if (serviceOrderListViewModel != null && serviceOrderListViewModel.IsActive)
                {
                    await serviceOrderListViewModel.ReloadAll();
                }

                var timetableOverviewViewModel = IoC.Get<TimetableOverviewViewModel>();
                
                if (timetableOverviewViewModel != null && timetableOverviewViewModel.IsActive)
                {
                    await timetableOverviewViewModel.LoadWorkShiftActivity();
                }
        }

        /// <summary>
        /// Rebuilds the category list from the order's category links, with each link's
        /// characteristic included. Any failure is logged and leaves whatever items were added
        /// before it.
        /// </summary>
        private async Task LoadServiceOrderCategorieItems()
        {
            try
            {
                ServiceOrderCategorieItems.Clear();

                var items = await mServiceOrderKeuringsObjectCategorieService
                    .GetAllAsync<StamtabelKeuringsObjectKenmerk>(
                        c => c.ServiceOrderId.CompareTo(CurrentServiceOrder.ServiceOrderId) == 0,
                        new Expression<Func<ServiceOrderKeuringsObjectCategorie, StamtabelKeuringsObjectKenmerk>>[]
                        {
                            s => s.StamtabelKeuringsObjectKenmerk,
                        });


                foreach (var serviceOrderKeuringsObjectCategorie in items)
                {
                    var categorie = serviceOrderKeuringsObjectCategorie.StamtabelKeuringsObjectKenmerk;
                    ServiceOrderCategorieItems.Add(new ServiceOrderCategorieItem
                    {
                        CategorieNaam = 
                            (EvbeVo.v2.Client.Domain.Services.Helpers.Globals.UseThirdLanguage ?
                                categorie?.ThirdLanguageDescription :
                                categorie?.Omschrijving)
                            ?? AppResources.Onbekend,
                        Frequentie = serviceOrderKeuringsObjectCategorie.KeuringsObjectFrequentie.ToString()
                    });
                }

                // Adding to the collection does not change its reference, so the height is
                // announced explicitly.
                NotifyOfPropertyChange(nameof(CategorieItemsHeight));
            }
            catch (Exception e)
            {
                Logger.WriteError(e);
            }
        }


        /// <summary>
        /// Publishes this order and relation through StateManager before opening the inspection
        /// object list. The read-only state is passed on to that list.
        /// </summary>
        private void OpenKeuringsObjectList()
        {
            mHasOpenedInspectionObjectList = true;
            if (CurrentServiceOrder != null)
            {
                StateManager.CurrentServiceOrder = CurrentServiceOrder.ServiceOrderId;
                StateManager.CurrentRelatie = CurrentServiceOrder.RelatieId;
            }

           

            Navigator.For<KeuringsObjectenListViewModel>().WithParam(c => c.ViewOnly, ViewOnly).Navigate(true);
        }
        /// <summary>
        /// Runs the sign-off flow for the requested state checkObj. It first checks the
        /// delivery-order rule and the completed-tasks rule. A failure in either resets Afgemeld
        /// and stops. Otherwise it applies the state and, once loading is finished, runs the
        /// sign-off checks.
        /// </summary>
        [UsedImplicitly]
        private async Task AfgemeldChanged(bool checkObj)
        {
            // Runs when sign-off is forced and delivery orders are allowed. If articles must move,
            // they are moved into the delivery order. When that order is not yet signed off, it is
            // opened and the main order's sign-off is undone.
            if (checkObj && Afgemeld && mCanCreateSubOrder && mForceSignoff)
            {
                using (var progressDialog = UserDialogs.Loading(AppResources.Saving.CenterStringWithConstantLength(50), null, null,true))
                {
                    if (!progressDialog.IsShowing)
                    {
                        progressDialog.Show();
                    }

                    if (mCanCreateSubOrder && !IsSubServiceOrder)
                    {
                        if (await mInspectionResultService.OrderHasArticlesToMove(CurrentServiceOrder.ServiceOrderId))
                        {
                            await UpdateDeliveryOrder(progressDialog);

                            // Also matches a null delivery order, which is then created by
                            // OpenAndCreateDeliveryOrder.
                            if (mDeliveryOrder is not { ControleVoltooid : true })
                            {
                                OpenAndCreateDeliveryOrder();
                                Afgemeld = false;
                                return;
                            }
                           
                        }
                    }
                }
            }
            
            
            // Sign-off is refused while any task of the order is incomplete.
            if (checkObj && TasksRequiredToComplete)
            {
                var tasks = await mTaskService.GetTasks(CurrentServiceOrder.ServiceOrderId);
                if (tasks.Any(t => !t.Completed))
                {
                    UserDialogs.Alert(AppResources.TasksRequiredToCompleteMessage, AppResources.TasksRequiredToCompleteTitle, "Ok");
                    Afgemeld = false;
                    return;
                }
            }

            if (checkObj != Afgemeld)
            {
                Afgemeld = checkObj;
            }

            // During loading the checks are skipped. After a successful sign-off, the email screen
            // opens when the configuration asks for it.
            if (!mInit && Afgemeld)
            {
                await CheckServiceorderAfgemeldAsync();
                
                if (CurrentServiceOrder?.ControleVoltooid == true)
                {
                    if (ConfigFile.MailAfterSigningOff == true)
                    {
                        Navigator.For<SendEmailViewModel>().Navigate(true);
                    }
                }
            }
        }

        /// <summary>
        /// Asks for confirmation when the signer's name or the signature is missing, and enforces
        /// the relation email setting. Any refusal resets Afgemeld and ends the flow. After the
        /// checks it saves, applies the lock setting and moves articles to the delivery order.
        /// Exceptions are logged.
        /// </summary>
        private async Task CheckServiceorderAfgemeldAsync()
        {
            try
            {
                using (var progressDialog = UserDialogs.Loading(AppResources.Saving.CenterStringWithConstantLength(50), null, null,true))
                {
                    if (!progressDialog.IsShowing)
                    {
                        progressDialog.Show();
                    }

                    if (string.IsNullOrEmpty(CurrentServiceOrder.NaamVanHandtekening))
                    {
                        if (!await UserDialogs.ConfirmAsync(AppResources.ServiceOrderNoName))
                        {
                            Afgemeld = false;
                            return;
                        }
                    }

                    if (string.IsNullOrEmpty(CurrentServiceOrder.HandtekeningKlant))
                    {
                        if (!await UserDialogs.ConfirmAsync(AppResources.ServiceOrderNoSignature))
                        {
                            Afgemeld = false;
                            return;
                        }
                    }

                    var emailSetting = await mPdaSettingService.GetSetting("checkRelationEmailOnServiceOrderSignOff");

                    if (emailSetting != null)
                    {
                        // A missing email address blocks sign-off outright when the setting is
                        // true. An invalid address can still be accepted after confirmation.
                        if (bool.Parse(emailSetting.Value) && string.IsNullOrEmpty(CurrentRelatie.Email))
                        {
                            await UserDialogs.AlertAsync(AppResources.EmailRequired);
                            Afgemeld = false;
                            return;
                        }

                        if (bool.Parse(emailSetting.Value)  && !EmailValidator.Validate(CurrentRelatie.Email))
                        {
                            if (!await UserDialogs.ConfirmAsync(AppResources.InvalidEmailAdress))
                            {
                                Afgemeld = false;
                                return;
                            }
                        }
                    }

                    // Controleer ticket typen
                    // Check Reinigingsplaatsbezoek
                    //Reinigingsplaatsbezoek: 99221831-C7CD-DD11-83AA-0013216BF032
                    var type = new Guid("99221831-C7CD-DD11-83AA-0013216BF032");
                    // For orders of the fixed ticket type above, a confirmation is required when
                    // fewer objects were inspected than planned.
                    if (CurrentServiceOrder.TypeBon == type)
                    {
                        if (await mServiceOrderService.IsAmountofPlannedInpsectionObjectsLargerThanInpectedObjects(CurrentServiceOrder.ServiceOrderId))
                        {
                            if (!await UserDialogs.ConfirmAsync(AppResources.ServiceOrderNotDone))
                            {
                                Afgemeld = false;
                                return;
                            }
                        }
                    }

                    // Opslaan servicebongegevens
                    await SaveData();

                    // Locks the screen right after a successful sign-off under the same rule
                    // LoadData applies.
                    if (Afgemeld)
                    {
                        var pdaInstellingen = await mPdaSettingService.GetSetting("configLockOrderAfterSignoff");

                        if(bool.TryParse(pdaInstellingen?.Value, out var lockOrderAfterSignOff) && lockOrderAfterSignOff)
                        {
                            ViewOnly = !string.IsNullOrWhiteSpace(CurrentServiceOrder.HandtekeningKlant) && Afgemeld;
                        }
                    }

                    if (mCanCreateSubOrder && !IsSubServiceOrder)
                    {
                        if (await mInspectionResultService.OrderHasArticlesToMove(CurrentServiceOrder.ServiceOrderId))
                        {
                            await UpdateDeliveryOrder(progressDialog);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Logger.WriteError(e, nameof(CheckServiceorderAfgemeldAsync));
            }
        }
     
        /// <summary>
        /// Finds or creates the delivery order, then moves the order's articles into it. It does
        /// nothing when there is no order, or when the delivery order cannot be obtained or is
        /// already signed off. The dialog title shows the current step.
        /// </summary>
        private async Task UpdateDeliveryOrder(IProgressDialog dialog)
        {
            if (CurrentServiceOrder == null)
            {
                return;
            }

            if (mDeliveryOrder == null && CurrentServiceOrder?.ServiceOrderId != null)
            {
                mDeliveryOrder = await mServiceOrderService.GetAsync(x =>
                    x.MoederServiceOrderId == CurrentServiceOrder.ServiceOrderId);
            }

            if (mDeliveryOrder == null)
            {
                dialog.Title = AppResources.LabelCreateDeliveryOrder.CenterStringWithConstantLength(50);
                mDeliveryOrder = await mServiceOrderService.CreateSubOrderForServiceOrder(CurrentServiceOrder);
            }

            if (mDeliveryOrder == null || mDeliveryOrder.ControleVoltooid == true)
            {
                return;
            }

            // The two 1.5-second pauses add about three seconds to every article move.
            await Task.Delay(1500);
            dialog.Title = AppResources.Update + " " + AppResources.Servicebon.ToLower();
            await mInspectionResultService.MoveArticlesToDeliveryOrder(CurrentServiceOrder, mDeliveryOrder.ServiceOrderId);
            await Task.Delay(1500);
        }
        
        /// <summary>
        /// Builds the order's action menu. The delivery-order entry is added only when sub-orders
        /// are allowed; a sub-order gets a link back to its main order instead.
        /// </summary>
        private async Task ShowMenu()
        {
            string title = string.Empty;
            TALNOFENActionSheetConfig actionSheet = new TALNOFENActionSheetConfig()
            {
                Title = title,
                Options = new List<CustomActionSheetOption>()
                {
                    new CustomActionSheetOption(AppResources.ServiceOrderViewModel__DocumentBeheer, Commands.NavigateToDocumentBeheerCommand, "far-folder"),
                    new CustomActionSheetOption(AppResources.EmailRapportage, Commands.NavigateToSendEmailCommand, "far-envelope"),
                    new CustomActionSheetOption(AppResources.ServiceOrderViewModel__PrintLabel, new AsyncCommand(SendPrintLabelToConnectorAsync,errorHandler:Logger),"fas-tags"),
                    new CustomActionSheetOption(AppResources.ContactLabel, Commands.NavigateToContactInfoCommand, "fas-users"),
                    new CustomActionSheetOption(AppResources.CALL_CONTACT, new AsyncCommand(OpenCallContactList), "fas-phone"),
                    new CustomActionSheetOption(AppResources.CountLabel, Commands.NavigateToServiceOrderCountCommand, "fas-chart-bar"),
                    new CustomActionSheetOption(AppResources.Btn_Tasks, new Command(() => {
                        Navigator.For<TaskListViewModel>().WithParam(x => x.TaskParentId, CurrentServiceOrder.ServiceOrderId)
                        .Navigate(true);

                    }),"far-sticky-note")
                    
                }
            };
            
            if (mCanCreateSubOrder)
            {
                if (mDeliveryOrder == null)
                {
                    if (CurrentServiceOrder?.ServiceOrderId != null)
                    {
                        mDeliveryOrder = await mServiceOrderService.GetAsync(x => x.MoederServiceOrderId == CurrentServiceOrder.ServiceOrderId);
                    }
                }

                if (!IsSubServiceOrder)
                {
                    // The label depends on whether the delivery order already exists. The same
                    // handler either opens it or creates it.
                    var label = mDeliveryOrder == null ? AppResources.LabelCreateDeliveryOrder : AppResources.LabelOpenDeliveryOrder;
                    actionSheet.Options.Add(new CustomActionSheetOption(label, new Command(OpenAndCreateDeliveryOrder),"fas-wrench"));
                }
                else
                {
                    actionSheet.Options.Add(new CustomActionSheetOption(AppResources.LabelOpenMainOrder, new Command(OpenMainOrder), "fas-wrench"));
                }
            }
            
            UserDialogs.ActionSheet(actionSheet);
        }

        /// <summary>
        /// Always allows the screen to close, whatever the base returns.
        /// </summary>
        public override Task<bool> CanCloseAsync(CancellationToken cancellationToken)
        {
            base.CanCloseAsync(cancellationToken);
            return Task.FromResult(true);
        }

        private async Task OpenCallContactList()
        {
            await CallContactPopup.OpenCallContactList(StateManager, mRelationService, mContactService,
                Navigator, PopupNavigation);
        }

        /// <summary>
        /// Opens the article screen without the shopping cart. A locked screen shows an alert
        /// instead.
        /// </summary>
        public void OpenArtikelen()
        {
            if (ViewOnly)
            {
                mDisposable.Add(UserDialogs.Alert(AppResources.ServiceOrderViewModel__Alleen_inzien_mogelijk));
                return;
            }

            Navigator.For<ArtikelenViewModel>().WithParam(y => y.ShoppingCartVisible
                , false).Navigate(true);
        }

        /// <summary>
        /// Builds an action sheet of the hint texts that have no kind and no category, sorted by
        /// description. Each option appends its text and a line break to the notes.
        /// </summary>
        private async Task LoadHints()
        {
            var hintActionSheet = new TALNOFENActionSheetConfig()
            {
                Options = new List<CustomActionSheetOption>(),
            };

            var hints = await mStamtabelKeuringsResultaatWerkzaamhedenService.GetAllAsync(q =>
                q.SoortId == null && q.CategorieId == null);

            foreach (var hint in hints.OrderBy(c => c.Omschrijving))
            {
                hintActionSheet.Options.Add(new CustomActionSheetOption(hint.Omschrijving, new Command(() => { Opmerkingen += hint.Omschrijving + "\r\n"; })));
            }

            ShowHintsCommand = new Command(() =>

            {
                UserDialogs.ActionSheet(hintActionSheet);
               
            });


            // The hints button stays hidden when no hints exist.
            if (hintActionSheet.Options.Count > 0)
            {
                HintsVisible = true;
            }
        }

        /// <summary>
        /// Logs in to get a fresh token, then asks the remote service to print one label for this
        /// order. Errors are logged, and the loading indicator is hidden in every case.
        /// </summary>
        public async Task SendPrintLabelToConnectorAsync()
        {
            try
            {
                UserDialogs.ShowLoading(AppResources.ServiceOrderViewModel__Sending);
                await mSyncService.LoginAsync();
                await RemoteService.SendPrintLabelServicebonCommand(mSyncService.AuthToken, mPdaConfigService, CurrentServiceOrder.ServiceOrderId, 1);
                
            }
            catch (Exception e)
            {
                Logger.WriteError(e);
            }
            finally
            {
                UserDialogs.HideLoading();
            }
        }

        /// <summary>
        /// Shows the other mechanic on the order. A second mechanic sees the default mechanic, and
        /// everyone else sees the second mechanic. Nothing is shown when the employee list is empty
        /// or holds no match.
        /// </summary>
        private async Task ShowSecondMechanicInfo()
        {
            await GetAllEmployees();
            if(EmployeeList is null || !EmployeeList.Any()) return;

            var secondEngineerId = Guid.Empty;

            if (CurrentServiceOrder != null)
            {
                if (CurrentServiceOrder.TweedeMonteurId == CurrentServiceman.MedewerkerId)
                {
                    secondEngineerId = CurrentServiceOrder.StandaardMonteurId.Value;
                }
                else
                {
                    secondEngineerId = CurrentServiceOrder.TweedeMonteurId.Value;
                }
            }

            var firstOrDefault = EmployeeList.FirstOrDefault(x => x.MedewerkerId== secondEngineerId);

            if (firstOrDefault != null)
            {
                await UserDialogs.AlertAsync(AppResources.TravellingWithSecondMechanicMessage + ": \n" + firstOrDefault.VolledigeNaam);
            }
        }

        /// <summary>
        /// This method checks if an second engineer has been set in the CurrentServiceOrder Object
        /// </summary>
        private void CheckForSecondEngineer()
        {
            if (CurrentServiceOrder != null)
            {
                // Only ever turns the button on.
                if (CurrentServiceOrder.TweedeMonteurId != null)
                {
                    ShowSecondMechanicInfoButton = true;
                }
            }
        }
        
       /// <summary>
       /// Needs internet access, because employees come from the remote API. Each call appends the
       /// fetched employees to EmployeeList, then re-announces SelectedSecondEngineer so the picker
       /// can resolve.
       /// </summary>
       public async Task GetAllEmployees()
       {
           if (Xamarin.Essentials.Connectivity.NetworkAccess != Xamarin.Essentials.NetworkAccess.Internet)
           {
               await UserDialogs.AlertAsync(AppResources.ConnectionUnavailable);   
               return;
           }

            try
            {
                foreach (var employee in await mEmployeeService.GetEmployeesFromApi())
                    EmployeeList.Add(employee);
            }
            catch (UnauthorizedAccessException e)
            {
                // An expired token and other failures get different alerts. In both cases the list
                // keeps its earlier contents.
                Logger.Error(e);
                await UserDialogs.AlertAsync(AppResources.TokenExpired);
            }
            catch (Exception exception)
            {
                Logger.Error(exception);
                await UserDialogs.AlertAsync(AppResources.FailedFetchEmployees);
            }
            
            NotifyOfPropertyChange(nameof(SelectedSecondEngineer));
        }
        /// <summary>
        /// Persists the screen state and, when the order is marked signed off, stamps the signing
        /// mechanic and time, records a location and stops time registration. Runs on every
        /// deactivation as well as during sign-off. Does nothing while no order is loaded.
        /// </summary>
        public async Task SaveData()
        {
            if (CurrentServiceOrder == null)
            {
                return;
            }

            // Copies the follow-up selection into the order on every save.
            CurrentServiceOrder.VervolgActieId = SelectedVervolgActie.Key;

            if (CurrentServiceOrder?.ControleVoltooid == true)
            {
                // Stamps the signing mechanic and the time of each save while the order is signed
                // off.
                CurrentServiceOrder.MonteurUitgevoerdId = CurrentServiceman.MedewerkerId;
                CurrentServiceOrder.DatumControleVoltooid = Functions.GetCurrentDateTimeIsh().ToUnspecifiedDateTime();

                try
                {
                    Location location;
                    // With GPS registration active and the remote log updated, the last known
                    // position is used as it is. Otherwise a fresh fix is requested when the
                    // cached one is missing, less accurate than 100 metres, or older than 10
                    // minutes; for example, a 12-minute-old fix triggers a request limited to 3
                    // seconds.
                    if (ActiveModules.Contains(TornevelModules.GpsRegistration) &&
                        await mRemoteGpsLogService.UpdateGpsLog(CurrentServiceman.MedewerkerId,
                            mDevice.DeviceId().CalculateMD5Hash()))
                    {
                        location = await Geolocation.GetLastKnownLocationAsync();
                    }
                    else
                    {
                        location = await Geolocation.GetLastKnownLocationAsync();
                        if (location == null || location.Accuracy > 100 ||
                            DateTimeOffset.Now.Subtract(location.Timestamp).TotalMinutes > 10)
                        {
                            location = await Geolocation.GetLocationAsync(new GeolocationRequest(GeolocationAccuracy.Default, TimeSpan.FromSeconds(3)));
                        }
                    }

                    // Coordinates are stored as invariant-culture strings so the decimal separator
                    // is always a dot.
                    if (location != null)
                    {
                        CurrentServiceOrder.Latitude = location.Latitude.ToString(CultureInfo.InvariantCulture);
                        CurrentServiceOrder.Longitude = location.Longitude.ToString(CultureInfo.InvariantCulture);
                    }
                }
                catch (FeatureNotSupportedException)
                {
                }
                catch (FeatureNotEnabledException)
                {
                }
                catch (PermissionException)
                {
                }
                catch (Exception)
                {
                }
                
                // Signing off also stops a running activity on this order.
                if (ActiveModules.Contains(TornevelModules.WorkShiftRegistration))
                {
                    await CheckTimeRegistration(true);
                }
            }
                
            // The relation is written along with the order.
            if (mIsDirty)
            {
                //Persist
                await mServiceOrderService.UpdateAsync(CurrentServiceOrder);
                await mRelationService.UpdateAsync(CurrentRelatie);
            }
        }

        /// <summary>
        /// Stops this order's running activity, clears the shared order and relation state and the
        /// session, and closes the collected dialogs.
        /// </summary>
        protected override async void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (ActiveModules.Contains(TornevelModules.WorkShiftRegistration))
                {
                    await CheckTimeRegistration(false);
                }

                StateManager.CurrentSubServiceOrder = null;
                StateManager.CurrentServiceOrder = null;
                StateManager.CurrentRelatie = null;
                StateManager.RemoveSession(CurrentServiceOrderSession ?? Guid.Empty);
                if (ViewOnly)
                {

                    ViewOnly = false;
                }

                mDisposable.Dispose();
            }

            base.Dispose(disposing);
        }


        /// <summary>
        /// Leaves the checkbox visibility unchanged when the setting is missing or not a boolean.
        /// </summary>
        private void SetCertificateCheckCheckBoxVisible(PdaInstellingen pdaSetting)
        {
            if (pdaSetting == null)
            {
                return;
            }

            if (bool.TryParse(pdaSetting.Value, out var boolValue))
            {
                CertificateCheckBoxVisible = boolValue;
            }
        }

        /// <summary>
        /// Same handling for the email-required flag.
        /// </summary>
        private void LoadEmailAdressValidationSetting(PdaInstellingen pdaSetting)
        {
            if (pdaSetting == null)
            {
                return;
            }

            if (bool.TryParse(pdaSetting.Value, out var boolValue))
            {
                EmailRequiredSettingEnabled = boolValue;
            }
        }
    

        /// <summary>
        /// Creates the delivery order when needed, publishes it through StateManager and opens it
        /// as a sub-order in a new instance of this screen. The read-only state is carried over.
        /// </summary>
        private async void OpenAndCreateDeliveryOrder()
        {
            if (CurrentServiceOrder == null)
            {
                return;
            }

            if (mDeliveryOrder == null)
            {
                mDeliveryOrder = await mServiceOrderService.CreateSubOrderForServiceOrder(CurrentServiceOrder);
            }
            if (mDeliveryOrder == null)
            {
                await UserDialogs.AlertAsync(AppResources.KeuringsObjectenListViewModel__Kan_serviceorder_niet_laden__scherm_wordt_nu_gesloten);
                return;
            }

            StateManager.CurrentSubServiceOrder = mDeliveryOrder.ServiceOrderId;
            StateManager.CurrentServiceOrder = mDeliveryOrder.ServiceOrderId;



            Navigator.For<ServiceOrderViewModel>()
                .WithParam(x => x.IsSubServiceOrder, true)
                .WithParam(c => c.CurrentServiceOrderId, mDeliveryOrder.ServiceOrderId)
                .WithParam(x => x.ViewOnly, ViewOnly).Navigate(true);
        }

        

        /// <summary>
        /// Publishes the main order as current, keeps this order as the current sub-order and opens
        /// the main order in a new instance of this screen.
        /// </summary>
        private void OpenMainOrder()
        {
            if (CurrentServiceOrder?.MoederServiceOrderId == null)
            {
                return;
            }

            StateManager.CurrentServiceOrder = CurrentServiceOrder.MoederServiceOrderId.Value;
            StateManager.CurrentSubServiceOrder = CurrentServiceOrder.ServiceOrderId;

            Navigator.For<ServiceOrderViewModel>()
                .WithParam(x => x.IsSubServiceOrder, false)
                .WithParam(x => x.ViewOnly, ViewOnly)
                .WithParam(x => x.CurrentServiceOrderId, CurrentServiceOrder.MoederServiceOrderId.Value)
                .Navigate(true);
        }

        /// <summary>
        /// Forced sign-off blocks leaving an editable main order that is not signed off. Sub-orders
        /// are exempt. A sub-order goes back to its main order; anything else pops the page.
        /// </summary>
        private async Task BackAsync()
        {
            if (mForceSignoff && !Afgemeld && !ViewOnly)
            {
                if (CurrentServiceOrder?.MoederServiceOrderId == null)
                {
                    await UserDialogs.AlertAsync(AppResources.ForceSignoff);
                    return;
                }
            }

            if (IsSubServiceOrder)
            {
                OpenMainOrder();
            }
            else
            {
                await Navigator.PopAsync();
            }
        }
    }
}

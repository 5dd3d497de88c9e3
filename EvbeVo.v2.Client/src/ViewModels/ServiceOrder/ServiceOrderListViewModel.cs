/*
 * Drives a list screen with four collections of rows: active service orders, service orders by
 * visit place, appointments, and signed-off service orders. The three order lists are filled
 * through LoadServiceOrders, which adds the shared sort key, the filter chosen from the filter
 * menu and the search text to each list's own filter, then replaces or appends rows on the main
 * thread. Per-list total counts drive paging in 30-row steps. Tapping a row remembers it and opens
 * an action sheet, and on the next activation ReloadSelected refetches only those remembered
 * orders and moves them between lists, unless the RELOADSERVICEORDERS state entry asks for a full
 * reload. The chosen sort is stored in Preferences and reapplied when the view model is built.
 */
using EvbeVo.v2.Client.BusinessLogic.Dialogs;
using EvbeVo.v2.Client.BusinessLogic.Interfaces;
using EvbeVo.v2.Client.Controls.FastCell;
using EvbeVo.v2.Client.Domain.Entities;
using EvbeVo.v2.Client.Domain.Services.Helpers;
using EvbeVo.v2.Client.Domain.Services.Interfaces;
using EvbeVo.v2.Client.Extensions.Helper;
using EvbeVo.v2.Client.Localization;
using EvbeVo.v2.Client.ViewModels.BaseViewModels;
using EvbeVo.v2.Client.ViewModels.Planning;
using EvbeVo.v2.Client.ViewModels.Static;
using static EvbeVo.v2.Client.ViewModels.Static.Commands;
using EvbeVo.v2.Shared.Common;
using EvbeVo.v2.Shared.Common.Helpers;
using EvbeVo.v2.Shared.Common.Models;
using Acr.UserDialogs;
using Caliburn.Micro;
using Caliburn.Micro.Xamarin.Forms;
using Mapsui;
using ReactiveUI;
using Syncfusion.ListView.XForms;
using Syncfusion.SfPullToRefresh.XForms;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Essentials;
using ItemTappedEventArgs = Syncfusion.ListView.XForms.ItemTappedEventArgs;

namespace EvbeVo.v2.Client.ViewModels.ServiceOrder
{
    using ServiceOrder = EvbeVo.v2.Client.Domain.Entities.ServiceOrder;

    /// <summary>
    /// Selection fields, filter expressions and total counts live on the instance and carry over
    /// between activations, which ReloadSelected depends on to know which rows to refresh.
    /// </summary>
    public class ServiceOrderListViewModel : ServiceOrderListBaseViewModel, IIsSingleton
    {
        /// <summary>
        /// Page size for the first load of each order list and for each load-more step; the
        /// load-more methods shrink the last step, e.g. with 70 orders in total and 60 shown the
        /// next take is 70 - 60 = 10.
        /// </summary>
        private const int cPageSize = 30;

        private readonly IServiceOrderService mServiceOrderService;
        private readonly IAppointmentService mAppointmentService;
        private readonly IGenericDataService<StamtabelKeuringsObjectKenmerk> mStamtabelKeuringsObjectKenmerkService;
        private readonly IGenericDataService<Relatie> mRelationService;
        private readonly ILocalConfigService mLocalConfigService;
        private readonly IGenericDataService<Keuzelijst> mKeuzelijstService;
        private readonly IEmployeeService mEmployeeService;

        /// <summary>
        /// Built once in the constructor; each option runs its own filter routine when picked.
        /// </summary>
        private readonly ActionSheetConfig mFilterConfiguration;
        /// <summary>
        /// Built once; ChangeSortOrder updates the arrow icon on these same option objects in
        /// place, so the sheet always marks the current choice.
        /// </summary>
        private readonly ActionSheetConfig mSortConfiguration;
        /// <summary>
        /// The default appointment and planned-period window runs from yesterday 00:00 to five days
        /// after today 00:00; it is computed once at construction, and ClearFilters and the
        /// "Standaard" choice restore exactly these values.
        /// </summary>
        private readonly DateTime mDefaultFromDate;
        private readonly DateTime mDefaultToDate;
        /// <summary>
        /// LoadServiceOrders runs each order query through this lock's ExecuteLocked, so the three
        /// order lists share it even when ReloadAll starts them together.
        /// </summary>
        private readonly ExclusiveLock mOrderLock;
        /// <summary>
        /// Set while a row action sheet is open so further taps are ignored; it is cleared by the
        /// sheet's OnCancel or OnAny command, or at once when PlanMenu navigates without a sheet.
        /// </summary>
        private bool mMenuLock;
        /// <summary>
        /// Set only at the end of InitAsync; the load-more methods return without loading until
        /// then.
        /// </summary>
        private bool mIsInitialized;
        /// <summary>
        /// Set when the plan-date option of the service order menu is chosen; ReloadSelected clears
        /// it and reloads the appointments once.
        /// </summary>
        private bool mReloadAppointments;
        private string mSearchFilterQuery;
        /// <summary>
        /// Totals reported by the most recent query of each list; the CanLoadMore predicates
        /// compare the row counts against them.
        /// </summary>
        private int mActiveServiceOrderTotalCount;
        private int mServiceOrderAddressTotalCount;
        private int mSignedOffServiceOrderTotalCount;
        /// <summary>
        /// Holds one extra condition from the location, ticket type or customer type menus; a new
        /// choice replaces the previous one, and LoadServiceOrders adds it to the filters of all
        /// three order lists.
        /// </summary>
        private Expression<Func<ServiceOrder, bool>> mServiceOrderFilter;
        /// <summary>
        /// Set by FilterByPlannedPeriod and used by LoadActiveServiceOrders whenever no explicit
        /// filter is passed; ClearFilters resets it to null.
        /// </summary>
        private Expression<Func<ServiceOrder, bool>> mPlannedPeriodFilter;
        /// <summary>
        /// When set, LoadServiceOrders inserts it as the first ordering key ahead of each list's
        /// own key.
        /// </summary>
        private Expression<Func<ServiceOrder, object>> mServiceOrderSortOrder;
        /// <summary>
        /// The row last tapped in each list; ReloadSelected refreshes these orders after returning
        /// from a detail page and then sets all four back to null.
        /// </summary>
        private ServiceOrderListItemViewModel mSelectedActiveServiceOrder;
        private ServiceOrderListItemViewModel mSelectedServiceOrderAddress;
        private ServiceOrderListItemViewModel mSelectedAppointment;
        private ServiceOrderListItemViewModel mSelectedSignedOffServiceOrder;
        private TALNOFENActionSheetConfig mMenuActionSheet;
        /// <summary>
        /// A single option object reused by every call of ServiceOrderMenu; each call overwrites
        /// its text and command.
        /// </summary>
        private CustomActionSheetOption mMenuActionSheetOptionAfspraak;
        /// <summary>
        /// Replaced on every keystroke and on every explicit search so that only the latest pending
        /// debounced reload can still run.
        /// </summary>
        private CancellationTokenSource mSearchCancellationTokenSource;
        /// <summary>
        /// Current appointment window, also used as the bounds of the planned-period filter; null
        /// means no bound on that side.
        /// </summary>
        private DateTime? mActiveFromDate;
        private DateTime? mActiveToDate;
        /// <summary>
        /// Both lookup lists are loaded once in InitAsync; the filter menus fall back to empty
        /// lists if they are opened before that.
        /// </summary>
        private List<StamtabelKeuringsObjectKenmerk> mAvailableTicketTypes;
        private List<Relatie> mAvailableRelations;
        private bool mIsLoadingActiveServiceOrders;
        private bool mIsLoadingServiceOrderAddresses;
        private bool mIsLoadingAppointments;
        private bool mIsLoadingSignedOffServiceOrders;
        private bool mShowSecondMechanicInfoButton;
        private bool mIsLoadingMoreActiveServiceOrders;
        private bool mIsLoadingMoreServiceOrderAddresses;
        private bool mIsLoadingMoreSignedOffServiceOrders;
        /// <summary>
        /// Filled by GetAllEmployees, which appends the fetched employees to this list instead of
        /// replacing it.
        /// </summary>
        private List<Medewerker> employeeList = new List<Medewerker>();
        private ServiceOrderListDefaultView mServiceOrderListDefaultView;

        public ServiceOrderListViewModel(
            BusinessLogic.Interfaces.IDevice device,
            IServiceOrderService serviceOrderService,
            IAppointmentService appointmentService,
            IGenericDataService<StamtabelKeuringsObjectKenmerk> stamtabelKeuringsObjectKenmerkService,
            IGenericDataService<Relatie> relationService,
            IGenericDataService<ContactPersoon> contactService,
            IGenericDataService<Keuzelijst> keuzelijstService,
            ILocalConfigService localConfigService,
            IWorkShiftService workShiftService,
            IDriveRegistrationService driveRegistrationService,
            IEmployeeService employeeService) : base(device, relationService, contactService, serviceOrderService, workShiftService, driveRegistrationService)
        {
            // Yesterday 00:00 and five days after today 00:00, so the default window covers seven
            // calendar days.
            mDefaultFromDate = DateTime.Now.Date.AddDays(-1);
            mDefaultToDate = DateTime.Now.Date.AddDays(5);
            mOrderLock = new ExclusiveLock();

            // Each required service is checked here; a null argument throws ArgumentException
            // carrying the parameter name as its message.
            mServiceOrderService = serviceOrderService ?? throw new ArgumentException("serviceOrderService");
            mAppointmentService = appointmentService ?? throw new ArgumentException("appointmentService");
            mStamtabelKeuringsObjectKenmerkService = stamtabelKeuringsObjectKenmerkService ?? throw new ArgumentException("stamtabelKeuringsObjectKenmerkService");
            mRelationService = relationService ?? throw new ArgumentException("relationService");
            mLocalConfigService = localConfigService ?? throw new ArgumentException("localConfigService");
            mKeuzelijstService = keuzelijstService ?? throw new ArgumentException("keuzelijstService");
            mEmployeeService = employeeService ?? throw new ArgumentException("employeeService");

            // The four collections are created once and bound by the view; later code only clears
            // and fills them and never replaces the instances.
            ActiveServiceOrderSource = new ObservableCollection<ServiceOrderListItemViewModel>();
            ServiceOrderAddressSource = new ObservableCollection<ServiceOrderListItemViewModel>();
            AppointmentSource = new ObservableCollection<ServiceOrderListItemViewModel>();
            SignedOffServiceOrdersSource = new ObservableCollection<ServiceOrderListItemViewModel>();

            mSearchCancellationTokenSource = new CancellationTokenSource();

            mActiveFromDate = mDefaultFromDate;
            mActiveToDate = mDefaultToDate;

            // Each filter option calls its own routine; the async ones end in FiltersChanged, or
            // in their own loads for the planned period, which refreshes the lists.
            mFilterConfiguration = new ActionSheetConfig
            {
                Title = AppResources.FilterMenu,
                Cancel = new ActionSheetOption(AppResources.CANCEL, null, "fas-ban"),
                Options = new List<ActionSheetOption>
                {
                    new ActionSheetOption(AppResources.ClearFilters, () =>
                    {
                        ClearFilters();
                    }, "fas-filter"),
                    new ActionSheetOption(AppResources.TicketType, async () => { await FilterByTicketType().ConfigureAwait(false); }, "fas-filter"),
                    new ActionSheetOption(AppResources.Location, async () => { await FilterByLocation().ConfigureAwait(false); }, "fas-filter"),
                    new ActionSheetOption(AppResources.PlannedPeriod, async () => { await FilterByPlannedPeriod().ConfigureAwait(false); }, "fas-filter"),
                    new ActionSheetOption(AppResources.CustomerLabel, async () => { await FilterByTypeCustomer().ConfigureAwait(false); }, "fas-filter")
                },
            };

            // The preference key is the sort menu title with spaces turned into underscores, and
            // the stored value is the full text of the chosen option; with nothing stored the None
            // label is used, which leaves the sort expression null.
            string sortOrder = Preferences.Get(AppResources.SortMenu.Replace(" ", "_"), AppResources.None);
            DetermineSortOrder(sortOrder);

            // Option texts are label plus one of these suffixes; DetermineSortOrder later finds
            // the field by searching for the label inside the stored text.
            string ascending = " - " + AppResources.AscendingLabel;
            string descending = " - " + AppResources.DescendingLabel;
            // Each option passes its own display text to ChangeSortOrder, so the stored preference
            // equals that option's Text and the arrow icon can be matched by plain string
            // comparison on the next start.
            List<ActionSheetOption> sortOptions = new List<ActionSheetOption>
            {
                new ActionSheetOption(AppResources.None, async () =>
                {
                    await ChangeSortOrder(AppResources.None);
                }),
                new ActionSheetOption(AppResources.NumberLabel + ascending, async () =>
                {
                    await ChangeSortOrder(AppResources.NumberLabel + ascending, true);
                }),
                new ActionSheetOption(AppResources.NumberLabel +  descending, async () =>
                {
                    await ChangeSortOrder(AppResources.NumberLabel +  descending, false);
                }),
                new ActionSheetOption(AppResources.PostalCodeLabel +  ascending, async () =>
                {
                    await ChangeSortOrder(AppResources.PostalCodeLabel + ascending, true);
                }),
                new ActionSheetOption(AppResources.PostalCodeLabel +  descending, async () =>
                {
                    await ChangeSortOrder(AppResources.PostalCodeLabel + descending, false);
                }),
                new ActionSheetOption(AppResources.CityLabel + ascending, async () =>
                {
                    await ChangeSortOrder(AppResources.CityLabel + ascending, true);
                }),
                new ActionSheetOption(AppResources.CityLabel + descending, async () =>
                {
                    await ChangeSortOrder(AppResources.CityLabel + descending, false);
                }),
                new ActionSheetOption(AppResources.TicketType + ascending, async () =>
                {
                    await ChangeSortOrder(AppResources.TicketType + ascending, true);
                }),
                new ActionSheetOption(AppResources.TicketType + descending, async () =>
                {
                    await ChangeSortOrder(AppResources.TicketType + descending, false);
                }),
                new ActionSheetOption(AppResources.DateLabel + ascending, async () =>
                {
                    await ChangeSortOrder(AppResources.DateLabel + ascending, true);
                }),
                new ActionSheetOption(AppResources.DateLabel + descending, async () =>
                {
                    await ChangeSortOrder(AppResources.DateLabel + descending, false);
                }),
                new ActionSheetOption(AppResources.PlanDateLabel + ascending, async () =>
                {
                    await ChangeSortOrder(AppResources.PlanDateLabel + ascending, true);
                }),
                new ActionSheetOption(AppResources.PlanDateLabel + descending, async () =>
                {
                    await ChangeSortOrder(AppResources.PlanDateLabel + descending, false);
                }),
            };
            // Marks the stored choice with an arrow icon and clears the icon on every other
            // option.
            sortOptions.ForEach(x => x.ItemIcon =
            x.Text == sortOrder
                ? "fas-arrow-right"
                : null
                );

            mSortConfiguration = new ActionSheetConfig
            {
                Title = AppResources.SortMenu,
                Cancel = new ActionSheetOption(AppResources.CANCEL, null, "fas-ban"),
                Options = sortOptions
            };


            // The reload commands start the reload and return without waiting for it; progress is
            // shown only through the IsLoading flags that each reload sets and clears.
            ReloadActiveServiceOrdersCommand = new Command(x => 
            { 
                ReloadActiveServiceOrders().ConfigureAwait(true);
            });
            ReloadServiceOrderAddressesCommand = new Command(x =>
            { 
                ReloadServiceOrderAddresses().ConfigureAwait(true);
            });
            ReloadAppointmentsCommand = new Command(x => 
            { 
                ReloadAppointments().ConfigureAwait(true);
            });
            ReloadSignedOffServiceOrdersCommand = new Command(x => 
            { 
                ReloadSignedOffServiceOrders().ConfigureAwait(true);
            });

            // The CanExecute predicates compare each list's row count with the total from its last
            // query, so load-more is offered only while rows remain.
            LoadMoreActiveServiceOrdersCommand = new Command(async (x) => { await LoadMoreActiveServiceOrders(); }, CanLoadMoreActiveServiceOrders);
            LoadMoreServiceOrderAddressesCommand = new Command(async (x) => { await LoadMoreServiceOrderAddresses(); }, CanLoadMoreServiceOrderAddresses);
            LoadMoreSignedOffServiceOrdersCommand = new Command(async (x) => { await LoadMoreSignedOffServiceOrders(); }, CanLoadMoreSignedOffServiceOrders);

            ActiveServiceOrderTappedCommand = new Command<ItemTappedEventArgs>(ActiveServiceOrderTapped);
            ServiceOrderAddressTappedCommand = new Command<ItemTappedEventArgs>(ServiceOrderAddressTapped);
            AppointmentTappedCommand = new Command<ItemTappedEventArgs>(AppointmentTapped);
            SignedOffServiceOrderTappedCommand = new Command<ItemTappedEventArgs>(SignedOffServiceOrderTapped);
            // SearchCommand reloads at once with the current query; SearchTextChangedCommand goes
            // through the one-second debounce in SeachTextChanged.
            SearchCommand = ReactiveCommand.Create<Task>(SeachFilterChanged);
            SearchTextChangedCommand = new Command<TextChangedEventArgs>(SeachTextChanged);

            // The sheets are shown without waiting for a choice; the picked option's own handler
            // does the work.
            FilterCommand = new Command(() => UserDialogs.ActionSheet(mFilterConfiguration));
            SortCommand = new Command(() => UserDialogs.ActionSheet(mSortConfiguration));
        }

        public override bool AllowSyncForce => true;

        public override string Title => AppResources.ServiceOrderList;


        /// <summary>
        /// The loading flags all follow one pattern: a change notification is raised only when the
        /// value really changes, so setting the same value twice causes no extra UI update.
        /// </summary>
        public bool IsLoadingActiveServiceOrders
        {
            get => mIsLoadingActiveServiceOrders;
            set
            {
                if (mIsLoadingActiveServiceOrders == value)
                    return;
                mIsLoadingActiveServiceOrders = value;
                OnPropertyChanged(nameof(IsLoadingActiveServiceOrders));
            }
        }

        public bool IsLoadingServiceOrderAddresses
        {
            get => mIsLoadingServiceOrderAddresses;
            set
            {
                if (mIsLoadingServiceOrderAddresses == value)
                    return;
                mIsLoadingServiceOrderAddresses = value;
                OnPropertyChanged(nameof(IsLoadingServiceOrderAddresses));
            }
        }

        public bool IsLoadingAppointments
        {
            get => mIsLoadingAppointments;
            set
            {
                if (mIsLoadingAppointments == value)
                    return;
                mIsLoadingAppointments = value;
                OnPropertyChanged(nameof(IsLoadingAppointments));
            }
        }

        public bool IsLoadingSignedOffServiceOrders
        {
            get => mIsLoadingSignedOffServiceOrders;
            set
            {
                if (mIsLoadingSignedOffServiceOrders == value)
                    return;
                mIsLoadingSignedOffServiceOrders = value;
                OnPropertyChanged(nameof(IsLoadingSignedOffServiceOrders));
            }
        }

        public bool ShowSecondMechanicInfoButton
        {
            get => mShowSecondMechanicInfoButton;
            set
            {
                if (mShowSecondMechanicInfoButton == value)
                    return;
                mShowSecondMechanicInfoButton = value;
                OnPropertyChanged(nameof(ShowSecondMechanicInfoButton));
            }
        }

        public bool IsLoadingMoreActiveServiceOrders
        {
            get => mIsLoadingMoreActiveServiceOrders;
            set
            {
                if (mIsLoadingMoreActiveServiceOrders == value)
                    return;
                mIsLoadingMoreActiveServiceOrders = value;
                OnPropertyChanged(nameof(IsLoadingMoreActiveServiceOrders));
            }
        }

        public bool IsLoadingMoreServiceOrderAddresses
        {
            get => mIsLoadingMoreServiceOrderAddresses;
            set
            {
                if (mIsLoadingMoreServiceOrderAddresses == value)
                    return;
                mIsLoadingMoreServiceOrderAddresses = value;
                OnPropertyChanged(nameof(IsLoadingMoreServiceOrderAddresses));
            }
        }

        public bool IsLoadingMoreSignedOffServiceOrders
        {
            get => mIsLoadingMoreSignedOffServiceOrders;
            set
            {
                if (mIsLoadingMoreSignedOffServiceOrders == value)
                    return;
                mIsLoadingMoreSignedOffServiceOrders = value;
                OnPropertyChanged(nameof(IsLoadingMoreSignedOffServiceOrders));
            }
        }

        public ICommand ReloadActiveServiceOrdersCommand { get; }
        public ICommand ReloadServiceOrderAddressesCommand { get; }
        public ICommand ReloadAppointmentsCommand { get; }
        public ICommand ReloadSignedOffServiceOrdersCommand { get; }

        public ICommand LoadMoreActiveServiceOrdersCommand { get; }
        public ICommand LoadMoreServiceOrderAddressesCommand { get; }
        public ICommand LoadMoreSignedOffServiceOrdersCommand { get; }

        public ICommand ActiveServiceOrderTappedCommand { get; }
        public ICommand ServiceOrderAddressTappedCommand { get; }
        public ICommand AppointmentTappedCommand { get; }
        public ICommand SignedOffServiceOrderTappedCommand { get; }

        public ICommand SearchCommand { get; }
        public ICommand SearchTextChangedCommand { get; }
        public ICommand FilterCommand { get; }
        public ICommand SortCommand { get; }
        public ICommand ShowSecondMechanicInfoCommand { get; }

        /// <summary>
        /// Uses reference equality through Equals, so assigning the same list instance raises no
        /// notification; adding items to the list also raises none.
        /// </summary>
        private List<Medewerker> EmployeeList
        {
            get => employeeList;
            set
            {
                if (Equals(employeeList, value))
                    return;
                employeeList = value;
                OnPropertyChanged(nameof(EmployeeList));
            }
        }

        public ObservableCollection<ServiceOrderListItemViewModel> ActiveServiceOrderSource { get; }
        public ObservableCollection<ServiceOrderListItemViewModel> ServiceOrderAddressSource { get; }
        public ObservableCollection<ServiceOrderListItemViewModel> AppointmentSource { get; }
        public ObservableCollection<ServiceOrderListItemViewModel> SignedOffServiceOrdersSource { get; }
        /// <summary>
        /// Set from the local configuration in OnInitializeAsync; it keeps its previous value if
        /// reading the configuration fails.
        /// </summary>
        public ServiceOrderListDefaultView ServiceOrderListDefaultView
        {
            get
            {
                return mServiceOrderListDefaultView;
            }
            set
            {
                if (mServiceOrderListDefaultView == value)
                    return;
                mServiceOrderListDefaultView = value;
                OnPropertyChanged(nameof(ServiceOrderListDefaultView));
            }
        }

        /// <summary>
        /// A value that differs only in letter case is ignored, so the query keeps its old casing;
        /// any other non-null value is stored, while null is never stored but still raises a change
        /// notification.
        /// </summary>
        public string SearchFilterQuery
        {
            get => mSearchFilterQuery;
            set
            {
                if (string.Equals(mSearchFilterQuery, value, StringComparison.OrdinalIgnoreCase))
                    return;
                if (value != null)
                {
                    if (mSearchFilterQuery != value || value.Equals("")) 
                    {
                        Set(ref mSearchFilterQuery, value);
                    }
                }
                OnPropertyChanged(nameof(SearchFilterQuery));
            }
        }

        /// <summary>
        /// A failure to read the configuration shows an alert and is logged, but initialization
        /// still goes on to load the lists.
        /// </summary>
        protected override async Task OnInitializeAsync(CancellationToken cancellationToken)
        {
            try
            {
                ConfigfileV2 config = mLocalConfigService.GetConfig();
                ServiceOrderListDefaultView = config.ServiceOrderListDefaultView;
            }
            catch(Exception ex)
            {
                UserDialogs.Alert(AppResources.FailedToLoadDefaultServiceOrderView);
                Logger.WriteError(ex);
            }
            // Loads all lists and the filter lookup data before the base initialization runs.
            await InitAsync();

            await base.OnInitializeAsync(cancellationToken);
        }

        /// <summary>
        /// Runs each time the screen becomes active, for example after returning from a detail
        /// page; any exception is logged and not rethrown.
        /// </summary>
        protected async override Task OnActivateAsync(CancellationToken cancellationToken)
        {

            try
            {
                await base.OnActivateAsync(cancellationToken);

                // The state entry is removed before reloading, so it triggers a full reload for
                // one activation only.
                if (StateManager.VolatileStateData.TryGetValue("RELOADSERVICEORDERS", out _))
                {
                    StateManager.VolatileStateData.Remove("RELOADSERVICEORDERS");
                    await ReloadAll();
                }
                else
                {

                    // Without the entry, only the orders tapped before leaving are refetched,
                    // which is cheaper than reloading all four lists.
                    await ReloadSelected();
                }

            }
            catch (Exception ex)
            {
                Logger.WriteError(ex);
            }
        }

        /// <summary>
        /// Adds nothing to the base deactivation; selection state stays in place for the next
        /// activation.
        /// </summary>
        protected override Task OnDeactivateAsync(bool close, CancellationToken cancellationToken)
        {
            return base.OnDeactivateAsync(close, cancellationToken);
        }
        #region Data loading

        /// <summary>
        /// The order matters: the lists load first, then the lookup data used by the location and
        /// ticket type filters, and only then does mIsInitialized enable load-more.
        /// </summary>
        public async Task InitAsync()
        {
            await ReloadAll();
            await LoadAvailableTicketTypes().ConfigureAwait(false);
            await LoadAvailableRelations().ConfigureAwait(false);
            mIsInitialized = true;
        }

        /// <summary>
        /// Overrides disposal with an empty body, so the base class's Dispose(bool) is not run from
        /// here.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
        }

        /// <summary>
        /// Starts all four reloads at once and waits for all of them; the three order loads still
        /// run one after another inside LoadServiceOrders because they share mOrderLock, while the
        /// appointment load does not use that lock.
        /// </summary>
        public async Task ReloadAll()
        {
            await Task.WhenAll(
                ReloadActiveServiceOrders(),
                ReloadServiceOrderAddresses(),
                ReloadAppointments(),
                ReloadSignedOffServiceOrders());
        }

        /// <summary>
        /// Reloads the selected item. To make sure that the lists shows the right status after viewing the detail.
        /// </summary>
        private async Task ReloadSelected()
        {
            // Refetches the tapped active order and updates it in every list; if its
            // ControleVoltooid is now true, the signed-off list is reloaded so the order shows up
            // there.
            if (mSelectedActiveServiceOrder != null)
            {
                ServiceOrder serviceOrder = await mServiceOrderService.GetByIdIncluding(mSelectedActiveServiceOrder.ServiceOrder.Id);
                if (serviceOrder != null)
                {
                    UpdateServiceOrderViewModelsForServiceOrder(serviceOrder);

                    if (serviceOrder.ControleVoltooid != null)
                    {
                        if ((bool)serviceOrder.ControleVoltooid)
                            await ReloadSignedOffServiceOrders();
                    }
                }
            }

            if (mSelectedServiceOrderAddress != null)
            {
                // When nothing was tapped in the active list, the left side is null and the
                // comparison is true, so the refetch runs.
                if (mSelectedActiveServiceOrder?.ServiceOrder.Id != mSelectedServiceOrderAddress.ServiceOrder.Id) // Already updated if the selected object was the same
                {
                    ServiceOrder serviceOrder = await mServiceOrderService.GetByIdIncluding(mSelectedServiceOrderAddress.ServiceOrder.Id);
                    if (serviceOrder != null)
                    {
                        UpdateServiceOrderViewModelsForServiceOrder(serviceOrder);

                        if (serviceOrder.ControleVoltooid != null)
                        {
                            if ((bool)serviceOrder.ControleVoltooid)
                                await ReloadSignedOffServiceOrders();
                        }
                    }
                }

            }

            // Appointment rows can have no service order at all; those are skipped because there
            // is nothing to refetch.
            if (mSelectedAppointment != null && mSelectedAppointment.ServiceOrder != null)
            {
                if (mSelectedActiveServiceOrder?.ServiceOrder.Id != mSelectedAppointment.ServiceOrder.Id) // Already updated if the selected object was the same
                {
                    if (mSelectedServiceOrderAddress?.ServiceOrder.Id != mSelectedAppointment.ServiceOrder.Id) // Already updated if the selected object was the same
                    {
                        ServiceOrder serviceOrder = await mServiceOrderService.GetByIdIncluding(mSelectedAppointment.ServiceOrder.Id);
                        if (serviceOrder != null)
                        {
                            UpdateServiceOrderViewModelsForServiceOrder(serviceOrder);

                            if (serviceOrder.ControleVoltooid != null)
                            {
                                if ((bool)serviceOrder.ControleVoltooid)
                                    await ReloadSignedOffServiceOrders();
                            }
                        }
                    }
                }
            }

            // If a signed-off order is no longer marked as signed off (ControleVoltooid null or
            // false), the other three lists are reloaded one after another so it can reappear
            // there.
            if (mSelectedSignedOffServiceOrder != null)
            {
                ServiceOrder serviceOrder = await mServiceOrderService.GetByIdIncluding(mSelectedSignedOffServiceOrder.ServiceOrder.Id);
                if (serviceOrder != null)
                {
                    UpdateServiceOrderViewModelsForServiceOrder(serviceOrder);

                    if (serviceOrder.ControleVoltooid == null || !(bool)serviceOrder.ControleVoltooid)
                    {
                        await ReloadActiveServiceOrders();
                        await ReloadServiceOrderAddresses();
                        await ReloadAppointments();
                    }
                }
            }

            // The flag comes from the plan-date option of the service order menu, since that page
            // may have changed appointment dates.
            if (mReloadAppointments)
            {
                mReloadAppointments = false;
                await ReloadAppointments();
            }

            // Clearing the selection means a later activation with no new tap refetches nothing.
            mSelectedActiveServiceOrder = null;
            mSelectedServiceOrderAddress = null;
            mSelectedAppointment = null;
            mSelectedSignedOffServiceOrder = null;
        }

        /// <summary>
        /// For the active, address and appointment lists a row matched by id is removed once
        /// ControleVoltooid is true and otherwise refreshed in place; for the signed-off list it is
        /// the reverse. When no row matches, Remove receives null and the collection stays
        /// unchanged.
        /// </summary>
        private void UpdateServiceOrderViewModelsForServiceOrder(ServiceOrder serviceOrder)
        {
            // The null-conditional chain makes rows without a service order or without an id never
            // match, so appointment-only rows are left alone.
            ServiceOrderListItemViewModel serviceOrderAddress = ActiveServiceOrderSource.FirstOrDefault(s => s.ServiceOrder?.Id?.Equals(serviceOrder.Id) == true);
            if (serviceOrder.ControleVoltooid != null)
            {
                if ((bool)serviceOrder.ControleVoltooid)
                    ActiveServiceOrderSource.Remove(serviceOrderAddress);
                else
                    serviceOrderAddress?.UpdateServiceOrder(serviceOrder);
            }
            else
                serviceOrderAddress?.UpdateServiceOrder(serviceOrder);

            serviceOrderAddress = ServiceOrderAddressSource.FirstOrDefault(s => s.ServiceOrder?.Id?.Equals(serviceOrder.Id) == true);
            if (serviceOrder.ControleVoltooid != null)
            {
                if ((bool)serviceOrder.ControleVoltooid)
                    ServiceOrderAddressSource.Remove(serviceOrderAddress);
                else
                    serviceOrderAddress?.UpdateServiceOrder(serviceOrder);
            }
            else
                serviceOrderAddress?.UpdateServiceOrder(serviceOrder);

            serviceOrderAddress = AppointmentSource.FirstOrDefault(s => s.ServiceOrder?.Id?.Equals(serviceOrder.Id) == true);
            if (serviceOrder.ControleVoltooid != null)
            {
                if ((bool)serviceOrder.ControleVoltooid)
                    AppointmentSource.Remove(serviceOrderAddress);
                else
                    serviceOrderAddress?.UpdateServiceOrder(serviceOrder);
            }
            else
                serviceOrderAddress?.UpdateServiceOrder(serviceOrder);

            serviceOrderAddress = SignedOffServiceOrdersSource.FirstOrDefault(s => s.ServiceOrder?.Id?.Equals(serviceOrder.Id) == true);
            // Null ControleVoltooid counts as not signed off here, so such an order is taken out
            // of the signed-off list.
            if (serviceOrder.ControleVoltooid == null || !(bool)serviceOrder.ControleVoltooid)
                SignedOffServiceOrdersSource.Remove(serviceOrderAddress);
            else
                serviceOrderAddress?.UpdateServiceOrder(serviceOrder);
        }

        /// <summary>
        /// Runs the load on the thread pool; the load posts its row changes to the main thread
        /// without waiting, so the loading flag can go back to false slightly before the new rows
        /// appear.
        /// </summary>
        private async Task ReloadActiveServiceOrders()
        {
            IsLoadingActiveServiceOrders = true;
            await Task.Run(async () =>
            {
                await LoadActiveServiceOrders(0, cPageSize);
            });
            IsLoadingActiveServiceOrders = false;
        }

        private async Task ReloadServiceOrderAddresses()
        {
            IsLoadingServiceOrderAddresses = true;
            await Task.Run(async () => { await LoadServiceOrderAddresses(0, cPageSize); });
            IsLoadingServiceOrderAddresses = false;
        }

        private async Task ReloadAppointments()
        {
            IsLoadingAppointments = true;
            // Uses the current appointment window, so a chosen planned period survives a
            // pull-to-refresh of the appointment list.
            await Task.Run(async () => { await LoadAppointments(mActiveFromDate, mActiveToDate); });
            IsLoadingAppointments = false;
        }

        private async Task ReloadSignedOffServiceOrders()
        {
            IsLoadingSignedOffServiceOrders = true;
            await Task.Run(async () => { await LoadSignedOffServiceOrders(0, cPageSize); });
            IsLoadingSignedOffServiceOrders = false;
        }

        #endregion

        #region Events
        /// <summary>
        /// ItemData is cast with as, so a tap on anything other than a row passes null, which
        /// ServiceOrderMenu ignores; the row is still remembered as the selection.
        /// </summary>
        private void ActiveServiceOrderTapped(ItemTappedEventArgs eventArgs)
        {
            ServiceOrderListItemViewModel selectedSO = eventArgs.ItemData as ServiceOrderListItemViewModel;
            mSelectedActiveServiceOrder = selectedSO;
            ServiceOrderMenu(selectedSO);
        }

        private void ServiceOrderAddressTapped(ItemTappedEventArgs eventArgs)
        {
            ServiceOrderListItemViewModel selectedSO = eventArgs.ItemData as ServiceOrderListItemViewModel;
            mSelectedServiceOrderAddress = selectedSO;
            ServiceOrderMenu(selectedSO);
        }

        /// <summary>
        /// Appointment taps open PlanMenu instead of ServiceOrderMenu because an appointment row
        /// may have no service order.
        /// </summary>
        public void AppointmentTapped(ItemTappedEventArgs eventArgs)
        {
            ServiceOrderListItemViewModel selectedSO = eventArgs.ItemData as ServiceOrderListItemViewModel;
            mSelectedAppointment = selectedSO;
            PlanMenu(selectedSO);
        }

        private void SignedOffServiceOrderTapped(ItemTappedEventArgs eventArgs)
        {
            ServiceOrderListItemViewModel selectedSO = eventArgs.ItemData as ServiceOrderListItemViewModel;
            mSelectedSignedOffServiceOrder = selectedSO;
            ServiceOrderMenu(selectedSO);
        }
        #endregion
        #region Navigation

        #endregion
        #region Filtering

        /// <summary>
        /// Flushes the FastCell caches resolved from IoC before the base close; the
        /// null-conditional skips this when no cache is registered.
        /// </summary>
        public override Task CloseAsync()
        {
            IoC.Get<IFastCellCache>()?.FlushAllCaches();
            return base.CloseAsync();
        }

        /// <summary>
        /// Debounce: each keystroke cancels the previous pending task and waits one second. It then
        /// reloads only if no newer keystroke came and the query is null, empty or whitespace, e.g.
        /// clearing the box reloads after a second, while typing "abc" waits for SearchCommand.
        /// </summary>
        private void SeachTextChanged(TextChangedEventArgs eventArgs)
        {
            mSearchCancellationTokenSource.Cancel();
            mSearchCancellationTokenSource.Dispose();
            mSearchCancellationTokenSource = new CancellationTokenSource();
            CancellationToken ct = mSearchCancellationTokenSource.Token;
            // Passing the token to Task.Run also prevents the task from starting at all if it is
            // cancelled before it is scheduled.
            Task.Run(async () =>
            {
                await Task.Delay(TimeSpan.FromSeconds(1));
                if (ct.IsCancellationRequested == true 
                    || !string.IsNullOrEmpty(SearchFilterQuery) && !string.IsNullOrWhiteSpace(SearchFilterQuery)) return; 
                
                await SeachFilterChanged();
            }, mSearchCancellationTokenSource.Token);
        }

        /// <summary>
        /// Cancels any pending debounced reload first so a quick search followed by a cleared box
        /// does not reload twice, then refreshes all lists with the current query.
        /// </summary>
        private async Task SeachFilterChanged()
        {
            mSearchCancellationTokenSource.Cancel();
            mSearchCancellationTokenSource.Dispose();
            mSearchCancellationTokenSource = new CancellationTokenSource();

            await FiltersChanged();
        }

        /// <summary>
        /// Resets the extra filter, the planned-period filter and the date window; with an empty
        /// query the lists are reloaded at once, otherwise only SearchFilterQuery is emptied and no
        /// reload is started here.
        /// </summary>
        private void ClearFilters()
        {
            mServiceOrderFilter = null;
            mPlannedPeriodFilter = null;
            mActiveFromDate = mDefaultFromDate;
            mActiveToDate = mDefaultToDate;
            if (string.IsNullOrWhiteSpace(SearchFilterQuery))
                _ = ReloadAll();
            else
                SearchFilterQuery = string.Empty;
        }

        /// <summary>
        /// Offers the distinct visit places of the relations loaded in InitAsync, sorted by text;
        /// an empty choice or the cancel text leaves the filters as they were.
        /// </summary>
        private async Task FilterByLocation()
        {
            string filter = await UserDialogs.ActionSheetAsync(AppResources.Filter_By_Location_Label, AppResources.CANCEL, string.Empty, null, (mAvailableRelations ?? new List<Relatie>()).Select(relation => relation.Bezoekplaats).Distinct().OrderBy(x => x).ToArray());
            if (string.IsNullOrWhiteSpace(filter) || filter == AppResources.CANCEL)
                return;
            // The condition compares Relatie.Bezoekplaats by exact string equality with the chosen
            // text and replaces any previous extra filter.
            mServiceOrderFilter = serviceOrder => serviceOrder.Relatie.Bezoekplaats == filter;
            await FiltersChanged();
        }

        /// <summary>
        /// Collects the TypeBon of every service order as strings and offers only the ticket types
        /// whose KenmerkId formats to one of those strings; if no order exists the menu is not
        /// shown at all.
        /// </summary>
        private async Task FilterByTicketType()
        {
            List<string> ticketTypes = await mServiceOrderService.SelectAsync(c => c.TypeBon.ToString());
            if (ticketTypes.Count == 0)
                return;
            var typeTickets = (mAvailableTicketTypes ?? new List<StamtabelKeuringsObjectKenmerk>()).Where(ticketType => ticketTypes.Contains($"{ticketType.KenmerkId}")).Select(
                        ticketType => Globals.UseThirdLanguage == false
                                      ? ticketType.Omschrijving
                                      : ticketType.ThirdLanguageDescription).ToList();

            string filter = await UserDialogs.ActionSheetAsync(AppResources.FilterByTypeOrderLabel, AppResources.CANCEL, string.Empty, null, typeTickets.ToArray());
            if (string.IsNullOrWhiteSpace(filter) || filter == AppResources.CANCEL)
                return;
            mServiceOrderFilter = serviceOrder =>
                                  Globals.UseThirdLanguage == false
                                  ? serviceOrder.TicketType.Omschrijving == filter
                                  : serviceOrder.TicketType.ThirdLanguageDescription == filter;
            await FiltersChanged();
        }

        /// <summary>
        /// Offers the active Keuzelijst entries of group 1009 in the current language and maps the
        /// picked text back to the first entry with that text.
        /// </summary>
        private async Task FilterByTypeCustomer()
        {
            List<Keuzelijst> typeCustomers = await mKeuzelijstService
                                                   .GetAllAsync(c => c.NietActief == false && c.GroepId == 1009);

            string filter = await UserDialogs.ActionSheetAsync(AppResources.FilterByTypeCustomer, AppResources.CANCEL, string.Empty, null, typeCustomers
                              .Select(q => Globals.UseThirdLanguage == false
                                           ? q.Omschrijving
                                           : q.ThirdLanguageDescription).ToArray());
            if (string.IsNullOrWhiteSpace(filter) || filter == AppResources.CANCEL)
                return;

            Keuzelijst item = typeCustomers.FirstOrDefault(q => Globals.UseThirdLanguage == false
                                                                ? q.Omschrijving == filter
                                                                : q.ThirdLanguageDescription == filter);

            if (item == null)
                return;

            // Filters on the relation's KlantType against the entry's LijstId, replacing any
            // previous extra filter.
            mServiceOrderFilter = serviceOrder => serviceOrder.Relatie.KlantType == item.LijstId;
            await FiltersChanged();
        }

        /// <summary>
        /// Sets the appointment window from the choice and reloads the appointments and the active
        /// list only. Worked examples with today as D: "Vandaag" gives D 00:00 to D+1 00:00;
        /// "Komende 5 dagen" gives D to D+6; in March, "Huidige maand" gives 1 March 00:00 to 31
        /// March 23:59:59.
        /// </summary>
        private async Task FilterByPlannedPeriod()
        {
            string filter = await UserDialogs.ActionSheetAsync("Planperiode - filter", AppResources.CANCEL, string.Empty, null, new string[]
                                                               {
                                                                   "Alles",
                                                                   "Standaard",
                                                                   "Vandaag",
                                                                   "Morgen",
                                                                   "Komende 5 dagen",
                                                                   "Meer dan 5 dagen",
                                                                   "Verleden",
                                                                   "Vorige maand",
                                                                   "Huidige maand",
                                                                   "Volgende maand"
                                                               });

            if (string.IsNullOrWhiteSpace(filter) || filter == AppResources.CANCEL)
                return;

            // "Alles" has no case and falls to default, which clears both bounds so no date limit
            // is applied to appointments or the active list.
            switch (filter)
            {
                case "Standaard":
                    mActiveFromDate = mDefaultFromDate;
                    mActiveToDate = mDefaultToDate;
                    break;
                case "Vandaag":
                    mActiveFromDate = DateTime.Now.Date;
                    mActiveToDate = DateTime.Now.Date.AddDays(1);
                    break;
                case "Morgen":
                    mActiveFromDate = DateTime.Now.Date.AddDays(1);
                    mActiveToDate = DateTime.Now.Date.AddDays(2);
                    break;
                case "Komende 5 dagen":
                    mActiveFromDate = DateTime.Now.Date;
                    mActiveToDate = DateTime.Now.Date.AddDays(6);
                    break;
                case "Meer dan 5 dagen":
                    mActiveFromDate = DateTime.Now.Date.AddDays(6);
                    mActiveToDate = DateTime.Now.Date.AddDays(16);
                    break;
                case "Verleden":
                    mActiveFromDate = DateTime.Now.Date.AddDays(-5);
                    mActiveToDate = DateTime.Now.Date;
                    break;
                case "Vorige maand":
                    mActiveFromDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1).AddMonths(-1);
                    // The month end is the next month's first day minus one second, e.g. for
                    // February of a leap year 29 February 23:59:59.
                    mActiveToDate = mActiveFromDate.Value.AddMonths(1).AddSeconds(-1);
                    break;
                case "Huidige maand":
                    mActiveFromDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);
                    mActiveToDate = mActiveFromDate.Value.AddMonths(1).AddSeconds(-1);
                    break;
                case "Volgende maand":
                    mActiveFromDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1).AddMonths(1);
                    mActiveToDate = mActiveFromDate.Value.AddMonths(1).AddSeconds(-1);
                    break;
                default:
                    mActiveFromDate =null;
                    mActiveToDate = null;
                    break;
            }

            await LoadAppointments(mActiveFromDate, mActiveToDate);

            // Without a date window the filter only requires unprocessed orders with
            // ControleVoltooid not true, so null counts as not signed off.
            Expression<Func<ServiceOrder, bool>> serviceOrdersFilter = (q => q.Verwerkt == false
                                                                             && q.ControleVoltooid != true);
            if (mActiveFromDate.HasValue)
            {
                // The expression reads the mActiveFromDate and mActiveToDate fields rather than
                // copies, so it uses whatever window is set at the moment the query runs.
                serviceOrdersFilter =  (q => q.Verwerkt == false
                                            && q.ControleVoltooid != true
                                            && q.Planmaand >= mActiveFromDate
                                            && q.Planmaand <= mActiveToDate);
            }


            // The period filter is kept, so a later search, sort, refresh or load more keeps it.
            mPlannedPeriodFilter = serviceOrdersFilter;
            await LoadActiveServiceOrders(0, cPageSize, false, serviceOrdersFilter);
        }

        /// <summary>
        /// Raises all four loading flags, then loads the lists one after another in a fixed order
        /// and clears the flags at the end; the active list picks up mPlannedPeriodFilter through
        /// the fallback in LoadActiveServiceOrders.
        /// </summary>
        private async Task FiltersChanged()
        {
            IsLoadingActiveServiceOrders = true;
            IsLoadingServiceOrderAddresses = true;
            IsLoadingAppointments = true;
            IsLoadingSignedOffServiceOrders = true;

            await LoadActiveServiceOrders(0, cPageSize);
            await LoadServiceOrderAddresses(0, cPageSize);
            await LoadAppointments(mActiveFromDate, mActiveToDate).ConfigureAwait(false);
            await LoadSignedOffServiceOrders(0, cPageSize);

            IsLoadingActiveServiceOrders = false;
            IsLoadingServiceOrderAddresses = false;
            IsLoadingAppointments = false;
            IsLoadingSignedOffServiceOrders = false;
        }
        #endregion
        #region Menus

        /// <summary>
        /// Stores the option text and the ascending flag, updates the icons and reloads all lists.
        /// For None the flag is null, which LoadServiceOrders cannot parse as a bool, so it falls
        /// back to ascending.
        /// </summary>
        private async Task ChangeSortOrder(string sortType, bool? ascending = null)
        {
            DetermineSortOrder(sortType);
            // Both preference keys are resource strings, so the same key as in the constructor is
            // used to read the choice back.
            Preferences.Set(AppResources.SortMenu.Replace(" ", "_"), sortType);
            Preferences.Set(AppResources.AscendingLabel, ascending?.ToString());
            foreach (ActionSheetOption actionSheetOption in mSortConfiguration.Options)
            {
                actionSheetOption.ItemIcon = actionSheetOption.Text == sortType
                                                 ? "fas-arrow-right"
                                                 : null;
            }
            await FiltersChanged();
        }

        /// <summary>
        /// Loads every entry whose ParentId has a value equal to the fixed Guid in the query;
        /// FilterByTicketType offers names only from this list.
        /// </summary>
        private async Task LoadAvailableTicketTypes()
        {
            mAvailableTicketTypes =
                await mStamtabelKeuringsObjectKenmerkService.GetAllAsync(stamtabelKeuringsObjectKenmerk =>
                                                                             stamtabelKeuringsObjectKenmerk.ParentId
                                                                                                           .HasValue &&
                                                                             stamtabelKeuringsObjectKenmerk.ParentId
                                                                                                           .Value
                                                                                                           .CompareTo(new
                                                                                                                         Guid(
                                                                                                                          "37A9DE0E-C7CD-DD11-83AA-0013216BF032")) ==
                                                                             0);
        }

        /// <summary>
        /// Only relations with at least one service order are kept, so the location menu lists only
        /// places that can match an order.
        /// </summary>
        private async Task LoadAvailableRelations()
        {
            List<Relatie> relations = await mRelationService.GetAllAsync(relation => relation.ServiceOrders.Count > 0);
            mAvailableRelations = relations;
        }

        /// <summary>
        /// Sets StateManager's current order and relation before any option runs so the shared
        /// navigation commands act on this row; the relation comes from the row's Relatie, else
        /// from the order's RelatieId.
        /// </summary>
        private void PlanMenu(ServiceOrderListItemViewModel pi)
        {
            if (mMenuLock)
            {
                return;
            }
            if (pi == null)
            {
                return;
            }
            mMenuLock = true;
            StateManager.CurrentServiceOrder = pi.ServiceOrder?.ServiceOrderId;
            StateManager.CurrentRelatie = pi.Relatie?.RelatieId ?? pi.ServiceOrder?.RelatieId;

            string sMenuTitel = ": " + pi.Afspraak?.DatumVan?.ToShortDateString() + " " + pi.Afspraak?.DatumVan?.ToShortTimeString();
            if (string.IsNullOrWhiteSpace(sMenuTitel))
            {
                sMenuTitel = ": 'Geen' ";
            }

            string infoLabel = string.Empty;
            // Service-order appointments are titled with order number and relation name, other
            // appointments with activity description and remark.
            if (pi.IsServiceOrderAfspraak)
            {
                infoLabel = pi.ServiceOrder?.Nummer + ": " + pi.Relatie?.Naam;
            }
            else
            {
                infoLabel = pi.Afspraak?.Activity?.Omschrijving + " : " + pi.Afspraak?.Opmerking;
            }

            // Rows that are not service-order appointments, or that lack an order, skip the sheet
            // and open the calendar editor directly when the AfspraakId is not Guid.Empty, then
            // release the lock at once.
            if (!pi.IsServiceOrderAfspraak || pi.ServiceOrder == null)
            {
                if (pi.Afspraak?.AfspraakId != Guid.Empty)
                {
                    _ = Navigator.For<AddCalendarItemViewModel>()
                        .WithParam(x => x.GekoppeldAanServiceOrder, false)
                        .WithParam(x => x.CurrentAfspraak, pi.Afspraak)
                        .WithParam(x => x.InfoLabel, infoLabel)
                        .Navigate();
                }

                mMenuLock = false;
                return;
            }

            List<CustomActionSheetOption> options = new List<CustomActionSheetOption>
            {
                new CustomActionSheetOption(AppResources.DetailLabel, ReactiveCommand.CreateFromTask(() => OpenDetail(pi.ServiceOrder)),
                                            "fas-wrench"),
                new CustomActionSheetOption(AppResources.CountLabel, NavigateToServiceOrderCountCommand,
                                            "fas-chart-bar"),
                new CustomActionSheetOption(AppResources.EmailRapportage, NavigateToSendEmailCommand, "far-envelope"),
                new CustomActionSheetOption(AppResources.NAVIGATE_TO, new AsyncCommand(OpenNavigation), "fas-car"),
                new CustomActionSheetOption(AppResources.ContactLabel, NavigateToContactInfoCommand, "fas-users"),
                new CustomActionSheetOption(AppResources.CALL_CONTACT, new AsyncCommand(OpenCallContactList),
                                            "fas-phone"),
            };

            // The plan-date option is added only for a real appointment id, so orders without a
            // planned appointment show six options.
            if (pi.Afspraak?.AfspraakId != null && pi.Afspraak?.AfspraakId != Guid.Empty)
            {
                options.Add(new CustomActionSheetOption($"{AppResources.PlanDateLabel}{sMenuTitel}", new Command(() =>
                {
                    _ = Navigator.For<AddCalendarItemViewModel>()
                        .WithParam(x => x.GekoppeldAanServiceOrder, true)
                        .WithParam(x => x.CurrentAfspraak, pi.Afspraak)
                        .WithParam(x => x.InfoLabel, infoLabel)
                        .Navigate();
                }), "fas-calendar-alt"));
            }


            // OnCancel also clears the StateManager selection because no option will use it; OnAny
            // only releases the lock.
            UserDialogs.ActionSheet(new TALNOFENActionSheetConfig
            {
                Title = infoLabel,
                Options = options,
                OnCancel = new Command(() =>
                {
                    StateManager.CurrentServiceOrder = null;
                    StateManager.CurrentRelatie = null;
                    mMenuLock = false;
                }),
                OnAny = new Command(() =>
                {
                    mMenuLock = false;
                })
            });
        }

        /// <summary>
        /// Ignores taps while a sheet is open and rows without a service order; otherwise builds a
        /// fresh sheet for this order and shows it.
        /// </summary>
        private void ServiceOrderMenu(ServiceOrderListItemViewModel selectedSo)
        {
            if (mMenuLock)
            {
                return;
            }

            if (selectedSo?.ServiceOrder == null)
            {
                return;
            }

            mMenuLock = true;

            // The title shows the order number and the relation name; a missing relation leaves
            // just the number and separator.
            string infoLabel = selectedSo.ServiceOrder.Nummer + ": " + selectedSo?.ServiceOrder.Relatie?.Naam;
            // The date text is blank when the row has no appointment start, since both conversions
            // then yield null.
            string sMenuTitel = " " + selectedSo.Afspraak?.DatumVan?.ToShortDateString() + " " + selectedSo.Afspraak?.DatumVan?.ToShortTimeString();
            if (string.IsNullOrWhiteSpace(sMenuTitel))
            {
                sMenuTitel = ": '" + (Globals.UseThirdLanguage == false? AppResources.None : AppResources.No) + "' ";
            }

            // The plan-date option object is reused across taps. Each later tap swaps its text and
            // command for the new order. Both commands set mReloadAppointments.
            if (mMenuActionSheetOptionAfspraak == null) {
                mMenuActionSheetOptionAfspraak = new CustomActionSheetOption($"{AppResources.PlanDateLabel}{sMenuTitel}",
                                                new Command(() =>
                                                {
                                                    mReloadAppointments = true;
                                                    _ = Navigator.For<AddCalendarItemViewModel>()
                                                        .WithParam(x => x.CurrentAfspraak, selectedSo.Afspraak)
                                                        .WithParam(x => x.GekoppeldAanServiceOrder, true)
                                                        .WithParam(x => x.InfoLabel, infoLabel)
                                                        .Navigate();
                                                }), "fas-calendar-alt" );
            }
            else
            {
                // Replaces the command so its lambda captures this call's selectedSo and infoLabel
                // instead of those of the earlier tap.
                mMenuActionSheetOptionAfspraak.Text = $"{AppResources.PlanDateLabel}{sMenuTitel}";
                mMenuActionSheetOptionAfspraak.Command=new Command(() =>
                {
                    mReloadAppointments = true;
                    _ = Navigator.For<AddCalendarItemViewModel>()
                        .WithParam(x => x.CurrentAfspraak, selectedSo.Afspraak)
                        .WithParam(x => x.GekoppeldAanServiceOrder, true)
                        .WithParam(x => x.InfoLabel, infoLabel)
                        .Navigate();
                });
            }

            // Prefers the relation id of the loaded Relatie over the order's own RelatieId.
            StateManager.CurrentServiceOrder = selectedSo.ServiceOrder?.ServiceOrderId;
            StateManager.CurrentRelatie = selectedSo.ServiceOrder?.Relatie?.RelatieId ?? selectedSo.ServiceOrder?.RelatieId;


            // A new sheet is built on each tap, but the reused plan-date option object is placed
            // in it last.
            mMenuActionSheet = new TALNOFENActionSheetConfig
            {
                Options = new List<CustomActionSheetOption>
                {
                    new CustomActionSheetOption(AppResources.DetailLabel, ReactiveCommand.CreateFromTask(() => OpenDetail(selectedSo.ServiceOrder)),
                                                "fas-wrench"),
                    new CustomActionSheetOption(AppResources.ContactLabel, NavigateToContactInfoCommand,
                                                "fas-users"),
                    new CustomActionSheetOption(AppResources.CountLabel, NavigateToServiceOrderCountCommand,
                                                "fas-chart-bar"),
                    new CustomActionSheetOption(AppResources.EmailRapportage, NavigateToSendEmailCommand,
                                                "far-envelope"),
                    new CustomActionSheetOption(AppResources.NAVIGATE_TO, new AsyncCommand(OpenNavigation), "fas-car"),
                    new CustomActionSheetOption(AppResources.CALL_CONTACT, new AsyncCommand(OpenCallContactList), "fas-phone"),
                    mMenuActionSheetOptionAfspraak,
                },
                OnCancel = new Command(() =>
                {
                    StateManager.CurrentServiceOrder = null;
                    StateManager.CurrentRelatie = null;
                    mMenuLock = false;
                }),
                OnAny = new Command(() =>
                {
                    mMenuLock = false;
                })
            };


            // The second-mechanic entry is added only when the order has a TweedeMonteurId.
            CustomActionSheetOption secondMechanicMenu = mMenuActionSheet.Options.FirstOrDefault(x => x.Text == AppResources.ShowSecondMechanicMenuTitle);
            if (mMenuActionSheet != null &&
                selectedSo.ServiceOrder != null && 
                (selectedSo.ServiceOrder.TweedeMonteurId != null))
            {
                if (secondMechanicMenu == null)
                {
                    mMenuActionSheet.Options.Add(new CustomActionSheetOption(AppResources.ShowSecondMechanicMenuTitle, ReactiveCommand.CreateFromTask(() => ShowSecondMechanicInfo(selectedSo)), "fas-people-carry"));
                }
            }
            else
            if (secondMechanicMenu != null)
            {
                mMenuActionSheet.Options.Remove(secondMechanicMenu);
            }

            // The title is set just before showing so it always names the order of this tap.
            mMenuActionSheet.Title = infoLabel;
            UserDialogs.ActionSheet(mMenuActionSheet);
        }

        /// <summary>
        /// Fetches the employee list online and shows the name of the mechanic the current user
        /// travels with: if the current serviceman is the order's TweedeMonteurId, the
        /// StandaardMonteurId is shown, otherwise the TweedeMonteurId.
        /// </summary>
        private async Task ShowSecondMechanicInfo(ServiceOrderListItemViewModel selectedSo)
        {
            if (selectedSo == null)
                return;

            await GetAllEmployees();

            if (EmployeeList is null || !EmployeeList.Any())
                return;

            Guid secondEngineerId = Guid.Empty;
            // With no current serviceman the id stays Guid.Empty, so only an employee whose
            // MedewerkerId is Guid.Empty would be found.
            if (CurrentServiceman != null)
            {
                if (selectedSo.ServiceOrder.TweedeMonteurId == CurrentServiceman.MedewerkerId)
                    secondEngineerId = (Guid)selectedSo.ServiceOrder.StandaardMonteurId;
                else
                    secondEngineerId = (Guid)selectedSo.ServiceOrder.TweedeMonteurId;
            }

            // When no employee matches, no message is shown.
            Medewerker employee = EmployeeList.FirstOrDefault(x => x.MedewerkerId == secondEngineerId);
            if (employee != null)
            {
                await UserDialogs.AlertAsync(AppResources.TravellingWithSecondMechanicMessage + ":  \n" + employee.VolledigeNaam);
            }
        }

        /// <summary>
        /// Needs internet access; without it an alert is shown and the list is left as it was.
        /// Fetched employees are appended, so repeated calls add the same people again and the
        /// lookup takes the first match.
        /// </summary>
        private async Task GetAllEmployees()
        {
            if (Connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                await UserDialogs.AlertAsync(AppResources.ConnectionUnavailable);
                return;
            }

            try
            {
                var employees = await mEmployeeService.GetEmployeesFromApi();
                foreach (var employee in employees)
                    EmployeeList.Add(employee);
                return;
            }
            catch (UnauthorizedAccessException unauth)
            {
                Logger.Error(unauth);
                await UserDialogs.AlertAsync(AppResources.TokenExpired);
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                await UserDialogs.AlertAsync(AppResources.FailedFetchEmployees);
            }
        }

        #endregion
        #region Pagination
        /// <summary>
        /// Before the first load the total is 0, so load-more is not offered; it is offered only
        /// while fewer rows are shown than the query reported.
        /// </summary>
        private bool CanLoadMoreActiveServiceOrders(object obj)
        {
            if (ActiveServiceOrderSource.Count >= mActiveServiceOrderTotalCount)
                return false;
            return true;
        }

        private bool CanLoadMoreServiceOrderAddresses(object obj)
        {
            if (ServiceOrderAddressSource.Count >= mServiceOrderAddressTotalCount)
                return false;
            return true;
        }

        private bool CanLoadMoreSignedOffServiceOrders(object obj)
        {
            if (SignedOffServiceOrdersSource.Count >= mSignedOffServiceOrderTotalCount)
                return false;
            return true;
        }

        /// <summary>
        /// Skip is the number of rows already shown and take is cut to the remainder on the last
        /// page, e.g. 45 of 50 shown gives take 5; an empty total returns at once.
        /// </summary>
        private async Task LoadMoreActiveServiceOrders()
        {
            if (!mIsInitialized || mActiveServiceOrderTotalCount == 0)
                return;
            IsLoadingMoreActiveServiceOrders = true;
            int skip = ActiveServiceOrderSource.Count;
            int take = skip + cPageSize >= mActiveServiceOrderTotalCount ? mActiveServiceOrderTotalCount - skip : cPageSize;
            await LoadActiveServiceOrders(skip, take, true);
            IsLoadingMoreActiveServiceOrders = false;
        }

        private async Task LoadMoreServiceOrderAddresses()
        {
            if (!mIsInitialized || mServiceOrderAddressTotalCount == 0)
                return;
            IsLoadingMoreServiceOrderAddresses = true;
            int skip = ServiceOrderAddressSource.Count;
            int take = skip + cPageSize >= mServiceOrderAddressTotalCount ? mServiceOrderAddressTotalCount - skip : cPageSize;
            await LoadServiceOrderAddresses(skip, take, true);
            IsLoadingMoreServiceOrderAddresses = false;
        }

        private async Task LoadMoreSignedOffServiceOrders()
        {
            if (!mIsInitialized || mSignedOffServiceOrderTotalCount == 0)
                return;
            IsLoadingMoreSignedOffServiceOrders = true;
            int skip = SignedOffServiceOrdersSource.Count;
            int take = skip + cPageSize >= mSignedOffServiceOrderTotalCount ? mSignedOffServiceOrderTotalCount - skip : cPageSize;
            await LoadSignedOffServiceOrders(skip, take, true);
            IsLoadingMoreSignedOffServiceOrders = false;
        }

        /// <summary>
        /// Filter precedence: an explicit filter from FilterByPlannedPeriod, else the stored
        /// planned-period filter, else the default below. The list's own order key Planmaand comes
        /// after any shared sort key.
        /// </summary>
        private async Task LoadActiveServiceOrders(
            int skip,
            int take,
            bool isLoadMore = false,
            Expression<Func<ServiceOrder, bool>> filter = null)
        {
            // By default, active means not processed and not signed off, where a null sign-off
            // counts as not signed off; a chosen planned period adds its range.
            Expression<Func<ServiceOrder, bool>> serviceOrderFilter = filter ?? mPlannedPeriodFilter ?? (serviceOrder =>
                                                                          serviceOrder.Verwerkt == false
                                                                          && (serviceOrder.ControleVoltooid == false || serviceOrder.ControleVoltooid == null));

            (int totalCount, List<ServiceOrderListItemViewModel> serviceOrders) = await LoadServiceOrders(serviceOrderFilter, new List<Expression<Func<ServiceOrder, object>>>() 
                                                                                                         {
                                                                                                             serviceOrder => serviceOrder.Planmaand
                                                                                                         }, skip, take);
            // Resetting the total before posting the update makes CanLoadMoreActiveServiceOrders
            // return false until the new total lands on the main thread.
            mActiveServiceOrderTotalCount = 0;
            // The bound collection is changed on the main thread; a reload clears it first, while
            // load-more appends after the rows already shown.
            MainThread.BeginInvokeOnMainThread(() =>
            {
                if (isLoadMore == false)
                    ActiveServiceOrderSource.Clear();
                serviceOrders.ForEach(serviceOrderAddress => ActiveServiceOrderSource.Add(serviceOrderAddress));
                mActiveServiceOrderTotalCount = totalCount;
            });
        }

        /// <summary>
        /// This list uses a fixed filter and ignores the planned-period filter; rows are ordered by
        /// visit place after any shared sort key.
        /// </summary>
        private async Task LoadServiceOrderAddresses(int skip, int take, bool isLoadMore = false)
        {
            Expression<Func<ServiceOrder, bool>> serviceOrderFilter =
                (serviceOrder => serviceOrder.Verwerkt == false && serviceOrder.ControleVoltooid != true);

            (int totalCount, List<ServiceOrderListItemViewModel> serviceOrders) = await LoadServiceOrders(serviceOrderFilter, new List<Expression<Func<ServiceOrder, object>>>()
                                                                                                         {
                                                                                                             serviceOrder => serviceOrder.Relatie.Bezoekplaats
                                                                                                         }, skip, take);
            mServiceOrderAddressTotalCount = 0;
            MainThread.BeginInvokeOnMainThread(() =>
            {
                if (isLoadMore == false)
                    ServiceOrderAddressSource.Clear();
                serviceOrders.ForEach(serviceOrderAddress => ServiceOrderAddressSource.Add(serviceOrderAddress));
                mServiceOrderAddressTotalCount = totalCount;
            });
        }

        /// <summary>
        /// Loads every appointment and always replaces the whole collection, so it has no paging.
        /// An appointment without a service order is kept only if it starts today or later and ends
        /// before now plus 21 days; ones linked to an order with ControleVoltooid true are dropped.
        /// </summary>
        private async Task LoadAppointments(DateTime? fromDate = null, DateTime? toDate = null)
        {
            try
            {
                var appointments = await mAppointmentService.GetAllInstances();
                List<ServiceOrderListItemViewModel> appointmentToShow = new List<ServiceOrderListItemViewModel>();
                foreach (Afspraak afspraak in appointments)
                {
                    if (!afspraak.ServiceOrderId.HasValue &&
                        (!afspraak.DatumVan.HasValue || afspraak.DatumVan.Value < DateTime.Now.Date || !afspraak.DatumTot.HasValue || afspraak.DatumTot.Value >= DateTime.Now.AddDays(21)))
                        continue;

                    if (afspraak.ServiceOrder != null && afspraak.ServiceOrder.ControleVoltooid == true)
                        continue;

                    // Lifted comparisons are false when DatumVan is null, so an order-linked
                    // appointment without a start date passes the window checks.
                    if (fromDate.HasValue && afspraak.DatumVan < fromDate)
                        continue;
                    if (toDate.HasValue && afspraak.DatumVan > toDate)
                        continue;

                    // Appointment rows get an inspection object count of 0, since no count query
                    // is made for them.
                    appointmentToShow.Add(new ServiceOrderListItemViewModel(afspraak, 0));
                }

                MainThread.BeginInvokeOnMainThread(() =>
                {
                    AppointmentSource.Clear();
                    foreach (ServiceOrderListItemViewModel appToShow in appointmentToShow)
                    {
                        AppointmentSource.Add(appToShow);
                    }
                });
            }
            catch(Exception ex)
            {
                Logger.WriteDebug("Something went wrong reloading the serviceorders and appointments");
                Logger.WriteError(ex);
                UserDialogs.Alert(AppResources.FailedToLoadAppointments);
            }
            
        }

        /// <summary>
        /// Lists unprocessed orders with ControleVoltooid true, ordered by Nummer after any shared
        /// sort key.
        /// </summary>
        private async Task LoadSignedOffServiceOrders(int skip, int take, bool isLoadMore = false)
        {
            Expression<Func<ServiceOrder, bool>> serviceOrderFilter =
                (serviceOrder => serviceOrder.Verwerkt == false && serviceOrder.ControleVoltooid == true);

            (int totalCount, List<ServiceOrderListItemViewModel> serviceOrders) = await LoadServiceOrders(serviceOrderFilter, new List<Expression<Func<ServiceOrder, object>>>()
                                                                                                         {
                                                                                                             serviceOrder => serviceOrder.Nummer
                                                                                                         }, skip, take);
            mSignedOffServiceOrderTotalCount = 0;
            MainThread.BeginInvokeOnMainThread(() =>
            {
                if (isLoadMore == false)
                    SignedOffServiceOrdersSource.Clear();
                serviceOrders.ForEach(serviceOrderAddress => SignedOffServiceOrdersSource.Add(serviceOrderAddress));
                mSignedOffServiceOrderTotalCount = totalCount;
            });
        }

        /// <summary>
        /// Inside mOrderLock it builds the filters, reads the ascending flag with a default of
        /// true, puts the shared sort key first, queries one page and attaches inspection object
        /// counts. On any error it alerts and returns a total of 0 and no rows, so a reload empties
        /// the list.
        /// </summary>
        private async Task<(int totalCount, List<ServiceOrderListItemViewModel> serviceOrders)> LoadServiceOrders(Expression<Func<ServiceOrder, bool>> serviceOrderFilter, List<Expression<Func<ServiceOrder, object>>> order, int skip, int take)
        {
            Task<(int, List<ServiceOrderListItemViewModel>)> load = mOrderLock.ExecuteLocked(async () =>
            {
                try
                {
                    List<Expression<Func<ServiceOrder, bool>>> filters = new List<Expression<Func<ServiceOrder, bool>>> { serviceOrderFilter };
                    if (bool.TryParse(Preferences.Get(AppResources.AscendingLabel, "true"), out bool ascending) == false)
                        ascending = true;
                    // Each caller passes a newly built order list, so inserting here does not add
                    // keys again on later calls.
                    if (mServiceOrderSortOrder != null)
                        order.Insert(0,mServiceOrderSortOrder);
                    if (mServiceOrderFilter != null)
                        filters.Add(mServiceOrderFilter);
                    QueryResult<ServiceOrder> queryResult = null;

                    // An empty or null query uses the overload without search text; a
                    // whitespace-only query still goes to the search overload.
                    if (string.IsNullOrEmpty(mSearchFilterQuery))
                    {
                        queryResult =
                          await mServiceOrderService.GetFilterdServiceOrders(order, ascending, skip, take,
                                                                                filters.ToArray());
                    }
                    else
                    {
                        queryResult =
                          await mServiceOrderService.GetFilterdServiceOrders(mSearchFilterQuery, order, ascending, skip, take,
                                                                                filters.ToArray());
                    }
                    
                    List<ServiceOrder> serviceOrders = queryResult?.Result ?? new List<ServiceOrder>();
        
                    // Counts are fetched for the page's ServiceOrderIds only and matched by
                    // comparing the returned Id text, ignoring case, with
                    // ServiceOrderId.ToString(); an order without a match gets 0.
                    List<UnitsPerServiceOrder> inspectionObjectCounts = await mServiceOrderService.GetAmountOfInspectionObjectsForServiceOrders(serviceOrders.Select(x => x.ServiceOrderId).ToList());

                    List<ServiceOrderListItemViewModel> serviceOrdersVm = serviceOrders.Select(serviceOrder =>
                                                                                                   new ServiceOrderListItemViewModel
                                                                                                   (serviceOrder,
                                                                                                       inspectionObjectCounts
                                                                                                           .FirstOrDefault(inspectionCount =>
                                                                                                                               inspectionCount.Id.Equals(serviceOrder.ServiceOrderId.ToString(), StringComparison.InvariantCultureIgnoreCase))
                                                                                                           ?.Count ?? 0)).ToList();

                    return (queryResult?.TotalCount ?? 0, serviceOrdersVm);
                }
                catch (Exception e)
                {
                    Logger.WriteDebug("Something went wrong reloading the serviceorders and appointments");
                    Logger.WriteError(e);
                    UserDialogs.Alert(AppResources.FailedToLoadServiceOrders);
                    return (0, new List<ServiceOrderListItemViewModel>());
                }
            });

            return await load;
        }

        /// <summary>
        /// Maps a stored option text back to a sort expression by searching for each label in turn,
        /// so when several labels occur in the text the last matching check wins; a text matching
        /// no label leaves the previous expression in place.
        /// </summary>
        private void DetermineSortOrder(string sortType)
        {
            if (sortType == AppResources.None)
            {
                mServiceOrderSortOrder = null;
            }
            
            if (sortType.Contains(AppResources.NumberLabel))
                mServiceOrderSortOrder = o => o.Nummer;
            if (sortType.Contains(AppResources.PostalCodeLabel))
                mServiceOrderSortOrder = o => o.Relatie.Bezoekpostcode;
            if (sortType.Contains(AppResources.CityLabel))
                mServiceOrderSortOrder = o => o.Relatie.Bezoekplaats;
            if (sortType.Contains(AppResources.TicketType))
                mServiceOrderSortOrder = o => o.TicketType.Omschrijving;
            if (sortType.Contains(AppResources.DateLabel))
                mServiceOrderSortOrder = o => o.AanmaakDatum;
            if (sortType.Contains(AppResources.PlanDateLabel))
                mServiceOrderSortOrder = o => o.Planmaand;
        }

        #endregion
    }
}

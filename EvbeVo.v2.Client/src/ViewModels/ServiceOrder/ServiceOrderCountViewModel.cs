/*
 * Builds the service order summary screen by loading several count lists for the current service
 * order and relation into bound observable collections, each with its own loading flag. Activation
 * clears the lists, starts LoadAsync without waiting for it, and LoadAsync fills the sections one
 * after another on background tasks while flipping the loading flags on the main thread. All
 * service calls share one cancellation token source: deactivation cancels it while a load is still
 * running, and the next activation replaces it. A toggle command swaps the catalogue prices of the
 * used material and part request rows for price agreements fetched from an API, and pressing it
 * again reloads the whole screen. ChangeColumnColors and PriceAgreementColor mark the price column
 * while agreement prices are shown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using EvbeVo.v2.Client.BusinessLogic;
using EvbeVo.v2.Client.Controls;
using EvbeVo.v2.Client.Domain.Entities;
using EvbeVo.v2.Client.Domain.Services.Helpers;
using EvbeVo.v2.Client.Domain.Services.Interfaces;
using EvbeVo.v2.Client.Extensions.Collections;
using EvbeVo.v2.Client.Extensions.Helper;
using EvbeVo.v2.Client.Localization;
using EvbeVo.v2.Shared.Common.Models;
using Caliburn.Micro;
using Syncfusion.SfDataGrid.XForms;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace EvbeVo.v2.Client.ViewModels.ServiceOrder
{
    /// <summary>
    /// "Servicebonvoorblad"
    /// </summary>
    public class ServiceOrderCountViewModel : CYSANOScreen
    {
        private readonly IServiceOrderService mServiceOrderService;
        private readonly IGenericDataService<Relatie> mRelationService;
        private readonly IInspectionObjectService mInspectionObjectService;
        private readonly IPriceAgreementService mPriceAgreementService;
        private readonly IPdaSettingsService mPdaSettingService;
        public readonly ICustomizationsService CustomizationsService;

        /// <summary>
        /// Relation of the current service order, read once in OnInitializeAsync; it stays null if
        /// that lookup fails or there is no current service order.
        /// </summary>
        private Relatie mCurrentRelatie;
        /// <summary>
        /// Explicit price visibility chosen by the user; while null, ShowPrices follows the
        /// relation's Kontantbetalen value instead.
        /// </summary>
        private bool? mShowPrices = null;
        /// <summary>
        /// True while the price columns hold agreement prices from the API rather than the
        /// catalogue prices from the local load; GetPriceAgreementsFromApi uses it as a toggle.
        /// </summary>
        private bool mShowPriceAgreements;
        private CancellationTokenSource mCancellationTokenSource;
        /// <summary>
        /// Task of the latest LoadAsync run, kept so OnDeactivateAsync can tell whether a load is
        /// still in flight.
        /// </summary>
        private Task mLoadingTask;

        /// <summary>
        /// Each flag drives a busy indicator for one section; LoadAsync sets them through the main
        /// thread because the view binds to them.
        /// </summary>
        private bool mIsLoadingServiceOrderCounts;
        private bool mIsLoadingAdditionalActionsPlanned;
        private bool mIsLoadingUsedMaterialCount;
        private bool mIsLoadingVERVOLG;
        private bool mIsLoadingTIJD;
        private bool mIsLoadingListEhDetailsObjectCount;
        private bool mIsLoadingListPartRequestCountCount;
        private bool mIsLoadingListMaterialSpecificationtCount;
        private Color mPriceAgreementColor;

        private int mCurrentPageIndex;

        /// <summary>
        /// Every dependency is required: a null argument throws an ArgumentException whose message
        /// is the parameter name.
        /// </summary>
        public ServiceOrderCountViewModel(IServiceOrderService serviceOrderService, IGenericDataService<Relatie> relationService, IInspectionObjectService inspectionObjectService, IPriceAgreementService priceAgreementService, IPdaSettingsService pdaSettingService, ICustomizationsService customizationsService)
        {
            mServiceOrderService = serviceOrderService ?? throw new ArgumentException("serviceOrderService");
            mRelationService = relationService ?? throw new ArgumentException("relationService");
            mInspectionObjectService = inspectionObjectService ?? throw new ArgumentException("inspectionObjectService");
            mPriceAgreementService = priceAgreementService ?? throw new ArgumentException("priceAgreementService");
            mPdaSettingService = pdaSettingService ?? throw new ArgumentException("pdaSettingService");
            CustomizationsService = customizationsService ?? throw new ArgumentException("customizationsService");
            // The collections are created once here and only cleared and refilled afterwards, so
            // view bindings to these getter-only properties stay valid across reloads.
            ServiceOrderCounts = new AsyncObservableCollection<ServiceOrderCount>();
            AdditionalActionsPlanned = new AsyncObservableCollection<AdditionalActionCount>();
            AdditionalActionsOverdue = new AsyncObservableCollection<AdditionalActionCount>();
            ListEhDetailsObjectCount = new AsyncObservableCollection<GroupedListViewItems<AdditionalActionDetailsCount>>();
            ListEhOverdueDetailsObjectCount = new AsyncObservableCollection<GroupedListViewItems<AdditionalActionDetailsCount>>();
            ListPartRequestCountCount = new AsyncObservableCollection<PartRequestCount>();
            ListMaterialSpecificationtCount = new AsyncObservableCollection<MaterialSpecificationtCount>();
            UsedMaterialCount = new AsyncObservableCollection<MaterialCount>();
            VERVOLG = new AsyncObservableCollection<FollowupCount>();
            TIJD = new AsyncObservableCollection<TemporaryCount>();
            // One token source is shared by every service call on this screen; a cancelled one is
            // replaced when the screen activates again.
            mCancellationTokenSource = new CancellationTokenSource();
        }

        public override bool AllowSyncForce => true;

        public AsyncObservableCollection<ServiceOrderCount> ServiceOrderCounts { get; }
        public AsyncObservableCollection<AdditionalActionCount> AdditionalActionsPlanned { get; }
        public AsyncObservableCollection<GroupedListViewItems<AdditionalActionDetailsCount>> ListEhDetailsObjectCount { get; }
        public AsyncObservableCollection<AdditionalActionCount> AdditionalActionsOverdue { get; }
        public AsyncObservableCollection<GroupedListViewItems<AdditionalActionDetailsCount>> ListEhOverdueDetailsObjectCount { get; }
        public AsyncObservableCollection<MaterialCount> UsedMaterialCount { get; }
        public AsyncObservableCollection<FollowupCount> VERVOLG { get;}
        public AsyncObservableCollection<TemporaryCount> TIJD { get;}
        public AsyncObservableCollection<PartRequestCount> ListPartRequestCountCount { get; }
        public AsyncObservableCollection<MaterialSpecificationtCount> ListMaterialSpecificationtCount { get;  }

        /// <summary>
        /// A new Command is built on each read. It can run unless the relation pays cash: a missing
        /// relation or a null Kontantbetalen value both allow it.
        /// </summary>
        public ICommand ShowPricesCommand
        {
            get
            {
                return new Command(() =>
                {
                    // Toggles the explicit choice with null read as false, so the first press
                    // always sets true. Example: with mShowPrices null and a relation that does
                    // not pay cash, ShowPrices reads false and the press sets it to true.
                    ShowPrices = !mShowPrices.GetValueOrDefault();
                }, () => (!mCurrentRelatie?.Kontantbetalen) ?? true);
            }
        }

        /// <summary>
        /// Bound to the price agreement button; the first press loads agreement prices and the next
        /// one reloads the screen with catalogue prices.
        /// </summary>
        public ICommand GetPricesFromApi
        {
            get
            {
                
                return new Command(async () =>
                {
                    await GetPriceAgreementsFromApi();
                });
            }
        }

        /// <summary>
        /// Reloads only the planned objects section, this time asking the service to split the
        /// counts by subcategory.
        /// </summary>
        public ICommand ShowSubCategoryAmounts
        {
            get
            {
                return new Command(async () =>
                {
                    // Unlike LoadAsync, this call is not wrapped in Task.Run, so it starts on the
                    // thread that runs the command.
                    await LoadPlannedObjectsForServiceOrder(StateManager.CurrentServiceOrder ?? Guid.Empty, true);
                });
            }
        }

        /// <summary>
        /// The loading flags below share one pattern: an unchanged value returns early, so no
        /// change notification is raised for it.
        /// </summary>
        public bool IsLoadingServiceOrderCounts
        {
            get => mIsLoadingServiceOrderCounts;
            set
            {
                if (mIsLoadingServiceOrderCounts == value) return;
                mIsLoadingServiceOrderCounts = value;
                NotifyOfPropertyChange();
            }
        }

        public bool IsLoadingAdditionalActionsPlanned
        { 
            get => mIsLoadingAdditionalActionsPlanned;
            set
            {
                if (mIsLoadingAdditionalActionsPlanned == value) return;
                mIsLoadingAdditionalActionsPlanned = value;
                NotifyOfPropertyChange();
            }
        }

        public bool IsLoadingUsedMaterialCount
        { 
            get => mIsLoadingUsedMaterialCount;
            set
            {
                if (mIsLoadingUsedMaterialCount == value) return;
                mIsLoadingUsedMaterialCount = value;
                NotifyOfPropertyChange();
            }
        }

        public bool IsLoadingVERVOLG
        { 
            get => mIsLoadingVERVOLG;
            set
            {
                if (mIsLoadingVERVOLG == value) return;
                mIsLoadingVERVOLG = value;
                NotifyOfPropertyChange();
            }
        }

        public bool IsLoadingTIJD
        { 
            get => mIsLoadingTIJD;
            set
            {
                if (mIsLoadingTIJD == value) return;
                mIsLoadingTIJD = value;
                NotifyOfPropertyChange();
            }
        }

        public bool IsLoadingListEhDetailsObjectCount
        { 
            get => mIsLoadingListEhDetailsObjectCount;
            set
            {
                if (mIsLoadingListEhDetailsObjectCount == value) return;
                mIsLoadingListEhDetailsObjectCount = value;
                NotifyOfPropertyChange();
            }
        }

        public bool IsLoadingListPartRequestCountCount
        {
            get => mIsLoadingListPartRequestCountCount;
            set
            {
                if (mIsLoadingListPartRequestCountCount == value) return;
                mIsLoadingListPartRequestCountCount = value;
                NotifyOfPropertyChange();
            }
        }

        public bool IsLoadingListMaterialSpecificationtCount
        {
            get => mIsLoadingListMaterialSpecificationtCount;
            set
            {
                if (mIsLoadingListMaterialSpecificationtCount == value) return;
                mIsLoadingListMaterialSpecificationtCount = value;
                NotifyOfPropertyChange();
            }
        }

        public bool ShowPrices
        {
            // Falls back from the explicit choice to the relation's Kontantbetalen value and then
            // to false when both are null.
            get => mShowPrices ?? mCurrentRelatie?.Kontantbetalen ?? default;
            set
            {
                // Compares against the effective value, so setting the value the relation already
                // implies leaves mShowPrices null and raises no notification.
                if(ShowPrices == value)
                    return;

                mShowPrices = value;
                OnPropertyChanged();
            }
        }

        public Color PriceAgreementColor
        {
            get => mPriceAgreementColor;
            set
            {
                if (mPriceAgreementColor == value) return;
                mPriceAgreementColor = value;
                NotifyOfPropertyChange();
            }
        }

        /// <summary>
        /// Index of the page shown on the screen; OnActivateAsync may jump to page 3.
        /// </summary>
        public int CurrentPageIndex
        {
            get => mCurrentPageIndex;
            set
            {
                if (mCurrentPageIndex == value) return;
                mCurrentPageIndex = value;
                OnPropertyChanged();
            }
        }

        public override string Title => AppResources.ServiceOrderCountViewModel__ServiceOrder_count;

        /// <summary>
        /// Loads the relation before the base initialisation runs. Without a current service order
        /// the method returns before the base call and mCurrentRelatie stays null.
        /// </summary>
        protected override async Task OnInitializeAsync(CancellationToken cancellationToken)
        {
            if (StateManager.CurrentServiceOrder == null)
                return;

            try
            {
                // A failed lookup is only logged, so the screen still opens; everything that reads
                // mCurrentRelatie then sees null.
                mCurrentRelatie = await mRelationService.GetByIdAsync(StateManager.CurrentRelatie);
            }
            catch (Exception exception)
            {
                Logger.WriteError(exception);
            }

            await base.OnInitializeAsync(cancellationToken);
        }
       
        /// <summary>
        /// Prepares the screen on each activation and starts loading without waiting for it, so
        /// activation completes while the sections are still being filled.
        /// </summary>
        protected override async Task OnActivateAsync(CancellationToken cancellationToken)
        {
            // The setting must parse as a boolean true to open on page 3; a missing setting, a
            // null value or unparsable text keeps the current page.
            if (bool.TryParse((await mPdaSettingService.GetSetting("configShowUsedFirst"))?.Value, out bool result) && result)
            {
                CurrentPageIndex = 3;
            }

            // A source cancelled by an earlier deactivation cannot be reset, so a new one is made;
            // otherwise every call in the new load would see a cancelled token.
            if (mCancellationTokenSource.IsCancellationRequested)
            {
                mCancellationTokenSource = new CancellationTokenSource();
            }

            // Only these lists are cleared here because the loaders for the other lists clear them
            // themselves, while AdditionalActionsOverdue is only appended to in
            // GetPlannedItemsAsync and would otherwise keep rows from the previous visit.
            UsedMaterialCount.Clear();
            VERVOLG.Clear();
            TIJD.Clear();
            ListPartRequestCountCount.Clear();
            ListMaterialSpecificationtCount.Clear();
            AdditionalActionsOverdue.Clear();

            // The task is stored before it is handed off, and FireAndForgetSafeAsync receives the
            // Logger for failures that escape LoadAsync.
            TaskUtilities.FireAndForgetSafeAsync(mLoadingTask = LoadAsync(), Logger);
            await base.OnActivateAsync(cancellationToken);
        }

        /// <summary>
        /// Fills the sections in a fixed order: planned objects, used materials, follow-ups,
        /// temporary replacements, part requests, material specifications, and last the relation's
        /// additional actions. Each section is awaited before the next starts. A cancellation or
        /// other exception that reaches the catches below ends the run, so later sections stay
        /// empty.
        /// </summary>
        private async Task LoadAsync()
        {
            // Yields first so the caller, OnActivateAsync, gets control back before any loading
            // work runs.
            await Task.Yield();

            try
            {
                // Read once so every section uses the same service order id even if the current
                // one changes during the load; Guid.Empty is passed when there is none.
                Guid currentServiceOrderId = StateManager.CurrentServiceOrder ?? Guid.Empty;


                ///// -----Laad de geplande objecten (links) van de serviceorder -----

                await Task.Run(async () =>
                {
                    // This method catches its own cancellation and errors, so a failure here does
                    // not stop the sections after it.
                    await LoadPlannedObjectsForServiceOrder(currentServiceOrderId, false);
                   
                });

                // Each section sets its flag through BeginInvokeOnMainThread, awaits its service
                // call off the UI thread and then clears the flag the same way. The token is read
                // from the field at call time, so a cancellation during deactivation reaches every
                // call made after it.
                await Task.Run(async () =>
                {
                    Xamarin.Essentials.MainThread.BeginInvokeOnMainThread(() =>
                    {
                        IsLoadingUsedMaterialCount = true;
                    });

                    // An exception from this call skips the flag reset below; the general catch at
                    // the end clears the flag instead.
                    var result = await mServiceOrderService.GetUsedMaterialsAndServicesForServiceOrder(currentServiceOrderId, mCancellationTokenSource.Token);
                    UsedMaterialCount?.AddRange(result);

                    Xamarin.Essentials.MainThread.BeginInvokeOnMainThread(() =>
                    {
                        IsLoadingUsedMaterialCount = false;
                    });

                });

                await Task.Run(async () =>
                {
                    Xamarin.Essentials.MainThread.BeginInvokeOnMainThread(() =>
                    {
                        IsLoadingVERVOLG = true;
                    });
                    var result = await mServiceOrderService.GetFollowupActionsForServiceOrder(currentServiceOrderId, mCancellationTokenSource.Token);
                    VERVOLG?.AddRange(result);

                    Xamarin.Essentials.MainThread.BeginInvokeOnMainThread(() =>
                    {
                        IsLoadingVERVOLG = false;
                    });
                });

                await Task.Run(async () =>
                {
                    Xamarin.Essentials.MainThread.BeginInvokeOnMainThread(() =>
                    {
                        IsLoadingTIJD = true;
                    });

                    var result = await mServiceOrderService.GetTemporaryReplacementCountsForServiceOrder(currentServiceOrderId, mCancellationTokenSource.Token);
                    TIJD?.AddRange(result);

                    Xamarin.Essentials.MainThread.BeginInvokeOnMainThread(() =>
                    {
                        IsLoadingTIJD = false;
                    });
                });

                await Task.Run(async () =>
                {
                    Xamarin.Essentials.MainThread.BeginInvokeOnMainThread(() =>
                    {
                        IsLoadingListPartRequestCountCount = true;
                    });

                    // Part requests and material specifications come from helper methods that map
                    // service entities into grid rows before they are added.
                    var result = ListPartRequestCountCount;
                    if (result != null)
                    {
                        var partRequestList = await GetPartRequestsAsync();
                        result.AddRange(partRequestList);
                    }

                    Xamarin.Essentials.MainThread.BeginInvokeOnMainThread(() =>
                    {
                        IsLoadingListPartRequestCountCount = false;
                    });
                });

                await Task.Run(async () =>
                {
                    Xamarin.Essentials.MainThread.BeginInvokeOnMainThread(() =>
                    {
                        IsLoadingListMaterialSpecificationtCount = true;
                    });

                    var result = ListMaterialSpecificationtCount;
                    if (result != null)
                    {
                        var partRequestList = await GetMaterialDetailsAsync();
                        result.AddRange(partRequestList);
                    }

                    Xamarin.Essentials.MainThread.BeginInvokeOnMainThread(() =>
                    {
                        IsLoadingListMaterialSpecificationtCount = false;
                    });
                });



                ///// -----Laad de geplande objecten van de relatie -----
                await Task.Run(async () =>
                {
                    Xamarin.Essentials.MainThread.BeginInvokeOnMainThread(() =>
                    {
                        IsLoadingAdditionalActionsPlanned = true;
                    });

                    // GetPlannedItemsAsync logs its own errors and swallows TaskCanceledException,
                    // so the flag below is still cleared in those cases.
                    await GetPlannedItemsAsync();

                    Xamarin.Essentials.MainThread.BeginInvokeOnMainThread(() =>
                    {
                        IsLoadingAdditionalActionsPlanned = false;
                    });
                });
              
            }
            catch (OperationCanceledException)
            {
                // Blank to catch cancellation
            }
            catch (Exception exception)
            {
                // Clears every section flag that LoadAsync sets, since an exception can leave any
                // of them raised. IsLoadingServiceOrderCounts is not among them because
                // LoadPlannedObjectsForServiceOrder resets it in its own catch.
                Logger.WriteError(exception);
                Xamarin.Essentials.MainThread.BeginInvokeOnMainThread(() =>
                {
                    IsLoadingUsedMaterialCount = false;
                    IsLoadingVERVOLG = false;
                    IsLoadingTIJD = false;
                    IsLoadingListPartRequestCountCount = false;
                    IsLoadingListMaterialSpecificationtCount = false;
                    IsLoadingAdditionalActionsPlanned = false;
                });
            }
        }

        /// <summary>
        /// Used both by the full load, with subcategories off, and by ShowSubCategoryAmounts, with
        /// them on; either way the list is emptied before the new counts are added.
        /// </summary>
        private async Task LoadPlannedObjectsForServiceOrder(Guid currentServiceOrderId, bool showSubcategories)
        {
            try
            {
                ServiceOrderCounts.Clear();
                
                Xamarin.Essentials.MainThread.BeginInvokeOnMainThread(() =>
                {
                    IsLoadingServiceOrderCounts = true;
                });

                // The relation id falls back to Guid.Empty when no relation is selected.
                var result = await mServiceOrderService.GetPlannedObjectsForServiceOrder(currentServiceOrderId, StateManager.CurrentRelatie ?? Guid.Empty, showSubcategories, mCancellationTokenSource.Token);
                ServiceOrderCounts?.AddRange(result);

                Xamarin.Essentials.MainThread.BeginInvokeOnMainThread(() =>
                {
                    IsLoadingServiceOrderCounts = false;
                });
            }
            catch (OperationCanceledException)
            {
                // Blank to catch cancellation
            }
            catch (Exception exception)
            {
                Logger.WriteError(exception);
                Xamarin.Essentials.MainThread.BeginInvokeOnMainThread(() =>
                {
                    IsLoadingServiceOrderCounts = false;
                });
            }
          
        }

        /// <summary>
        /// Builds four lists from the relation's planned additional actions: counts planned for the
        /// current year, overdue counts, and a detail list for each of those two. Executed counts
        /// for the service order are merged into the planned counts.
        /// </summary>
        private async Task GetPlannedItemsAsync()
        {
            try
            {
                // The request can be cancelled through the shared token; the executed counts
                // request below is not given the token.
                var additionalActionsFromObjects = await mInspectionObjectService.GetPlannedAdditionalActionsForRelation(StateManager.CurrentRelatie ?? Guid.Empty, mCancellationTokenSource.Token);
                // Actions without an ExecuteOn value are dropped because the sort and the year
                // filters depend on it. The ordering by ExecuteOn is kept in the groups and detail
                // rows built below.
                additionalActionsFromObjects = additionalActionsFromObjects.Where((q) => q != null && q.ExecuteOn != null).OrderBy(a => a.ExecuteOn).ToList();

                var currentServiceOrder = StateManager.CurrentServiceOrder ?? Guid.Empty;
                var additionalActionsExecutedCounts = await mServiceOrderService.GetAdditionalActionsExecutedCountForServiceOrder(currentServiceOrder);
                // The year is stored as text because AdditionalActionCount.Year is a string; the
                // year comparisons still use DateTime.Now.Year as a number.
                var currentYear = DateTime.Now.Year.ToString();

                AdditionalActionsPlanned.Clear();

                // An action counts for this year if it is planned in this year or was executed in
                // it. Actions are grouped by description, Count is the group size, and CountExec
                // is the sum of executed counts whose Action equals that description. Example:
                // three planned rows described "A" and executed counts for "A" of 1 and 2 give
                // Count 3 and CountExec 3.
                AdditionalActionsPlanned.AddRange(additionalActionsFromObjects
                    .Where(x => x.ExecuteOnYear == DateTime.Now.Year || x.ExecutionDate?.Year == DateTime.Now.Year)
                    .GroupBy(x => x.Description)
                    .Select(x => new AdditionalActionCount
                    {
                        Count = x.Count(),
                        CountExec = additionalActionsExecutedCounts.Where(o => o.Action == x.Key).Sum(c => c.Count),
                        Year = currentYear,
                        Action = x.Key
                    }));

                // Load timeout/overdue 
                var timeOutActionsFromObjects = additionalActionsFromObjects.Where(a => a.ExecuteOnYear < DateTime.Now.Year && (a.ExecutionDate == null || a.ExecutionDate.Value.Year < a.ExecuteOnYear)).ToList();
               
                // Overdue means planned in an earlier year and either never executed or executed
                // in a year before the planned one. Example: an action planned last year and
                // executed two years ago is overdue, while one executed in its planned year is
                // not. Overdue counts carry an empty Year.
                AdditionalActionsOverdue.AddRange(timeOutActionsFromObjects.GroupBy(x => x.Description).Select(x => new AdditionalActionCount
                {
                    Count = x.Count(),
                    CountExec = additionalActionsExecutedCounts.Where(o => o.Action == x.Key).Sum(c => c.Count),
                    Year = string.Empty,
                    Action = x.Key
                }));


                // Actions that were executed on this order but have no planned group this year
                // still get a row, with Count 0 and the year from the executed count. The lookup
                // checks rows added in this loop too, so an action that appears twice among the
                // executed counts yields one row.
                foreach (var action in additionalActionsExecutedCounts)
                {
                    var match = AdditionalActionsPlanned.FirstOrDefault(o => o.Action == action.Action);
                    if (match == null)
                        AdditionalActionsPlanned.Add(new AdditionalActionCount { Count = 0, CountExec = action.Count, Year = action.Year, Action = action.Action });
                }

                // A placeholder row stands in for an empty list so the view shows a message
                // instead of nothing.
                if (AdditionalActionsPlanned.Count == 0)
                {
                    AdditionalActionsPlanned.Add(AdditionalActionCount.NoAdditionalActionsThisYear);
                }
                if (AdditionalActionsOverdue.Count == 0)
                {
                    AdditionalActionsOverdue.Add(AdditionalActionCount.NoOverdueAdditionalActions);
                }

                // Raises a change notification for the collection property after the list has been
                // rebuilt.
                NotifyOfPropertyChange(() => AdditionalActionsPlanned);

                ListEhDetailsObjectCount.Clear();
                // This detail list picks actions by ExecuteOnYear alone, while the planned counts
                // above also take actions executed this year.
                ListEhDetailsObjectCount.AddRange(GenerateAdditionalActionsDetailsList(additionalActionsFromObjects.Where(a => a.ExecuteOnYear == DateTime.Now.Year)));
                ///// -----Op basis vaan de timeout objecten gemaakte aktie Detail lijst in de secundaire lijst--
                ListEhOverdueDetailsObjectCount.Clear();
                // Built from the same overdue selection as AdditionalActionsOverdue, so its groups
                // match the overdue counts.
                ListEhOverdueDetailsObjectCount.AddRange(GenerateAdditionalActionsDetailsList(timeOutActionsFromObjects));
            }
            catch (TaskCanceledException)
            {
                // Blank to catch cancellation
            }
            catch (Exception exception)
            {
                Logger.WriteError(exception);
            }
        }

        /// <summary>
        /// Turns actions into a two-level list: the outer groups are keyed by action description,
        /// and each group holds one row per distinct object description of kind, brand and type,
        /// with the number of actions for it.
        /// </summary>
        private List<GroupedListViewItems<AdditionalActionDetailsCount>> GenerateAdditionalActionsDetailsList(IEnumerable<AdditionalActionsFromObject> additionalActionsFromObjects)
        {
            // Materialises the sequence so the deferred query passed in is evaluated once.
            var additionalActions = additionalActionsFromObjects.ToList();
            var list = new List<AdditionalActionDetailsObject>();

            foreach (var item in additionalActions)
            {
                var row = new AdditionalActionDetailsObject
                {
                    Category = Globals.UseThirdLanguage ? item.InspectionObject.ObjectCategory?.ThirdLanguageDescription : item.InspectionObject.ObjectCategory?.Omschrijving,
                    Kind = Globals.UseThirdLanguage ? item.InspectionObject.ObjectKind?.ThirdLanguageDescription : item.InspectionObject.ObjectKind?.Omschrijving,
                    Type = item.InspectionObject.ObjectType?.Omschrijving,
                    Brand = item.InspectionObject.ObjectBrand?.Omschrijving,
                    ExecutionYear = item.BuildYear,
                    AdditionalActionDescription = item.Description
                };

                list.Add(row);
            }

            // Anonymous types compare by value, so the first GroupBy merges rows with equal action
            // and object text. Example: two actions "X" on objects with the same kind, brand and
            // type and one "X" on another object give group "X" with rows numbered 2 and 1. A null
            // kind, brand or type becomes empty text, such as ", Brand, Type". Category and
            // ExecutionYear do not take part in the grouping.
            var totalcount = list.Select(a => new { EH = a.AdditionalActionDescription, ObjectDescription = $"{a.Kind}, {a.Brand}, {a.Type}" })
                .GroupBy(a => a)
                .Select(g => new AdditionalActionDetailsCount
                {
                    Number = g.Count(),
                    Description = g.Key.ObjectDescription,
                    AdditionalActionDescription = g.Key.EH
                }).GroupBy(c => c.AdditionalActionDescription)
                .Select(q => new GroupedListViewItems<AdditionalActionDetailsCount>(q.Key, q.AsEnumerable())).ToList();

            return totalcount;
        }

        /// <summary>
        /// Maps the service order's part requests into grid rows; the catalogue sale price is used
        /// until GetPriceAgreementsFromApi replaces it.
        /// </summary>
        private async Task<List<PartRequestCount>> GetPartRequestsAsync()
        {
            var treeParts = await mServiceOrderService.GetPartsRequestsForServiceOrder(StateManager.CurrentServiceOrder ?? Guid.Empty, mCancellationTokenSource.Token);
            var list = new List<PartRequestCount>();

            // Null entries are skipped, and so are requests missing the inspection object or
            // article, since the row needs both.
            foreach (var part in treeParts.Where((part) => part != null))
            {
                if (part.InspectionObject == null || part.Article == null) continue;

                list.Add(new PartRequestCount
                {
                    LrNr = part.InspectionObject.LoopRouteNr?.ToString(),
                    Soort = (Globals.UseThirdLanguage ? part.InspectionObject.ObjectKind?.ThirdLanguageDescription ?? part.InspectionObject.ObjectKind?.Omschrijving : part.InspectionObject.ObjectKind?.Omschrijving) + " " + part.InspectionObject.ObjectType?.Omschrijving,
                    Locatie = part.InspectionObject.Lokatiepad,
                    Amount = part.ArtAantal ?? default(int),
                    Advies = (Globals.UseThirdLanguage ? part.Article.ThirdLanguageDescription ?? part.Article.Omschrijving : part.Article.Omschrijving),
                    ArticleNumber = part.ArtNummer,
                    Price = part.Article.Verkoop,
                    Discount = part.Korting.GetValueOrDefault(),
                });
            }

            return list;
        }

        /// <summary>
        /// Maps the replaced parts of the service order into specification rows; missing inspection
        /// data becomes empty text rather than skipping the row.
        /// </summary>
        private async Task<List<MaterialSpecificationtCount>> GetMaterialDetailsAsync()
        {
            var returnList = new List<MaterialSpecificationtCount>();
            var replacedParts = await mServiceOrderService.GetReplacedPartsForServiceOrder(StateManager.CurrentServiceOrder ?? Guid.Empty, mCancellationTokenSource.Token);
            // Null entries in the list are skipped, since they give no row.
            foreach (var relatedReplacedParts in replacedParts.Where(p => p != null))
            {
                returnList.Add(new MaterialSpecificationtCount
                {
                    LrNr = relatedReplacedParts?.InspectionResult?.InspectionObject?.LoopRouteNr?.ToString() ?? String.Empty,
                    ObjectNr = relatedReplacedParts.InspectionResult?.InspectionObject?.Nummmer,
                    Soort = relatedReplacedParts?.InspectionResult?.InspectionObject != null ? (Globals.UseThirdLanguage ? relatedReplacedParts.InspectionResult.InspectionObject.ObjectKind?.ThirdLanguageDescription ?? relatedReplacedParts.InspectionResult.InspectionObject.ObjectKind?.Omschrijving : relatedReplacedParts.InspectionResult.InspectionObject.ObjectKind?.Omschrijving) + " " + relatedReplacedParts.InspectionResult.InspectionObject.ObjectType?.Omschrijving : "",
                    Locatie = relatedReplacedParts?.InspectionResult?.InspectionObject == null ? "" : relatedReplacedParts.InspectionResult?.InspectionObject?.Lokatiepad,
                    Keuringsstatus = relatedReplacedParts?.InspectionResult == null ? "" : relatedReplacedParts.InspectionResult?.Status,
                    KeuringOpmerking = relatedReplacedParts?.InspectionResult == null ? "" : relatedReplacedParts.InspectionResult?.Opmerkingen,
                    Aantal =  relatedReplacedParts.Aantal.ToString(),
                    Artikel = relatedReplacedParts.Omschrijving,
                    Korting = relatedReplacedParts.Kortingspercentage?.ToString()
                });
            }
            return returnList;
        }

        /// <summary>
        /// Toggles between catalogue and agreement prices. When agreement prices are shown, the
        /// screen is reloaded and the method returns. Otherwise it needs internet, asks the API for
        /// prices of every used material and part request row, and writes them back into those
        /// rows.
        /// </summary>
        private async Task GetPriceAgreementsFromApi()
        {
            if (mShowPriceAgreements == true)
            {
                await ResetView();
                return;
            }

            // Only full internet access counts; any other network state shows an alert and leaves
            // the prices unchanged.
            if (Connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                await UserDialogs.AlertAsync(AppResources.ConnectionUnavailable);
                return;
            }

            try
            {
                IsLoadingUsedMaterialCount = true;
                IsLoadingListPartRequestCountCount = true;
                // The flag is set before the request, so it stays true whether or not the request
                // succeeds.
                mShowPriceAgreements = true;

                var requestList = new List<GenericCountModel>();
                // Each row gets a fresh Id so the API answer can be matched back to the request
                // item, and through its position to the grid row it came from.
                var usedMaterials = UsedMaterialCount.Select(x => new GenericCountModel
                {
                    Id = Guid.NewGuid(),
                    ArticleNumber = x.ArticleNumber,
                    Amount = x.Amount
                }).ToList();

                var partsRequest = ListPartRequestCountCount.Select(x => new GenericCountModel
                {
                    Id = Guid.NewGuid(),
                    ArticleNumber = x.ArticleNumber,
                    Amount = x.Amount
                }).ToList();

                // Used materials come first and part requests second; ChangePrices is given each
                // part separately, so the position inside each part is what counts.
                requestList.AddRange(usedMaterials);
                requestList.AddRange(partsRequest);

                // The relation id identifies the customer whose agreements are asked for.
                var result = await mPriceAgreementService.GetPriceAgreementsFromApi(requestList, mCurrentRelatie.RelatieId);

                ChangePrices(usedMaterials, result, UsedMaterialCount);
                ChangePrices(partsRequest, result, ListPartRequestCountCount);

                // Refresh makes the grids show the prices changed on the existing row objects.
                UsedMaterialCount.Refresh();
                ListPartRequestCountCount.Refresh();
            }
            catch (UnauthorizedAccessException)
            {
                // An UnauthorizedAccessException gets its own token-expired message; every other
                // failure is logged and shown as a failed fetch.
                await UserDialogs.AlertAsync(AppResources.TokenExpired);
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                await UserDialogs.AlertAsync(AppResources.FailedFetchPriceAgreement);
            }
            finally
            {
                IsLoadingUsedMaterialCount = false;
                IsLoadingListPartRequestCountCount = false;
                // Runs on every outcome of the request, so busy indicators always end and the
                // button colour matches the flag.
                PriceAgreementColor = mShowPriceAgreements ? Color.FromHex("#00ABFF") : Color.White;
            }
        }

        /// <summary>
        /// Writes each returned price onto the grid row the request item was built from, at the
        /// same position. Results are matched by request Id, so a returned item with an unknown Id
        /// is ignored.
        /// </summary>
        private void ChangePrices<T>(List<GenericCountModel> list, List<GenericCountModel> result, AsyncObservableCollection<T> listToUpdate) where T : GenericCountModel
        {
            // Relies on list[i] having been built from listToUpdate[i] with the same order and
            // count, which holds because both lists are made by Select over these collections just
            // before the request.
            for (int i = 0; i < list.Count; i++)
            {
                var countItem = list[i];
                // Items missing from the API answer keep their current price.
                var apiResultItem = result.FirstOrDefault(x => x.Id == countItem.Id);

                if (apiResultItem != null)
                {
                    // Only Price is written, so amount and article number stay as loaded.
                    var gridListItem = listToUpdate.ElementAtOrDefault(i);
                    gridListItem.Price = apiResultItem.Price;
                }
            }
        }

        /// <summary>
        /// Clears every section, ServiceOrderCounts included, turns agreement prices off and runs a
        /// full load, which this time is awaited.
        /// </summary>
        private async Task ResetView()
        {
            try
            {
                ServiceOrderCounts.Clear();
                UsedMaterialCount.Clear();
                VERVOLG.Clear();
                TIJD.Clear();
                ListPartRequestCountCount.Clear();
                ListMaterialSpecificationtCount.Clear();
                AdditionalActionsOverdue.Clear();
                // Cleared before reloading so ChangeColumnColors paints price cells white when the
                // grids redraw and a later press fetches agreements again.
                mShowPriceAgreements = false;
                // Stored so OnDeactivateAsync can cancel this reload as well.
                mLoadingTask = LoadAsync();
                await mLoadingTask;
            }
            catch (TaskCanceledException)
            {
                // Blank to catch cancellation
            }
        }

        /// <summary>
        /// Change the price column background color
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void ChangeColumnColors(object sender, QueryCellStyleEventArgs e)
        {
            // Handler for the grid's cell style query; only cells of the column mapped to "Price"
            // are styled.
            if (e.Column.MappingName != "Price") return;
            e.Style.BackgroundColor = mShowPriceAgreements ? Color.FromHex("#00ABFF") : Color.White;
            // Marks the event handled so the grid uses the background colour set here.
            e.Handled = true;
        }

        // NOTE: This is called when the user moves to a different page. Will need to cancel existing tasks.
        protected override async Task OnDeactivateAsync(bool close, CancellationToken cancellationToken)
        {
            // Cancels only while the load is still running. OnActivateAsync replaces a cancelled
            // token source before the next load.
            if (mLoadingTask?.IsCompleted == false)
            {
                // The calls already holding the token and those reading it later in the run see
                // the cancellation; a finished load leaves the source untouched, so it is reused.
                mCancellationTokenSource.Cancel();
            }

            await base.OnDeactivateAsync(close, cancellationToken);
        }
    }
}

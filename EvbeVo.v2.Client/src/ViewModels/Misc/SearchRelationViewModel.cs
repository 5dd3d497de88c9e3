/*
 * Lets the user find a relation by typed text, a scan result or a map pin, then create a service
 * order of a chosen type for it. The constructor collects the searchable property names of
 * SearchResult, and OnInitializeAsync loads the selectable order types. SearchAsync turns the
 * query into a LIKE clause over those names, runs it through the backend's CustomSQL API and fills
 * the result list. ItemTappedAsync asks for a type and a confirmation, sends the create command,
 * opens a direct sync and stores the relation name. When the screen is activated again,
 * OnActivateAsync offers to open the service order list filtered by that stored name.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;
using Application = Xamarin.Forms.Application;
using Caliburn.Micro.Xamarin.Forms;
using EvbeVo.v2.Client.BusinessLogic;
using EvbeVo.v2.Client.BusinessLogic.Interfaces;
using EvbeVo.v2.Client.Domain.Entities;
using EvbeVo.v2.Client.Domain.Services.Interfaces;
using EvbeVo.v2.Client.Extensions.Helper;
using EvbeVo.v2.Client.Localization;
using EvbeVo.v2.Client.ViewModels.Generic;
using EvbeVo.v2.Client.ViewModels.ServiceOrder;
using ZXing.Mobile;
using Acr.UserDialogs;
using Mapsui.UI.Forms;
using EvbeVo.v2.Client.BusinessLogic.DataSync;
using Rg.Plugins.Popup.Pages;

namespace EvbeVo.v2.Client.ViewModels.Misc
{
    public class SearchRelationViewModel : CYSANOScreen
    {
        private readonly IAPKLogger mLogger;
        private readonly IPdaConfigService mPdaConfigService;
        private readonly ISyncService mSyncService;
        private readonly IScanner mScanner;
        private readonly IPdaSettingsService mPdaSettingsService;

        /// <summary>
        /// Column names that SearchAsync ORs together; fixed once in the constructor.
        /// </summary>
        private readonly string[] mPropertiesToSearch;
        /// <summary>
        /// Set only after a service order was created, and read in OnActivateAsync; it is cleared
        /// only when the user agrees to open the list, so a declined prompt comes back on the next
        /// activation.
        /// </summary>
        private string mSelectedRelationName;

        public override string Title
        {
            get { return AppResources.SearchRelationViewModel_SearchRelation; }
        }
        private string _SearchQuery;
        public string SearchQuery
        {
            get { return _SearchQuery; }
            set
            {
                if (string.Equals(_SearchQuery, value, StringComparison.Ordinal))
                    return;
                _SearchQuery = value;
                NotifyOfPropertyChange(() => SearchQuery);

            }
        }
        
        private ICommand _SearchCommand;
        public ICommand SearchCommand
        {
            get { return _SearchCommand; }
            set
            {
                if (Equals(_SearchCommand, value))
                    return;
                _SearchCommand = value;
                NotifyOfPropertyChange(() => SearchCommand);
            }
        }

        /// <summary>
        /// Each read of this property builds a new command instance.
        /// </summary>
        public ICommand ScanCommand => new AsyncCommand(Scan, null, null);
        public ICommand OpenMapCommand => new Command(SelectByMap);

        private ObservableCollection<SearchResult> _SearchResultObservableCollection;
        public ObservableCollection<SearchResult> SearchResultObservableCollection
        {
            get { return _SearchResultObservableCollection; }
            set
            {
                if (Equals(_SearchResultObservableCollection, value))
                    return;
                _SearchResultObservableCollection = value;
                NotifyOfPropertyChange(() => SearchResultObservableCollection);
            }
        }
        private List<StamtabelKeuringsObjectKenmerk> _TypeBonnen;
        public List<StamtabelKeuringsObjectKenmerk> TypeBonnen
        {
            get { return _TypeBonnen; }
            set
            {
                if (Equals(_TypeBonnen, value))
                    return;
                _TypeBonnen = value;
                NotifyOfPropertyChange(() => TypeBonnen);
            }
        }
        private SearchResult _SelectedSearchResult;
        public SearchResult SelectedSearchResult
        {
            get { return _SelectedSearchResult; }
            set
            {
                if (Equals(_SelectedSearchResult, value))
                    return;
                _SelectedSearchResult = value;
                NotifyOfPropertyChange(() => SelectedSearchResult);
            }
        }


        public SearchRelationViewModel(
            ISyncService syncService,
            IAPKLogger logger,
            IPdaConfigService pdaConfigService,
            IScanner scanner,
            IPdaSettingsService pdaSettingsService)
        {
            mScanner = scanner;
            mLogger = logger;
            mPdaConfigService = pdaConfigService;
            mSyncService = syncService;

            mPdaSettingsService = pdaSettingsService ?? throw new ArgumentNullException(nameof(pdaSettingsService));

            SearchResultObservableCollection = new ObservableCollection<SearchResult>();

            SearchCommand = new AsyncCommand(SearchAsync, null, mLogger);

            // Takes public, writable instance properties without JsonIgnore, so inherited Relatie
            // properties count as well.
            var properties = typeof(SearchResult)
                .GetProperties(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public)
                .Where(c => c.CanWrite && !Attribute.IsDefined(c, typeof(JsonIgnoreAttribute)))
                .Select(c => c.Name).ToList();
            // These names are dropped from the text search; Remove does nothing if a name is not
            // in the list.
            properties.Remove("RelatieId");
            properties.Remove("CreatedAt");
            properties.Remove("UpdatedAt");
            properties.Remove("Deleted");
            properties.Remove("Id");
            properties.Remove("Version");
            mPropertiesToSearch = properties.ToArray();
        }

        protected override async Task OnInitializeAsync(CancellationToken cancellationToken)
        {
            var ParentKenmerkId = new Guid("37a9de0e-c7cd-dd11-83aa-0013216bf032");
            // Keeps only rows under the fixed parent id whose History is false or null.
            var typeBonnen = await DataService.GetList<StamtabelKeuringsObjectKenmerk>(c => c.ParentId == ParentKenmerkId && (c.History == false || c.History == null));
            
            TypeBonnen = typeBonnen;
            
            // The setting holds a JSON list of key/value pairs whose keys must parse as Guids, or
            // new Guid throws; a missing, blank or empty list leaves every loaded type selectable.
            var serviceOrderConfig = await mPdaSettingsService.GetSetting("configOnlineServiceOrderTypes");
            if(!string.IsNullOrWhiteSpace(serviceOrderConfig?.Value))
            {
                var serviceOrderTypesTuples = JsonConvert.DeserializeObject<List<KeyValuePair<string, string>>>(serviceOrderConfig.Value);

                if(serviceOrderTypesTuples.Any())
                {
                    var serviceOrderTypes = serviceOrderTypesTuples.Select(x => new Guid(x.Key)).ToList();
                    // With two keys in the setting, TypeBonnen shrinks to at most the two types
                    // whose KenmerkId matches.
                    TypeBonnen = TypeBonnen.Where(x => serviceOrderTypes.Contains(x.KenmerkId)).ToList();
                }
            }

            await base.OnInitializeAsync(cancellationToken);
        }

        protected override async Task OnActivateAsync(CancellationToken cancellationToken)
        {
            if (mScanner.SdkScannerSupported)
            {
                // Hardware scans feed the same handler as the popup scanner; each activation adds
                // a new subscription, held only weakly in Disposables.
                var subscription = mScanner.ScanObservable?.Subscribe(OnScanResult);
                Disposables.Add(new WeakReference<IDisposable>(subscription));
            }

            // Login runs before the prompt below, which may navigate away.
            await mSyncService.LoginAsync();

            //Relatie geselecteerd voor ServiceOrderList?
            if (!string.IsNullOrWhiteSpace(mSelectedRelationName))
            {
                if (await UserDialogs.ConfirmAsync(AppResources.SearchRelationViewModel__Serviceorder_lijst_openen_))
                {
                    await Navigator.For<ServiceOrderListViewModel>()
                        .WithParam(c => c.SearchFilterQuery, mSelectedRelationName.ToString())
                        .Navigate(true);
                    mSelectedRelationName = null;
                }
            }

            await base.OnActivateAsync(cancellationToken);
        }

        public async Task Scan()
        {
            try
            {
                var page = Navigator.GetPageForViewModel(typeof(ScannerViewModel));

                // Clears any open popups so the scanner page is the only one shown.
                if (PopupNavigation.PopupStack.Count > 0)
                    await PopupNavigation.PopAllAsync(false);

                // The page is pushed as a PopupPage; if it is not one, the cast gives null.
                await PopupNavigation.PushAsync(page as PopupPage);
                // The scanner makes its ScanObservable when the push activates it.
                if (page.BindingContext is ScannerViewModel model)
                    model.ScanObservable.Subscribe(OnScanResult);

            }
            catch (Exception e)
            {
                // Logged here but rethrown, so the command running Scan also sees the failure.
                mLogger.WriteError(e);
                throw;
            }
        }

        /// <summary>
        /// async void because it is an observer callback; writing SearchQuery first shows the
        /// scanned text in the search box.
        /// </summary>
        private async void OnScanResult(string result)
        {
            if (result == null)
                return;
            
            SearchQuery = result;

            await SearchAsync();
        }

        public async Task SearchAsync()
        {
            try
            {
                // Example: " O'Brien " becomes "o''brien"; a blank or null query ends the search
                // without touching the old results.
                var q = SearchQuery?.ToLower().Trim().Replace("'", "''");
                if (string.IsNullOrWhiteSpace(q))
                    return;

                // If the names were Naam and Bezoekplaats and q were "abc", this gives "Naam LIKE
                // '%abc%' OR Bezoekplaats LIKE '%abc%'".
                var queryProperties = string.Join(" OR ", mPropertiesToSearch.Select(c => c + " LIKE '%" + q + "%'"));

                var sql = @"""SELECT Relatie.*, RelatieSoortNummer.nummer
                    FROM Relatie
                    INNER JOIN RelatieSoortNummer 
                        ON Relatie.RelatieId = RelatieSoortNummer.RelatieId AND RelatieSoortNummer.RelatieSoortId=2  AND Relatie.actief = 1
                    WHERE  (" + queryProperties + ") ";
                // A missing or non-boolean setting value means no extra filter.
                if(bool.TryParse((await mPdaSettingsService.GetSetting("configOnlineServiceOrderFilterAddresses"))?.Value, out bool filterAddresses) && filterAddresses)
                {
                    //Haal gekoppelde adressen op van medewerker
                    sql += $"AND (SELECT COUNT(rpc.Id) FROM relatiePlanningConfig rpc WHERE rpc.standaardKeurmeesterId = '{CurrentServiceman.MedewerkerId}' AND rpc.relatieId = Relatie.relatieId) > 0";
                }

                sql += @"""";
                // The whole SQL text, including its surrounding quotes, is sent as one JSON string
                // token.
                var customSqlParameters = JToken.FromObject(sql);
                var res = await mSyncService.Client.InvokeApiAsync("CustomSQL", customSqlParameters);
                // Cleared only after the API answered, so a failing call leaves the previous
                // results in place.
                SearchResultObservableCollection.Clear();
                foreach (var item in res.Values<JObject>())
                {
                    SearchResultObservableCollection.Add(item.ToObject<SearchResult>());
                }
                // Re-raised because the property still points to the same collection instance.
                NotifyOfPropertyChange(() => SearchResultObservableCollection);

                //Als er maar een record overblijft, selecteer deze
                if (SearchResultObservableCollection.Count == 1)
                {
                    SelectedSearchResult = SearchResultObservableCollection.First();
                    // A single match goes straight to the type prompt; ItemTappedEvent is async
                    // void, so this call is not awaited.
                    ItemTappedEvent();
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and not passed on to the command.
                mLogger.WriteError(ex);
            }
        }

        /// <summary>
        /// async void entry point for the view's item tap; it ignores taps when nothing is
        /// selected.
        /// </summary>
        public async void ItemTappedEvent()
        {
            if (SelectedSearchResult == null)
                return;
            await ItemTappedAsync();
        }

        public async Task ItemTappedAsync()
        {
            try
            {
                // Cancelling returns a text that matches no Omschrijving, so the check below
                // returns early.
                var type = await UserDialogs.ActionSheetAsync(AppResources.TypeLabel, AppResources.CANCEL, null, CancellationToken.None, TypeBonnen.Select(c => c.Omschrijving).OrderBy(x => x).ToArray());
                if (TypeBonnen.All(c => c.Omschrijving != type))
                    return;

                if (!await UserDialogs.ConfirmAsync(string.Format(AppResources.SearchRelationViewModel__Weet_u_zeker_dat_u_een__0__bon_wilt_aanmaken_voor__1__, type, SelectedSearchResult.Naam)))
                    return;

                // If two types share one description, the first match is used.
                var kenmerkId = TypeBonnen.FirstOrDefault(c => c.Omschrijving == type).KenmerkId;
                
                // On success the sync page opens with DirectSync set, and the relation name is
                // stored for OnActivateAsync.
                if (await RemoteService.SendCreateServiceOrderCommand(mSyncService.AuthToken, mPdaConfigService, SelectedSearchResult.RelatieId, kenmerkId, CurrentServiceman.MedewerkerId))
                {
                    await Navigator.For<SyncViewModel>()
                        .WithParam(c => c.DirectSync, true)
                        .Navigate(true);

                    mSelectedRelationName = SelectedSearchResult.Naam;
                }
                else
                {
                    UserDialogs.Alert(AppResources.SearchRelationViewModel_Serviceorder_is_niet_aangemaakt_);
                }
            }
            catch (Exception ex)
            {
                mLogger.WriteError(ex);
            }
            finally
            {
                // Always clears the selection, so the same row can be tapped again.
                SelectedSearchResult = null;
            }
        }

        public void SelectByMap()
        {
            // Opens the map in relation mode and passes PinSelected as the pin callback.
            Navigator.For<ServiceOrderMapViewModel>()
                        .WithParam(x => x.RelatieKaart, true)
                        .WithParam(x => x.PinSelectedAction, PinSelected)
                        .Navigate(true);
        }

        /// <summary>
        /// Uses the pin's Tag as the query, then leaves the map and searches on the main thread;
        /// pins without a Tag are ignored.
        /// </summary>
        public void PinSelected(Pin pin)
        {
            if (pin == null || pin.Tag == null)
                return;

            SearchQuery = pin?.Tag.ToString();
            Device.BeginInvokeOnMainThread(async () =>
            {
                await Navigator.PopAsync();
                await SearchAsync();
            });
        }
    }

    /// <summary>
    /// A relation row plus the nummer column from the search join.
    /// </summary>
    public class SearchResult : Relatie
    {
        private string _Nummer;

        public string DisplayName => Nummer + " - " + Naam;
        public string DetailLine =>
            Bezoekadres + " " + Bezoekpostcode + " " + Bezoekplaats;

        public string Nummer
        {
            get { return _Nummer; }
            set
            {
                if (string.Equals(_Nummer, value, StringComparison.Ordinal))
                    return;
                _Nummer = value;
                // DisplayName depends on Nummer, so both raise change notices; a change to Naam
                // does not raise DisplayName here.
                OnPropertyChanged(() => DisplayName);
                OnPropertyChanged(() => Nummer);
            }
        }
    }
}

/*
 * Drives a stock-management screen. On initialization it loads visible article groups, the
 * warehouse collection and an article list. The article list is then filtered by text that is
 * typed, scanned or keyed in, and a tapped stock article offers either its mutation history or a
 * popup that books a quantity from one warehouse to another. Connection state combines two streams
 * in IsConnectedSubject: network connectivity, and a true pushed after a successful sync login.
 * Each value from that subject is AND-ed with LoginState. Activation logs in, hooks the scanner
 * and loads the full history, and deactivation unhooks the scanner again.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Essentials;
using EvbeVo.v2.Client.BusinessLogic;
using EvbeVo.v2.Client.BusinessLogic.Dialogs;
using EvbeVo.v2.Client.BusinessLogic.Interfaces;
using EvbeVo.v2.Client.Controls;
using EvbeVo.v2.Client.Domain.Entities;
using EvbeVo.v2.Client.Domain.Services.Interfaces;
using EvbeVo.v2.Client.Extensions.Collections;
using EvbeVo.v2.Client.Extensions.Helper;
using EvbeVo.v2.Client.Interfaces;
using EvbeVo.v2.Client.Localization;
using EvbeVo.v2.Client.ViewModels.Generic;
using EvbeVo.v2.Client.ViewModels.Shared;
using EvbeVo.v2.Shared.Common.Models;
using EvbeVo.v2.Client.BusinessLogic.DataSync;
using Rg.Plugins.Popup.Services;
using Syncfusion.SfNumericUpDown.XForms;
using DynamicData;
using DynamicData.Binding;

using System.Reactive.Subjects;
using Acr.UserDialogs;
using Nito.AsyncEx;


namespace EvbeVo.v2.Client.ViewModels.Article
{
    public class StockManagementViewModel : CYSANOScreen, IIsSingleton, IArtikelenViewModel
    {
        #region OVERRIDE PROPERTIES

        public override bool AllowSyncForce => true;

        public override string Title => AppResources.StockManagementViewModel__StockManagement;

        #endregion OVERRIDE PROPERTIES

        #region Variables

        private readonly IScanner mScanner;
        private readonly IGenericDataService<StamtabelArtikelen> mArticleService;
        private readonly IGenericDataService<StamtabelArtikelGroep> mArticleGroupService;
        private readonly ISyncService mSyncService;
        /// <summary>
        /// Copies every IsConnectedSubject value, AND-ed with LoginState, into IsConnected. It is
        /// disposed in Dispose.
        /// </summary>
        private readonly IDisposable _d;
        /// <summary>
        /// Feeds connectivity changes into IsConnectedSubject.
        /// </summary>
        private readonly IDisposable _d3;
        /// <summary>
        /// Turns CurrentFilter changes into throttled Search calls.
        /// </summary>
        private readonly IDisposable _d2;
        /// <summary>
        /// Holds the current scanner subscription. It is replaced on each activation and disposed
        /// on deactivation, so at most one scanner source drives the filter at a time.
        /// </summary>
        private IDisposable _scannerdisposable;
        private CompositeDisposable mDisposable;
        private bool _disposed;
        /// <summary>
        /// Starts at DateTime.MinValue, so the first key press is always more than two seconds
        /// after it and starts a new filter.
        /// </summary>
        private DateTime _lastKeyPress;

        private string currentFilter;
        private bool isConnected;
        private bool loginState;
        private ArticleGroupModel selectedGroup;
        private EntityObservableCollection<StamtabelMagazijn> _stockpiles;
        private AsyncObservableCollection<StockHistoryItem> _history;
        private ArticleModel _artikelSelectedItem;
        private int _currentPageIndex;
        /// <summary>
        /// Built in the constructor from the sync service. It supplies warehouse quantities, saves
        /// mutations and returns the history lists.
        /// </summary>
        private readonly StockManagementService mSMService;

        #endregion Variables

        #region PROPERTIES

        /// <summary>
        /// The constructor subscribes to changes of this property, so each distinct value
        /// eventually runs Search. Assigning the same string again raises nothing and triggers no
        /// search.
        /// </summary>
        public string CurrentFilter
        {
            get { return currentFilter; }
            set
            {
                if (string.Equals(currentFilter, value))
                    return;

                currentFilter = value;
                OnPropertyChanged(nameof(CurrentFilter));
            }
        }
        /// <summary>
        /// Receives true or false from the connectivity stream, and true from ConnectToSyncServer
        /// after a successful login. The subscription in the constructor turns each value into
        /// IsConnected.
        /// </summary>
        public Subject<bool> IsConnectedSubject { get; }

        public bool IsConnected
        {
            get { return isConnected; }
            set
            {
                if (isConnected == value)
                    return;

                isConnected = value;
                OnPropertyChanged(nameof(IsConnected));
            }
        }

        public bool LoginState
        {
            get { return loginState; }
            set
            {
                if (loginState == value)
                    return;

                loginState = value;
                OnPropertyChanged(nameof(LoginState));
            }
        }

        public ArticleGroupModel SelectedGroup
        {
            get { return selectedGroup; }
            set
            {
                if (Equals(selectedGroup, value))
                    return;

                selectedGroup = value;
                OnPropertyChanged(nameof(SelectedGroup));
            }
        }

        private ObservableCollection<ArticleModel> artikelen = new ObservableCollection<ArticleModel>();

        /// <summary>
        /// Only a replaced collection is sorted here. The loaders elsewhere use Clear and AddRange
        /// on the existing collection, which bypasses this setter and its sort.
        /// </summary>
        public ObservableCollection<ArticleModel> Artikelen
        {
            get { return artikelen; }
            set
            {
                if (Equals(artikelen, value))
                    return;

                artikelen = value;
                OnPropertyChanged(nameof(Artikelen));

                // Sorts in place, ascending by lowercased description. A missing article or
                // description gives a null key.
                artikelen.Sort(SortExpressionComparer<ArticleModel>.Ascending(a => a.Article?.Omschrijving?.ToLower()));
            }
        }

        public ICommand SearchCommand { get; }

        /// <summary>
        /// Read from preferences on every get, defaulting to false. No change notification is
        /// raised when the preference changes.
        /// </summary>
        public bool ShowSupplierArticleNumberInList => Preferences.Get("ShowSupplierArticleNumberInArticleList", false);

        private ObservableCollection<ArticleGroupModel> _Groepen = new ObservableCollection<ArticleGroupModel>();
        public ObservableCollection<ArticleGroupModel> Groepen
        {
            get { return _Groepen; }
            set
            {
                if (Equals(_Groepen, value))
                    return;

                _Groepen = value;
                OnPropertyChanged(nameof(Groepen));
            }
        }
        public EntityObservableCollection<StamtabelMagazijn> Stockpiles
        {
            get { return _stockpiles; }
            set
            {
                if (Equals(_stockpiles, value))
                    return;

                _stockpiles = value;
                OnPropertyChanged(nameof(Stockpiles));
            }
        }
        public AsyncObservableCollection<StockHistoryItem> History
        {
            get { return _history; }
            set
            {
                if (Equals(_history, value))
                    return;

                _history = value;
                OnPropertyChanged(nameof(History));
            }
        }

        public ArticleModel ArtikelSelectedItem
        {
            get { return _artikelSelectedItem; }
            set
            {
                if (Equals(_artikelSelectedItem, value))
                    return;

                _artikelSelectedItem = value;
                OnPropertyChanged(nameof(ArtikelSelectedItem));
            }
        }
        /// <summary>
        /// The default predicate is false for every article. It is what initialization, an empty
        /// search and OnGroupSelected without a group pass to GetAllAsync.
        /// </summary>
        private Expression<Func<StamtabelArtikelen, bool>> _DataExpression = (q => false);
        public Expression<Func<StamtabelArtikelen, bool>> DataExpression
        {
            get
            {
                return _DataExpression;
            }
            set
            {
                // Expression trees compare by reference here, so a newly built expression with
                // identical content still counts as a change.
                if (Equals(_DataExpression, value))
                    return;

                _DataExpression = value;
                OnPropertyChanged(nameof(DataExpression));
            }
        }
        public int CurrentPageIndex
        {
            get
            {
                return _currentPageIndex;
            }
            set
            {
                if (_currentPageIndex == value)
                    return;

                _currentPageIndex = value;
                OnPropertyChanged(nameof(CurrentPageIndex));
            }
        }
        public ICommand ReconnectCommand
        {
            // Each read creates a new AsyncCommand, so the getter returns a different instance
            // every time it is read.
            get { return new AsyncCommand(ConnectToSyncServer); }
        }
        #endregion PROPERTIES

        #region ctor

        public StockManagementViewModel(ISyncService syncService, IScanner scanner, IGenericDataService<StamtabelArtikelen> articleService, IGenericDataService<StamtabelArtikelGroep> articleGroupService)
        {
            mSyncService = syncService ?? throw new ArgumentException(nameof(syncService));
            mSMService = new StockManagementService(syncService);
            mScanner = scanner;
            mArticleService = articleService ?? throw new ArgumentException(nameof(articleService));
            mArticleGroupService = articleGroupService ?? throw new ArgumentException(nameof(articleGroupService));
            IsConnectedSubject = new Subject<bool>();
            mDisposable?.Dispose();
            mDisposable = new CompositeDisposable();
            // Example: connectivity reports Internet before login, so m is true but LoginState is
            // false and IsConnected stays false. After login, ConnectToSyncServer pushes true and
            // IsConnected becomes true.
            _d = IsConnectedSubject.Subscribe(m =>{IsConnected = LoginState && m;});
            // Maps each connectivity change to true only when network access is Internet. Losing
            // Internet pushes false, which clears IsConnected.
            _d3 = Events.ConnectivityConnectivityChanged.Select(b => b.NetworkAccess == NetworkAccess.Internet).Subscribe(IsConnectedSubject);
            // Waits for two quiet seconds after the last filter change, then drops repeats. Typing
            // "ab" then "abc" within two seconds yields one Search("abc"). An error is logged and
            // ends this Rx subscription. Throttle emits off the UI thread, which is why Search
            // marshals its list updates to the main thread.
            _d2 = this.WhenValueChanged(x => x.CurrentFilter)
                .Throttle(TimeSpan.FromSeconds(2))
                .DistinctUntilChanged()
                .Subscribe(Search, c =>
                {
                    Logger.WriteError(c);
                });

            // Searches at once with the current filter, bypassing the throttle and the duplicate
            // check.
            SearchCommand = new Command(() =>{Search(CurrentFilter);});
        }

        #endregion ctor

        #region METHODS

        /// <summary>
        /// Only articles whose VoorraadArtikel is true get the action sheet. A null or false flag
        /// falls through to the alert, whose task is not awaited.
        /// </summary>
        public void ArticleTapped()
        {
            if (ArtikelSelectedItem?.Article == null)
                return;

            var sel = ArtikelSelectedItem.Article;

            if (sel.VoorraadArtikel != null)
            {
                if (sel.VoorraadArtikel.Value)
                {
                    UserDialogs.ActionSheet(new TALNOFENActionSheetConfig()
                    {
                        Options = new List<CustomActionSheetOption>() {
                            new CustomActionSheetOption (AppResources.StockManagementViewModel__HISTORIE, new AsyncCommand (async () =>{await LoadHistory (sel.ArtikelId);}, null, Logger)),
                            new CustomActionSheetOption (AppResources.StockManagementViewModel__VOORRAAD, new AsyncCommand(async()=>{await ShowStockMutationPopup(sel); }, null, Logger))
                        }
                    });

                    return;
                }
            }

            UserDialogs.AlertAsync(AppResources.StockManagementViewModel__Artikel_is_geen_voorraad_artikel___);
        }
        public async Task ConnectToSyncServer()
        {
            // Cleared before the login is awaited, so any connectivity value arriving meanwhile
            // sets IsConnected to false. A failed login leaves IsConnected as it is until the next
            // value reaches the subject.
            LoginState = false;

            var login = await mSyncService.LoginAsync();

            if (string.IsNullOrWhiteSpace(login.Item1?.UserId))
                return;

            LoginState = true;
            // Because LoginState is now true, this sets IsConnected to true whatever the latest
            // connectivity value was.
            IsConnectedSubject.OnNext(true);
        }

        public async Task OnGroupSelected()
        {
            if (SelectedGroup == null)
            {
                var lijst = await mArticleService.GetAllAsync(DataExpression);
                Artikelen.Clear();
                Artikelen.AddRange(lijst.Select(q => new ArticleModel(q)));
                return;
            }

            // Restricts the list to the selected group's articles that are not historical
            // (Historie null or false) and have Tonen set. The list contents are replaced, not
            // merged.
            var narts = await mArticleService.GetAllAsync((x) => x.Artikelgroep == SelectedGroup.ArticleGroup.ArtikelGroep
                                                                 && (x.Historie == null || x.Historie == false)
                                                                 && x.Tonen == true);
            Artikelen.Clear();
            Artikelen.AddRange(narts.Select(q => new ArticleModel(q)));
        }
        public async Task ShowStockMutationPopup(StamtabelArtikelen article)
        {
            try
            {
                var articleid = article.ArtikelId;
                // Uses the serviceman's default warehouse. A null quantity becomes 0 through
                // GetValueOrDefault, and without a default warehouse the start value is 0 as well.
                decimal voorraad = CurrentServiceman.StandaardMagazijnid.HasValue
                    ? (await mSMService.getAantal(CurrentServiceman.StandaardMagazijnid.Value, article.ArtikelId)).GetValueOrDefault()
                    : 0m;
                var sm = new {articleid=articleid, CurrentVoorraad = voorraad, mutation = 0};

                var st = new StackLayout
                {
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    BackgroundColor = Color.White
                };

                var lbl = new Label { Text = article.Omschrijving, FontSize = 16, FontAttributes = FontAttributes.Bold };

                st.Children.Add(lbl);

                // Two auto-width columns and five 50-unit rows. The rows hold number, source
                // warehouse, destination warehouse, current stock and mutation amount, in that
                // order, with the label in column 0 and its value in column 1.
                var grid = new Grid
                {
                    ColumnDefinitions = new ColumnDefinitionCollection
                    {
                        new ColumnDefinition{ Width = GridLength.Auto },
                        new ColumnDefinition { Width = GridLength.Auto}
                    },
                    RowDefinitions = new RowDefinitionCollection
                    {
                        new RowDefinition{ Height= 50},
                        new RowDefinition{ Height = 50},
                        new RowDefinition{Height=50},
                        new RowDefinition{Height=50},
                        new RowDefinition{Height=50}
                    }
                };

                grid.Children.Add(new Label { Text = AppResources.NumberLabel }, 0, 0);
                grid.Children.Add(new Label { Text = AppResources.StockManagementViewModel__van }, 0, 1);
                grid.Children.Add(new Label { Text = AppResources.StockManagementViewModel__naar }, 0, 2);
                grid.Children.Add(new Label { Text = AppResources.StockManagementViewModel__VOORRAAD }, 0, 3);
                grid.Children.Add(new Label { Text = AppResources.StockManagementViewModel__Mutatie }, 0, 4);

                grid.Children.Add(new Label { Text = article.Nummer }, 1, 0);

                // Kept in a variable because the source picker rewrites its text with the quantity
                // in the chosen warehouse.
                var csl = new Label { Text = $"{sm.CurrentVoorraad}" };
                grid.Children.Add(csl, 1, 3);

                var dataTemplate = new DataTemplate(() =>
                {
                    var label = new Label();
                    label.SetBinding(Label.TextProperty, "Omschrijving");
                    return label;
                });

                var callv = new ComplexActionsLinkLabel
                {
                    ItemsSource = Stockpiles,
                    ItemTemplate = dataTemplate,
                };
                // Runs when a source warehouse is picked. If the selection is not a
                // StamtabelMagazijn, it looks up the default warehouse by the string form of its
                // id. It then shows that warehouse's name and reloads its quantity into the stock
                // label on the main thread.
                callv.ItemSelectedCommand = new Command(() => {
                    var data = callv.SelectedItem;
                    var stm = data as StamtabelMagazijn;
                    if (!(stm is StamtabelMagazijn))
                        stm = Stockpiles[CurrentServiceman.StandaardMagazijnid.ToString()];
                    callv.Text = stm?.Omschrijving;
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        csl.Text = (await mSMService.getAantal(stm.MagazijnId, sm.articleid))?.ToString();
                    });
                });
                grid.Children.Add(new TALNOFENStackLayout { callv, new TALNOFENDivider() }, 1, 1);

                // The destination picker starts on the default warehouse when one is set. The
                // source picker starts empty, so the user must choose a source before OK can save.
                var callt = new ComplexActionsLinkLabel
                {
                    ItemsSource = Stockpiles,
                    ItemTemplate = dataTemplate,
                    SelectedItem = CurrentServiceman.StandaardMagazijnid.HasValue ? Stockpiles[CurrentServiceman.StandaardMagazijnid] : null,
                    Text = CurrentServiceman.StandaardMagazijnid.HasValue ? Stockpiles[CurrentServiceman.StandaardMagazijnid]?.Omschrijving : null
                };
                callt.ItemSelectedCommand = new Command(() => { callt.Text = (callt.SelectedItem as StamtabelMagazijn)?.Omschrijving; });
                grid.Children.Add(new TALNOFENStackLayout { callt, new TALNOFENDivider() }, 1, 2);

                // The mutation amount starts at 0 on each opening of the popup.
                var sfnud = new SfNumericUpDown { Value = sm.mutation };
                grid.Children.Add(sfnud, 1, 4);

                st.Children.Add(grid);

                // Set when the popup page disappears. The method awaits it so it returns only
                // after the popup is closed, by OK or otherwise.
                var amrse = new AsyncManualResetEvent();

                var pop = new PopupPageViewModel(st);
                // Both pickers need a selection, otherwise OK does nothing. The popup stays open
                // when saving fails. The SfNumericUpDown value goes through double into decimal.
                pop.OkButtonCommand = new Command(async () =>{
                    var van = callv.SelectedItem as StamtabelMagazijn;
                    var naar = callt.SelectedItem as StamtabelMagazijn;
                    if (van == null || naar == null) return;
                    bool resultaat = await mSMService.SetAantal(van.MagazijnId, naar.MagazijnId, sm.articleid, (decimal)(double)sfnud.Value);
                    if (!resultaat) return;
                    // After a successful save, every open popup is closed. This fires
                    // Disappearing, which releases the wait below. The unfiltered history is then
                    // reloaded.
                    if (PopupNavigation.PopupStack.Count > 0) await PopupNavigation.PopAllAsync();
                        await LoadHistory();
                    });
                pop.DisplayName = AppResources.Mutation;
                pop.OkText = AppResources.SaveButton;
                // The popup view model is disposed only after the wait ends, so it stays alive
                // while the page is shown.
                using (pop)
                {
                    // If the page resolved for the view model is not a PopupPage, the method
                    // returns without showing anything.
                    if (!((Navigator.GetPageForViewModel(pop, null)) is Rg.Plugins.Popup.Pages.PopupPage po)) return;
                    po.Disappearing += (s, e) => { amrse.Set(); };
                    await PopupNavigation.PushAsync(po);
                    await amrse.WaitAsync();
                }
            }
            catch (Exception ex)
            {
                
            }
        }

        #endregion METHODS

        #region Overrides

        /// <summary>
        /// Groups with Tonen set are loaded ordered by description. Warehouses are loaded before
        /// the articles, and the base initialization runs last.
        /// </summary>
        protected sealed override async Task OnInitializeAsync(CancellationToken cancellationToken)
        {
            Groepen.Clear();
            var groeps = await mArticleGroupService
                .GetAllOrderByAsync(x => x.Omschrijving, x => x.Tonen == true);
            Groepen.AddRange(groeps.Select(x => new ArticleGroupModel(x)));
            Stockpiles = await DataService.GetEntityObservableCollection<StamtabelMagazijn>();

            var articles = await mArticleService.GetAllAsync(DataExpression);
            Artikelen.Clear();
            Artikelen.AddRange(articles.Select(q => new ArticleModel(q)));

            await base.OnInitializeAsync(cancellationToken);
        }

        protected override async Task OnActivateAsync(CancellationToken cancellationToken)
        {
            // Logs in first, so LoginState is settled before scanner input and history loading
            // start.
            await ConnectToSyncServer();

            // The old subscription is released first, so a repeated activation does not feed each
            // scan twice.
            _scannerdisposable?.Dispose();
            // A device with SDK scanner support delivers whole scan strings. Otherwise single key
            // presses arrive and are assembled in OnKeyPress.
            if (mScanner.SdkScannerSupported)
                _scannerdisposable = mScanner.ScanObservable?.Subscribe(OnScanResult);
            else
                _scannerdisposable = mScanner.KeyPressObservable?.Subscribe(OnKeyPress);

            // Loads the history of all articles, not one article.
            await LoadHistory();

            await base.OnActivateAsync(cancellationToken);
        }

        protected override Task OnDeactivateAsync(bool close, CancellationToken cancellationToken)
        {
            // Unhooked so scans or key presses do not change the filter while the screen is
            // inactive.
            _scannerdisposable?.Dispose();
            return base.OnDeactivateAsync(close, cancellationToken);
        }

        protected override void Dispose(bool disposing)
        {
            // Makes repeated Dispose calls do nothing.
            if (_disposed)
            {
                return;
            }

            _disposed = true;
            // Managed subscriptions are released only on an explicit dispose. The subject is
            // disposed after the subscription that reads it.
            if (disposing)
            {
                _d3?.Dispose();
                _d2?.Dispose();
                mDisposable?.Dispose();
                _d?.Dispose();
                IsConnectedSubject.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Throws ObjectDisposedException naming the runtime type once Dispose has run.
        /// </summary>
        protected virtual void ThrowIfDisposed()
        {
            if (_disposed)
            {
                throw new ObjectDisposedException(GetType().FullName);
            }
        }

        #endregion Overrides

        /// <summary>
        /// Key presses append to the filter character by character, and the throttle waits for the
        /// whole barcode. Null, whitespace and NUL characters are ignored. A key press after a
        /// pause as long as the throttle starts a new filter.
        /// </summary>
        private void OnKeyPress(string input)
        {
            if (string.IsNullOrWhiteSpace(input))
                return;

            if (input == "\0")
                return;

            var now = DateTime.UtcNow;
            // Example: keys "1", "2", "3" arriving less than two seconds apart build the filter
            // "123". A "4" after a three-second pause replaces it with "4".
            if (now - _lastKeyPress >= TimeSpan.FromSeconds(2))
                CurrentFilter = input;
            else
                CurrentFilter += input;
            _lastKeyPress = now;
        }

        /// <summary>
        /// Clears any open popups without animation, then pushes the scanner popup. Each scan
        /// result from it lands in CurrentFilter.
        /// </summary>
        public async void Scan()
        {
            try
            {
                var pag = Navigator.GetPageForViewModel(typeof(ScannerViewModel), null);

                if (PopupNavigation.PopupStack.Count > 0)
                    await PopupNavigation.PopAllAsync(false);

                await PopupNavigation.PushAsync(pag as Rg.Plugins.Popup.Pages.PopupPage);
                // The scanner makes its ScanObservable when the push activates it.
                if (pag.BindingContext is ScannerViewModel vm)
                    vm.ScanObservable.Subscribe(OnScanResult);
            }
            catch (Exception e)
            {
                // Logs the error and rethrows it.
                Logger.WriteError(e);
                throw;
            }
        }

        /// <summary>
        /// Each read creates a new Command that calls Scan.
        /// </summary>
        public Command ScanCommand => new Command(()=>Scan());

        /// <summary>
        /// A null result is ignored. Otherwise the trimmed text becomes the filter, so the search
        /// runs about two seconds later through the throttle. Scanning the same code twice in a row
        /// changes nothing, because the setter ignores equal values.
        /// </summary>
        private void OnScanResult(string input)
        {
            if (input == null)
                return;

            CurrentFilter = input.Trim();
        }
        /// <summary>
        /// Converts each mutation to a StockHistoryItem concurrently. Task.WhenAll keeps the input
        /// order, and the whole History collection is then replaced.
        /// </summary>
        private async Task LoadHistory()
        {
            var history = await mSMService.GetHistorie();
            var data = await Task.WhenAll(history.Select( c => StockHistoryItem.FromMutatie(c, mArticleService)));
            History = new AsyncObservableCollection<StockHistoryItem>(data);
        }
        /// <summary>
        /// Same as the overload above, but only for the given article. It is used from the action
        /// sheet in ArticleTapped.
        /// </summary>
        private async Task LoadHistory(Guid articleId)
        {
            var history = await mSMService.GetHistorie(articleId);
            var data = await Task.WhenAll(history.Select(c => StockHistoryItem.FromMutatie(c, mArticleService)));
            History = new AsyncObservableCollection<StockHistoryItem>(data);
        }
        /// <summary>
        /// Called by the throttled subscription and by SearchCommand. Blank text falls back to
        /// DataExpression. Otherwise the match is case-insensitive: the text is lowercased and
        /// checked as a substring of the lowercased number, search code or description. Example:
        /// "ab" matches number "AB-100". Historical and hidden articles are excluded.
        /// </summary>
        private async void Search(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                var lijst = await mArticleService.GetAllAsync(DataExpression);
                Device.BeginInvokeOnMainThread(() =>
                {
                    Artikelen.Clear();
                    Artikelen.AddRange(lijst.Select(q => new ArticleModel(q)));
                });
                return;
            }
            text = text.ToLower();
            var narts = await mArticleService.GetAllAsync((x) =>
                                          (x.Historie == null || x.Historie == false)
                && x.Tonen == true
                && ((x.Nummer != null && x.Nummer.ToLower().Contains(text) == true)
                       || (x.Zoekcode != null && x.Zoekcode.ToLower().Contains(text) == true)
                       || (x.Omschrijving != null && x.Omschrijving.ToLower().Contains(text) == true)));

            // The results are applied on the main thread, because the throttled caller runs on a
            // timer thread.
            Device.BeginInvokeOnMainThread(() =>
            {
                Artikelen.Clear();
                Artikelen.AddRange(narts.Select(q => new ArticleModel(q)));
            });
        }
    }
}

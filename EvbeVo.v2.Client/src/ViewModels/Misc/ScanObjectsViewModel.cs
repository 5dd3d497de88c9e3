/*
 * Looks up inspection objects by a code that is scanned or typed in, and shows what is found.
 * Codes come from the device scanner while the screen is active, or from a popup scanner opened by
 * Scan. Both sources pass through OnScanResult, which may narrow the code with a configured
 * pattern, stores it in SearchQuery and calls ShowResult. The search command runs ShowResult on
 * the current SearchQuery directly. ShowResult sends a SQL text to the "CustomSQL" API, fills
 * ScanResultList and, when exactly one row comes back, opens it through OpenObject; open popups
 * are closed once a lookup ends.
 */
using Caliburn.Micro;
using DynamicData;
using EvbeVo.v2.Client.Extensions.Annotations;
using Newtonsoft.Json.Linq;
using Nito.AsyncEx;
using Rg.Plugins.Popup.Pages;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;
using EvbeVo.v2.Shared.Common;
using EvbeVo.v2.Client.BusinessLogic.Interfaces;
using EvbeVo.v2.Client.Extensions.Helper;
using EvbeVo.v2.Client.Interfaces.MobileService;
using EvbeVo.v2.Client.Controls;
using EvbeVo.v2.Client.Localization;
using EvbeVo.v2.Client.ViewModels.Generic;
using EvbeVo.v2.Client.BusinessLogic;

namespace EvbeVo.v2.Client.ViewModels.Misc
{
    [UsedImplicitly]
    public class ScanObjectsViewModel : CYSANOScreen
    {
        private readonly ISyncService _syncService;
        private readonly IScanner _scanner;
        private readonly IPdaMobileServiceClient mMobileServiceClient;

        /// <summary>
        /// Hardware scanner subscription; it is replaced on each activation and disposed on
        /// deactivation.
        /// </summary>
        private IDisposable? _scannerSubscription;
        private ObservableCollection<ScanObjectModel> _ScanResultList = new ObservableCollection<ScanObjectModel>();
        public ObservableCollection<ScanObjectModel> ScanResultList
        {
            get => _ScanResultList;
            set
            {
                if (Equals(_ScanResultList, value)) return;
                _ScanResultList = value;
                OnPropertyChanged();
            }
        }

        private ScanObjectModel? _SelectedScanResult;
        public ScanObjectModel? SelectedScanResult
        {
            get => _SelectedScanResult;
            set
            {
                if (Equals(_SelectedScanResult, value)) return;
                _SelectedScanResult = value;
                OnPropertyChanged();
            }
        }

        private string? _SearchQuery;
        public string? SearchQuery
        {
            get => _SearchQuery;
            set
            {
                if (string.Equals(_SearchQuery, value, StringComparison.Ordinal)) return;
                _SearchQuery = value;
                OnPropertyChanged();
            }
        }

        public ICommand ScanCommand => new AsyncCommand(Scan);

        private ICommand? _SearchCommand;
        public ICommand? SearchCommand
        {
            get => _SearchCommand;
            set
            {
                if (Equals(_SearchCommand, value)) return;
                _SearchCommand = value;
                OnPropertyChanged();
            }
        }

        public ScanObjectsViewModel(
            ISyncService syncService,
            IScanner scanner,
            IPdaMobileServiceClient mobileServiceClient,
            IAPKLogger logger)
        {
            _syncService = syncService;
            _scanner = scanner;
            mMobileServiceClient = mobileServiceClient;

            // Exceptions thrown by a search are passed to the logger rather than escaping the
            // command.
            SearchCommand = new AsyncCommand(SearchAsync, errorHandler: logger);
        }

        private Task SearchAsync()
        {
            return ShowResult(SearchQuery);
        }

        protected override async Task OnActivateAsync(CancellationToken cancellationToken)
        {
            if (_scanner.SdkScannerSupported)
            {
                // Disposing the previous subscription first keeps a repeated activation from
                // leaving two handlers, each of which would run its own lookup for the same scan.
                _scannerSubscription?.Dispose();
                // When ScanObservable is null the subscription stays null, and no scans reach this
                // screen.
                _scannerSubscription = _scanner.ScanObservable?.Subscribe(OnScanResult);
            }

            // Login is awaited before base activation, so the screen finishes activating only
            // after the sync service has logged in.
            await _syncService.LoginAsync();

            await base.OnActivateAsync(cancellationToken);
        }

        protected override Task OnDeactivateAsync(bool close, CancellationToken cancellationToken)
        {
            if (_scanner.SdkScannerSupported)
            {
                _scannerSubscription?.Dispose();
            }

            return base.OnDeactivateAsync(close, cancellationToken);
        }

        /// <summary>
        /// Shared handler for hardware and popup scans; a null code is ignored.
        /// </summary>
        private async void OnScanResult(string? obj)
        {
            if (obj == null)
                return;

            if (!string.IsNullOrWhiteSpace(ConfigFile.BarcodeRegex))
            {
                try
                {
                    // If the configured pattern matches the trimmed code, capture group 1 replaces
                    // it. For example, a pattern "^OBJ-(\d+)$" turns "OBJ-123" into "123". When
                    // there is no match, the code is kept untrimmed.
                    var re = new Regex(ConfigFile.BarcodeRegex);
                    var match = re.Match(obj.Trim());
                    if (match.Success)
                    {
                        obj = match.Groups[1].Value;
                    }
                }
                catch (Exception)
                {
                    // Invalid regex, silently ignore
                }
            }

            // A scan equal to the current query (ordinal, case-sensitive) runs no new lookup. It
            // only closes any open popups, such as the scanner popup.
            if (SearchQuery?.Equals(obj) ?? false)
            {
                if (PopupNavigation.PopupStack.Count > 0)
                {
                    await PopupNavigation.PopAllAsync(false);
                }
                return;
            }

            // Storing the code shows it in the search field and makes a repeat scan of the same
            // code take the early return above.
            SearchQuery = obj;
            await ShowResult(obj);
        }

        public async Task Scan()
        {
            try
            {
                // Opens the scanner popup and subscribes to its scans once navigation has
                // completed. Its results go through the same OnScanResult path as hardware scans.
                var viewmodel = new ScannerViewModel();
                await PopupNavigation.NavigateToViewModelAsync(viewmodel);
                viewmodel.ScanObservable.Subscribe(OnScanResult);
            }
            catch (Exception ex)
            {
                Logger.WriteError(ex);
            }
        }

        private async Task ShowResult(string? obj)
        {
            try
            {
                if (obj != null)
                {
                    // Without internet access, or with an expired token, only an alert is shown
                    // and no query is sent. The finally block still closes popups.
                    if (Connectivity.NetworkAccess != NetworkAccess.Internet)
                    {
                        await UserDialogs.AlertAsync(AppResources.ConnectionUnavailable);
                    }
                    else if (mMobileServiceClient.HasTokenExpired())
                    {
                        await UserDialogs.AlertAsync(AppResources.TokenExpired);
                    }
                    else
                    {
                        // The code is trimmed and uppercased. Single quotes are doubled later so
                        // the code stays inside the SQL string literal, for example O'B becomes
                        // O''B.
                        var res = obj.Trim().ToUpper();

                        // The query returns at most 25 active objects whose number matches the
                        // code, each joined to its latest inspection result through the per-object
                        // maximum inspection date. The column aliases equal the ScanObjectModel
                        // property names, so ToObject can map the rows. The text is wrapped in
                        // double quotes before it becomes a JToken.
                        var sql = JToken.FromObject("\"" + $@"
    SELECT top 25
    Relatie = r.naam + ' ' + ISNULL(r.Naam2,'') + ', ' + r.bezoekadres  + ', ' + r.bezoekpostcode + ', ' + r.bezoekplaats + ', (' + ISNULL(kl.Omschrijving, '') + ')'
    ,DisplayString = ISNULL(ko.nummer, '') + ', ' + ko.Soort + ', ' + ko.Type
    ,Bouwjaar = ko.Bouwjaar
    ,Lokatie = ko.LokatiePad
    ,Status = kr.Status
    ,Keuringsdatum = kr.keuringsdatum
    ,Vervolgactie = vv.omschrijving
    ,Monteur = kr.keurmeester
    ,Opmerking = kr.opmerkingen
    ,Serviceorder = so.nummer
    ,Advies = dbo.fnAdviezenPerKeuring(kr.keuringsResultaatId, 1)
    FROM
    [KeuringsObject_Categorie_Soort_Merk_Type_Lokatie] ko
    LEFT JOIN relatie r ON r.relatieId = ko.relatieId
    LEFT JOIN (SELECT MAX(keuringsdatum) as MaxDate, keuringsobjectid FROM keuringsResultaat GROUP BY keuringsObjectId) krmax ON krmax.keuringsObjectId = ko.keuringsObjectId
    LEFT JOIN keuringsResultaat kr on krmax.keuringsObjectId = kr.keuringsObjectId AND krmax.MaxDate = kr.keuringsdatum
    LEFT JOIN serviceOrder so on so.serviceOrderId = kr.serviceOrderId
    LEFT JOIN keuzeLijst kl on kl.lijstid = r.klantType AND kl.GroepId = 1009
	LEFT JOIN stamtabelKeuringsResultaatVervolgAktie vv on vv.vervolgAktieId = kr.vervolgAktieId
    WHERE ko.actief = 1 AND ko.Nummer LIKE '" + res.Replace("'", "''") + @"'
                    " + "\"");
                        try
                        {
                            var result = await _syncService.Client.InvokeApiAsync("CustomSQL", sql);
                            var res2 = result.ToObject<List<ScanObjectModel>>();
                            // Earlier results are cleared before the new ones are added. An empty
                            // result leaves the list empty and shows a toast naming the code.
                            ScanResultList.Clear();
                            if (res2 != null && res2.Any())
                            {
                                ScanResultList.AddRange(res2);
                            }
                            else
                            {
                                OnUIThread(() =>
                                {
                                    UserDialogs.Toast(string.Format(AppResources.ScanObjectsViewModel_code_niet_gevonden___0_, res));
                                });
                            }

                            // Refresh notifies the bindings after the list has been changed.
                            Refresh();
                            // A single match opens directly. Because OpenObject waits until its
                            // popup disappears, the finally block runs only after that popup has
                            // closed.
                            if (ScanResultList.Count == 1)
                            {
                                await OpenObject(ScanResultList[0]);
                            }
                        }
                        catch (Exception e)
                        {
                            // On a failed call or mapping, a toast is shown and the exception is
                            // logged. The return still passes through the finally block.
                            OnUIThread(() =>
                            {
                                UserDialogs.Toast(AppResources.ScanObjectsViewModel_Error_gevonden);
                            });
                            Logger.WriteError(e);
                            return;
                        }
                    }
                }
            }
            finally
            {
                // This runs on every path, including the alerts and errors, so a scanner popup
                // left open by Scan is closed after each lookup.
                if (PopupNavigation.PopupStack.Count > 0)
                {
                    await PopupNavigation.PopAllAsync(false);
                }
            }
        }

        /// <summary>
        /// Opens the selected row in the details popup.
        /// </summary>
        public void ItemTapped()
        {
            if (SelectedScanResult != null)
                OpenObject(SelectedScanResult);
        }

        /// <summary>
        /// Builds a form with one row per public property of the model, showing the property name
        /// and its value text. A null value leaves the value label empty. The returned task
        /// completes only when the popup disappears.
        /// </summary>
        public async Task OpenObject(ScanObjectModel ko)
        {
            var tableSection = new TableSection("Data");
            var tableView = new TableView
            {
                Root = new TableRoot { tableSection },
                Intent = TableIntent.Form,
                HasUnevenRows = true
            };

            foreach (var property in ko.GetType().GetProperties())
            {
                tableSection.Add(new ViewCell
                {
                    View = new TALNOFENStackLayout
                    {
                        new Label
                        {
                            Text = property.Name,
                            TextColor = Color.Accent
                        },
                        new Label
                        {
                            Text = property.GetValue(ko, null)?.ToString()
                        }
                    }
                });
            }

            // The Disappearing handler sets this event. Waiting on it makes callers resume only
            // after the popup closes, and the using-scoped view model is disposed only after that.
            var asmre = new AsyncManualResetEvent();
            using var viewModel = new PopupPageViewModel(tableView);
            var popupPage = Navigator.GetPageForViewModel(viewModel, null) as PopupPage;
            popupPage!.Disappearing += (s, e) => asmre.Set();
            await PopupNavigation.PushAsync(popupPage);

            await asmre.WaitAsync();
        }

        public override string Title => AppResources.ScanObjectsViewModel__ScanObjects;
    }

    /// <summary>
    /// One result row from the CustomSQL query, deserialized by name. Any property rename must be
    /// matched by the column alias in the SQL text.
    /// </summary>
    public class ScanObjectModel
    {
        public string? Relatie { get; set; }
        public string? DisplayString { get; set; }
        public short? Bouwjaar { get; set; }
        public string? Lokatie { get; set; }
        public string? Status { get; set; }
        public DateTime? Keuringsdatum { get; set; }
        public string? Vervolgactie { get; set; }
        public string? Monteur { get; set; }
        public string? Opmerking { get; set; }
        public string? Serviceorder { get; set; }
        public string? Advies { get; set; }
    }
}

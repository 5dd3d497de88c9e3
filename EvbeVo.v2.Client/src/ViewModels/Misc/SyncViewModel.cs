/*
 * Runs sync and support actions against the sync service and shows their progress through bindable
 * state properties. SyncData handles every action. It locks the screen, checks the network and
 * then the server, and logs in. For a new database the login is interactive through Login;
 * otherwise it uses stored credentials. It then dispatches on SyncAction and restores the menu and
 * button in its finally block. The action sheets from ShowMenu and ShowSupportMenu reach SyncData
 * through SyncDataFromMenu, and their handles live in a shared CompositeDisposable released on
 * Dispose. While a sync runs, _syncLockdown makes CanCloseAsync keep the screen open.
 */
using Acr.UserDialogs;
using EvbeVo.v2.Client.BusinessLogic;
using EvbeVo.v2.Client.BusinessLogic.DataSync;
using EvbeVo.v2.Client.BusinessLogic.Interfaces;
using EvbeVo.v2.Client.Extensions;
using EvbeVo.v2.Client.Extensions.Annotations;
using EvbeVo.v2.Client.Extensions.Helper;
using EvbeVo.v2.Client.Interfaces.MobileService;
using EvbeVo.v2.Client.Localization;
using EvbeVo.v2.Client.ViewModels.Generic;
using EvbeVo.v2.Client.ViewModels.Home;
using static EvbeVo.v2.Shared.Common.Constantes;
using Caliburn.Micro;
using Caliburn.Micro.Xamarin.Forms;
using Nito.AsyncEx;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace EvbeVo.v2.Client.ViewModels.Misc {
    /// <summary>
    /// Every bindable property here raises change notification only when the new value differs from
    /// the stored one, so the repeated resets inside SyncData do not re-notify bindings needlessly.
    /// </summary>
    public class SyncViewModel : CYSANOScreen {
        /// <summary>
        /// Collects the handles returned by UserDialogs.ActionSheet in ShowMenu and
        /// ShowSupportMenu, so disposing this view model disposes any sheet still held.
        /// </summary>
        private readonly CompositeDisposable _disposable;
        private readonly ISyncService mSyncService;
        private readonly ILocalConfigService mLocalConfigService;
        private readonly IPdaMobileServiceClient mMobileServiceClient;
        #region Constructor and Destructor
        /// <summary>
        /// Set on the first Dispose call; later calls return at once, so the disposable set and the
        /// base class are disposed only once.
        /// </summary>
        private bool _disposed;

        public SyncViewModel(ISyncService syncService, IPdaMobileServiceClient mobileServiceClient, ILocalConfigService localConfigService) {
            mSyncService = syncService;
            _disposable = new CompositeDisposable();
            mMobileServiceClient = mobileServiceClient;
            mLocalConfigService = localConfigService;
        }

        public override string Title => AppResources.SyncViewModel__Sync;

        protected override void Dispose(bool disposing) {
            if (_disposed)
                return;

            _disposed = true;

            if (disposing) {
                _disposable.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Throws ObjectDisposedException carrying the runtime type's full name once Dispose has
        /// run.
        /// </summary>
        protected void ThrowIfDisposed() {
            if (_disposed)
                throw new ObjectDisposedException(GetType().FullName);
        }

        #endregion Constructor and Destructor

        private string currentSyncAction;
        private string syncNote;

        /// <summary>
        /// When true at activation, OnActivateAsync starts a full data sync on its own. The flag is
        /// cleared before that sync starts, so one request yields one run.
        /// </summary>
        private bool directSync;


        /// <summary>
        /// True only while SyncData runs: set at its start, cleared in its finally block, and read
        /// by CanCloseAsync to block closing mid-sync.
        /// </summary>
        private bool _syncLockdown;

        public string CurrentSyncAction {
            get => currentSyncAction;
            set {
                if (string.Equals(currentSyncAction, value))
                    return;
                currentSyncAction = value;
                OnPropertyChanged();
            }
        }

        public string SyncNote {
            get => syncNote;
            set {
                if (string.Equals(syncNote, value))
                    return;
                syncNote = value;
                OnPropertyChanged();
            }
        }

        public bool DirectSync {
            get => directSync;
            set {
                if (directSync == value)
                    return;
                directSync = value;
                OnPropertyChanged();
            }
        }

        private string syncURL;

        public string SyncURL {
            get => syncURL;
            set {
                if (string.Equals(syncURL, value))
                    return;
                syncURL = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// A new command is built on every read; running it navigates back, and errors go to the
        /// Logger passed in.
        /// </summary>
        public ICommand FolderCommand {
            get {
                return new AsyncCommand(async () => {
                    await Navigator.GoBackAsync(true);
                }, null, Logger);
            }
        }

        public Command MenuCommand {
            get {
                return new Command(ShowMenu);
            }
        }

        public ICommand OpenConfigurationCommand {
            get {
                return new AsyncCommand(
                    async () => {
                        await Navigator.NavigateToViewModelAsync<ConfigurationViewModel>();
                    }, null, Logger);
            }
        }

        /// <summary>
        /// Called by convention rather than from code here; always runs the full
        /// SyncAction.SyncData path.
        /// </summary>
        [UsedImplicitly]
        public async Task OnSyncButtonClicked() {
            await SyncData(SyncAction.SyncData);
        }

        protected override async Task OnActivateAsync(CancellationToken cancellationToken) {
            // Refreshes the bound URL from the config file on every activation, before any direct
            // sync uses it.
            SyncURL = ConfigFile.SyncUrl;

            // The screen stays awake while this page is active; OnDeactivateAsync turns this off
            // again.
            DeviceDisplay.KeepScreenOn = true;
            if (DirectSync) {
                DirectSync = false;
                await SyncData(SyncAction.SyncData);
            }
            await base.OnActivateAsync(cancellationToken);
        }

        protected override async Task OnDeactivateAsync(bool close, CancellationToken cancellationToken) {
            await base.OnDeactivateAsync(close, cancellationToken);
            DeviceDisplay.KeepScreenOn = false;
        }

        /// <summary>
        /// The three indicators share one scale set by SyncData: 0 reset, 1 in progress, 2
        /// succeeded, 3 failed. For example, with no network StateNetworkReachable goes 0, 1, 3
        /// while StateServerReachable stays 0 because the server check is skipped.
        /// </summary>
        private int stateNetworkReachable;

        public int StateNetworkReachable {
            get => stateNetworkReachable;
            set {
                if (stateNetworkReachable == value)
                    return;
                stateNetworkReachable = value;
                OnPropertyChanged();
            }
        }

        private int stateServerReachable;

        public int StateServerReachable {
            get => stateServerReachable;
            set {
                if (stateServerReachable == value)
                    return;
                stateServerReachable = value;
                OnPropertyChanged();
            }
        }

        private int stateSyncDone;

        public int StateSyncDone {
            get => stateSyncDone;
            set {
                if (stateSyncDone == value)
                    return;
                stateSyncDone = value;
                OnPropertyChanged();
            }
        }

        private bool syncButtonEnabled = true;

        public bool SyncButtonEnabled {
            get => syncButtonEnabled;
            set {
                if (syncButtonEnabled == value)
                    return;
                syncButtonEnabled = value;
                OnPropertyChanged();
            }
        }

        public void OptimizeDatabase() {
            using (var indicator = UserDialogs.Progress("Database wordt geoptimaliseerd een moment geduld a.u.b.")) {
                IoC.Get<IDataService>().ExecuteQuery("pragma optimize;");
            }
        }

        /// <summary>
        /// Runs SQLite's vacuum, which rebuilds the database file, behind a progress dialog that
        /// closes when the query returns.
        /// </summary>
        public void ReorganizeDatabase() {
            using (var indicator = UserDialogs.Progress("Database wordt georganiseerd een moment geduld a.u.b.")) {
                IoC.Get<IDataService>().ExecuteQuery("pragma vacuum;");
            }
        }

        /// <summary>
        /// Numbering starts at 1, so default(SyncAction), value 0, matches no case in SyncData and
        /// ends in its ArgumentOutOfRangeException branch.
        /// </summary>
        public enum SyncAction {
            SyncData = 1,
            PushData,
            MakeBackup,
            DBtoBackoffice,
            LogfileToBackoffice,
            OperationsToXml,
            OplossenSyncErrors,
            DeleteDatabase,
            SyncMasterDataOnly,
            RemoveStaleData
        }

        private SyncProcessStep currentProcessStep;

        public SyncProcessStep CurrentProcessStep {
            get => currentProcessStep;
            set {
                if (currentProcessStep == value)
                    return;
                currentProcessStep = value;
                NotifyOfPropertyChange(nameof(CurrentProcessStep));
            }
        }

        private bool syncError;

        public bool SyncError {
            get => syncError;
            set {
                if (syncError == value)
                    return;
                syncError = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Single entry point for all actions. A failed run ends with SyncError true and a closing
        /// alert, but the two login failures return early and skip that alert. Exceptions other
        /// than UriFormatException are logged and rethrown after the finally block restores the UI.
        /// </summary>
        public async Task SyncData(SyncAction syncAction) {
            // Kept outside the try so the finally block can dispose the process-step subscription
            // even when setup fails partway.
            IDisposable dis = null;
            try {
                _syncLockdown = true;
                // Menu and sync button stay disabled until the finally block, so a second action
                // cannot start while this one runs.
                StateManager.IsMenuEnabled = false;
                SyncButtonEnabled = false;
                var clientInizialized = false;

                CurrentProcessStep = SyncProcessStep.NotActive;
                // Mirrors the service's step stream into CurrentProcessStep. The method also sets
                // steps itself, so the last writer wins.
                dis = mSyncService.CurrentProcessStep.Subscribe(c => {
                    CurrentProcessStep = c;
                });

                // Clears the state of any previous run before this run reports anything.
                SyncError = false;
                CurrentSyncAction = syncAction.ToString();
                StateNetworkReachable = 0;
                StateServerReachable = 0;
                StateSyncDone = 0;
                SyncNote = "";

                CurrentProcessStep = SyncProcessStep.NetworkCheck;

                StateNetworkReachable = 1;
                // Any value other than None counts as reachable, including Unknown or local-only
                // access; the server check below is the real test.
                bool networkReachable = Connectivity.NetworkAccess != NetworkAccess.None;
                StateNetworkReachable = networkReachable ? 2 : 3;

                if (networkReachable) {
                    // Only runs when the network is up; otherwise clientInizialized stays false
                    // and the login and dispatch block is skipped.
                    clientInizialized = await Functions.CheckServerConnection(SyncURL);

                    StateServerReachable = clientInizialized ? 2 : 3;
                }
                bool syncDone;

                if (networkReachable && clientInizialized) {
                    StateSyncDone = 1;
                    syncDone = false;
                    CurrentProcessStep = SyncProcessStep.LoginCheck;
                    // Reloads the stored user config from file when no password is held in memory,
                    // for example after the app restarts.
                    if (string.IsNullOrWhiteSpace(mSyncService.UserConfig?.Password))
                        mSyncService.UserConfig = await mLocalConfigService.GetUserConfigFromFile();

                    mSyncService.PreloadConfigAsync(false);
                    // With a new database there are no stored credentials to trust, so the user
                    // must log in through the popup before the service is initialised.
                    if (mSyncService.NewDatabase) {
                        // Falls back to a built-in URL when the config file has no usable sync
                        // URL.
                        SyncURL = !string.IsNullOrWhiteSpace(ConfigFile?.SyncUrl) ? ConfigFile?.SyncUrl : "http://sync.example/";
                        await mSyncService.InitializeClient(SyncURL);
                        // Login returns null when the user cancels, and this sync then stops as a
                        // failure.
                        if (await Login(SyncURL) == null) {
                            SyncError = true;
                            StateSyncDone = 3;
                            return;
                        }
                        mSyncService.SyncURL = SyncURL;
                        await mSyncService.InitAsync();
                    }
                    else {
                        // Existing database: logs in with the current serviceman's login name and
                        // the password held in UserConfig, showing the service's message on
                        // failure.
                        var (user, message) = await mSyncService.LoginAsync(CurrentServiceman?.Inlognaam, mSyncService.UserConfig.Password);
                        if (user == null) {
                            SyncError = true;
                            StateSyncDone = 3;
                            UserDialogs.Alert(message);
                            return;
                        }
                    }
                    mSyncService.SyncURL = SyncURL;

                    switch (syncAction) {
                        case SyncAction.SyncData:
                            (syncDone, SyncNote) = await mSyncService.SyncAsync();
                            if (syncDone) {
                                CurrentProcessStep = SyncProcessStep.Done_InitDataBinding;
                                var homeViewModel = IoC.Get<HomeViewModel>();
                                homeViewModel.LoadModules();
                                homeViewModel.AddOptionalMenuItems();
                                mSyncService.Store.ExecuteQuery("PRAGMA synchronous = NORMAL");
                            }

                            // The reload flag is added only when absent, whether or not the sync
                            // succeeded, so a repeated sync does not add the key twice.
                            if (StateManager.VolatileStateData.TryGetValue("RELOADSERVICEORDERS", out _) == false)
                                StateManager.VolatileStateData.Add("RELOADSERVICEORDERS", true);
                            break;
                        case SyncAction.PushData:
                            (syncDone, SyncNote) = await mSyncService.SyncAsync(true);
                            break;
                        case SyncAction.MakeBackup:
                            syncDone = await StoreOperations.BackupDbToServerAsync(mSyncService, DataService);
                            break;
                        case SyncAction.DBtoBackoffice: {
                            // Uploads the database and config as one zip and then mails the
                            // helpdesk; only the upload result sets syncDone, and the mail result
                            // is ignored.
                            var resulTuple1 = await StoreOperations.ApplicationFileToBackofficeAsync(mSyncService, CurrentServiceman, "localStore.zip", mSyncService.DbName, mSyncService.ConfigName);
                            await StoreOperations.SendEmailToHelpdesk(DataService, "localStore.zip", mSyncService.DbName, string.Empty);
                            syncDone = resulTuple1.Item1;
                            break;
                        }
                        case SyncAction.LogfileToBackoffice: {
                            var logFiles = new List<string>() {
                                "Tornevel.log"
                            };
                            // Here both the upload and the mail must succeed. Only then are the
                            // listed log files deleted from the app data directory.
                            var resultTuple2 = await StoreOperations.ApplicationFileToBackofficeAsync(mSyncService, CurrentServiceman, "Ignislog.zip", logFiles.ToArray());
                            var res = await StoreOperations.SendEmailToHelpdesk(DataService, "Ignislog.zip", "Logfile", string.Empty);
                            syncDone = resultTuple2.Item1 && res;
                            if (syncDone)
                                logFiles.ForEach(f => File.Delete(Path.Combine(FileSystem.AppDataDirectory, f)));

                            break;
                        }
                        case SyncAction.OperationsToXml:
                            // If the XML export fails, no upload happens and syncDone keeps the
                            // false set before the switch, so the run reports failure.
                            if (await StoreOperations.OperationsTableToXml("Backup.Operations")) {
                                var resultTuple = await StoreOperations.ApplicationFileToBackofficeAsync(mSyncService, CurrentServiceman, "Backup.Operations.zip");
                                syncDone = resultTuple.Item1;
                            }
                            break;
                        case SyncAction.OplossenSyncErrors:
                            // When pushing changes fails, the operations table is exported and
                            // uploaded for inspection, but syncDone stays false and the run
                            // reports failure.
                            if (!(await mSyncService.PushChangesAsync(true)).Item1) {
                                if (await StoreOperations.OperationsTableToXml("Backup.Operations")) {
                                    await StoreOperations.ApplicationFileToBackofficeAsync(mSyncService, CurrentServiceman, "Backup.Operations.zip");
                                }
                            }
                            else {
                                syncDone = true;
                            }

                            break;
                        case SyncAction.DeleteDatabase:
                            syncDone = await StoreOperations.DatabaseDelete();
                            break;
                        case SyncAction.SyncMasterDataOnly:
                            (syncDone, SyncNote) = await mSyncService.ReSyncMasterData(true);
                            break;
                        case SyncAction.RemoveStaleData:
                            (syncDone, SyncNote) = await mSyncService.CleanupStaleDataAsync(new DateTime(1970, 1, 1));
                            break;
                        default:
                            // Reached for values outside the enum, such as 0; the generic catch
                            // logs it and rethrows.
                            throw new ArgumentOutOfRangeException(nameof(syncAction), syncAction, null);
                    }

                    await Task.Yield();
                    SyncError = !syncDone;
                    StateSyncDone = syncDone ? 2 : 3;
                    // Success returns here, so the SyncError assignment below and the final alert
                    // only apply to failed runs.
                    if (!SyncError) {
                        CurrentProcessStep = SyncProcessStep.Done_Ok;
                        return;
                    }
                }

                // Reached when the network or server check failed, or after a failed action; it
                // ensures the closing alert is shown.
                SyncError = true;
            }
            catch (UriFormatException) {
                await UserDialogs.AlertAsync("Incorrect sync uri!");
            }
            catch (Exception ex) {
                // Failure state is set before rethrowing so bindings show the error even though
                // the caller receives the exception.
                SyncError = true;
                StateSyncDone = 3;
                Logger.WriteError(ex);
                throw;
            }
            finally {
                // Optimising after each sync needs both the debug mode and the optimisation
                // preference to be on.
                if (Preferences.Get("DebugMode", false) && Preferences.Get("DatabaseOptimisationAfterSync", false)) {
                    IoC.Get<IDataService>().ExecuteQuery("pragma optimize;");
                }
                SyncButtonEnabled = true;
                StateManager.IsMenuEnabled = true;
                _syncLockdown = false;
                // Ends the step subscription so later service updates no longer change this
                // screen.
                dis?.Dispose();
            }

            // Runs after the finally block. It is not reached by the early returns in the login
            // checks or by a rethrown exception.
            if (SyncError) {
                UserDialogs.Alert("_Fout opgetreden bij het Sync'en probeer opnieuw ");
            }
        }

        private async Task SyncDataFromMenu(SyncAction syncAction) {
            try {
                await SyncData(syncAction);
            }
            catch (Exception) {
                // Already logged by SyncData; menu handlers have no awaiting caller.
            }
        }

        private void OpenOperationsView() {
            Navigator.For<OperationsViewModel>().Navigate();
        }

        /// <summary>
        /// Top-level sheet. Its handle is added to the shared disposable set, so each time the menu
        /// opens, one more handle is kept until Dispose.
        /// </summary>
        public void ShowMenu() {
            string title = string.Empty;
            _disposable.Add(UserDialogs.ActionSheet(new ActionSheetConfig {
                Title = title,
                Options = new List<ActionSheetOption> {
                        new ActionSheetOption(AppResources.SyncSendOnly, async () => { await SyncDataFromMenu(SyncAction.PushData); }, "fas-paper-plane"),
                        new ActionSheetOption(AppResources.SyncSolveSyncErrors, async () => { await SyncDataFromMenu(SyncAction.OplossenSyncErrors); }, "fas-exclamation-triangle"),
                        new ActionSheetOption(AppResources.SyncSupportMenu, ShowSupportMenu, "fas-bars"),
                 },
                Cancel = new ActionSheetOption(AppResources.CloseButton)
            }));
        }
        /// <summary>
        /// Support actions: the sync-based ones go through SyncDataFromMenu, while optimise,
        /// reorganise, check sync and the operations view run directly without the sync lockdown.
        /// </summary>
        public void ShowSupportMenu() {
            string title = AppResources.SyncSupportMenu;
            _disposable.Add(UserDialogs.ActionSheet(new ActionSheetConfig {
                Title = title,
                Options = new List<ActionSheetOption> {
                        new ActionSheetOption(AppResources.SyncDbToBackoffice, async () =>  { await SyncDataFromMenu(SyncAction.DBtoBackoffice); }, "fas-database"),
                        new ActionSheetOption(AppResources.OptimizeDatabase,  OptimizeDatabase, "fas-database"),
                        new ActionSheetOption(AppResources.ReorganizeDatabase,  ReorganizeDatabase, "fas-database"),
                        new ActionSheetOption("Check sync", mSyncService.CheckOperations, "fas-database"),
                        new ActionSheetOption(AppResources.SyncLogFileToBackoffice, async () =>  { await SyncDataFromMenu(SyncAction.LogfileToBackoffice); }, "far-file-code"),
                        new ActionSheetOption(AppResources.SyncXmlToBackOffice, async () =>  { await SyncDataFromMenu(SyncAction.OperationsToXml); }, "fas-exchange-alt"),
                        new ActionSheetOption(AppResources.ShowSyncRecords, OpenOperationsView, "fas-database"),
                        new ActionSheetOption(AppResources.SyncViewModel_ShowSupportMenu__Force_resync_Master_Data, async () => { await SyncDataFromMenu(SyncAction.SyncMasterDataOnly); }, "fas-tree"),
                        new ActionSheetOption(AppResources.SyncViewModel__Cleanup_database_of_stale_data, async () => { await SyncDataFromMenu(SyncAction.RemoveStaleData); }, "fas-empty"),
                        new ActionSheetOption(AppResources.DeleteDB, async () => { await SyncDataFromMenu(SyncAction.DeleteDatabase); }, "fas-trash-alt"),
                 },
                Cancel = new ActionSheetOption(AppResources.CloseButton)
            }));
        }

        /// <summary>
        /// Binding target for the two Entry fields of the login popup; Username doubles as Login's
        /// result.
        /// </summary>
        private class LoginContext {
            public string Username { get; set; }
            public string Password { get; set; }
        }

        /// <summary>
        /// Shows a login popup and waits until either cancel or a successful login sets the reset
        /// event. Returns the entered username, or null after cancel.
        /// </summary>
        private async Task<string> Login(string syncUrl) {
            AsyncManualResetEvent WaitHandle = new AsyncManualResetEvent(false);
            var content = new StackLayout();
            content.Children.Add(new Entry { Placeholder = AppResources.SyncViewModel__username, Keyboard = Keyboard.Text }.WithBinding(Entry.TextProperty, nameof(LoginContext.Username)));
            content.Children.Add(new Entry { Placeholder = AppResources.SyncViewModel__password, Keyboard = Keyboard.Text, IsPassword = true }.WithBinding(Entry.TextProperty, nameof(LoginContext.Password)));
            var context = new LoginContext();
            content.BindingContext = context;
            using var popupDialog = new PopupPageViewModel(content) {
                CancelButtonCommand = new Command(async () => { await CancelLogin(context, WaitHandle); }),
                CancelText = null,
                OkText = AppResources.LOGIN,
                OkButtonCommand = new Command(async () => { await AfterLogin(syncUrl, context, WaitHandle); }),
            };
            if (Navigator.GetPageForViewModel<PopupPageViewModel>(popupDialog) is PopupPage page) {
                // Tapping the background cannot close the popup, so only the two buttons can end
                // the wait below.
                page.CloseWhenBackgroundIsClicked = false;

                await PopupNavigation.PushAsync(page);
            }
            // Waits with no timeout; a failed login attempt never sets the event, so this keeps
            // waiting while the user retries.
            await WaitHandle.WaitAsync();
            return context?.Username;
        }

        /// <summary>
        /// Clearing Username is what makes Login return null, and setting the event releases the
        /// waiting sync.
        /// </summary>
        private async Task CancelLogin(LoginContext context, AsyncManualResetEvent handle) {
            context.Username = null;
            handle.Set();
            if (PopupNavigation.PopupStack.Count > 0)
                await PopupNavigation.PopAsync();
        }

        /// <summary>
        /// Logs in with the lowercase MD5 hash of the typed password. On failure it shows the
        /// service message, or a generic one if empty, and leaves the popup open without releasing
        /// Login.
        /// </summary>
        private async Task AfterLogin(string syncURL, LoginContext context, AsyncManualResetEvent handle) {
            var filledinPassword = context.Password;
            var (user, message) = await mSyncService.LoginAsync(context.Username, Functions.CalculateMD5Hash(context.Password).ToLower());

            if (string.IsNullOrWhiteSpace(user?.UserId)) {
                if (string.IsNullOrWhiteSpace(message))
                    message = AppResources.INCORRECT;
                await UserDialogs.AlertAsync(message);
                return;
            }

            if (PopupNavigation.PopupStack.Count > 0)
                await PopupNavigation.PopAsync();

            // On success the URL and user details are written into the configs only after the
            // popup is closed, and the event is set last so SyncData resumes with saved settings.
            ConfigFile.SyncUrl = syncURL;
            mSyncService.UserConfig.User = user;
            mSyncService.UserConfig.UserId = user.UserId;
            mSyncService.UserConfig.Token = user.MobileServiceAuthenticationToken;
            mSyncService.UserConfig.InlogNaam = context.Username;
            // Stores the hashed password, which is the value the stored-credential login path
            // later sends as is.
            mSyncService.UserConfig.Password = Functions.CalculateMD5Hash(filledinPassword).ToLower();
            // A user id that does not parse as a Guid leaves MedewerkerGuid as Guid.Empty.
            mSyncService.UserConfig.MedewerkerGuid = Guid.TryParse(user.UserId, out var parsedGuid) ? parsedGuid : Guid.Empty;

            // Saves the app config, then the user config under a name derived from the config
            // name, using the client's serializer settings.
            await ConfigMethods.Save(ConfigFile, mSyncService.ConfigName);
            await ConfigMethods.Save(mSyncService.UserConfig, $"User.{mSyncService.ConfigName}", mSyncService.Client.SerializerSettings);
            handle.Set();
        }

        public override async Task<bool> CanCloseAsync(CancellationToken cancellationToken) {
            // Closing is refused while a sync is running, and the base check is consulted only
            // when no sync is running.
            var result = !_syncLockdown;
            if (result) {
                result = await base.CanCloseAsync(cancellationToken);
            }
            return result;
        }
    }
}

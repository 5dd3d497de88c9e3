/*
 * Drives the splash and login screen. On initialize it disables the menu, builds the login,
 * next-input and start commands, and loads the stored user configuration in the background,
 * falling back from memory to the user config file and then to the legacy file. The login command
 * runs Login, which requests device permissions and prepares logging, activity tracking, sync and
 * the local database. Login then accepts either a day-code override or a user whose stored MD5
 * hash matches. Its three-way result decides whether Continue opens the home screen, an alert is
 * shown, or the sync screen opens directly, while the start command skips login and opens the
 * configuration screen after Continue.
 */
using EvbeVo.v2.Client.BusinessLogic;
using EvbeVo.v2.Client.BusinessLogic.Interfaces;
using EvbeVo.v2.Client.Domain.Entities;
using EvbeVo.v2.Client.Domain.Services.Helpers;
using EvbeVo.v2.Client.Domain.Services.Interfaces;
using EvbeVo.v2.Client.Extensions.Helper;
using EvbeVo.v2.Client.Localization;
using EvbeVo.v2.Client.ViewModels.Home;
using EvbeVo.v2.Shared.Common.Models;
using Caliburn.Micro;
using Caliburn.Micro.Xamarin.Forms;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using View = Xamarin.Forms.View;

namespace EvbeVo.v2.Client.ViewModels.Misc
{
    /// <summary>
    /// View Model for the Splash Logic
    /// </summary>
    public class SplashLoadingViewModel : CYSANOScreen
    {
        private readonly IScanner mScanner;
        private readonly IDevice mDevice;
        private readonly ISyncService mSyncService;
        private readonly ICustomizationsService mCustomizationService;
        private readonly ILocalConfigService mLocalConfigService;
        private readonly IActivityTracker mActivityTracker;
        private readonly IServiceOrderService mServiceOrderService;
        /// <summary>
        /// Filled only by the legacy-file fallback in LoadData. Login later reads its Password and
        /// User through null-conditional access, because the field stays null when that fallback is
        /// not taken.
        /// </summary>
        private EvbeVo.v2.Shared.Common.Models.UserConfigurationLegacy mLegacyConfig;
        /// <summary>
        /// Application logger
        /// </summary>
        private readonly IAPKLogger mLogger;
        /// <summary>
        /// Blocks re-entry of the login command while a login runs. It is cleared only after an
        /// explicit false result, so after success or the direct-sync path it stays set.
        /// </summary>
        private bool mLoginInProcess;

        public static string LogFilePath;

        private string username;
        private string password;
        private Command<View> nextInputCommand;
        private System.Windows.Input.ICommand loginCommand;
        private System.Windows.Input.ICommand startCommand;
        private bool canContinue;
        /// <summary>
        /// Starts true and is set to false only by LoadData, when no employee GUID is found in any
        /// configuration source.
        /// </summary>
        private bool existingConfiguration = true;

        /// <summary>
        /// Initializes a new instance of the <see cref="SplashLoadingViewModel" /> class.
        /// </summary>
        /// <param name="scanner">The scanner.</param>
        /// <param name="syncService">The synchronize service.</param>
        /// <param name="device">The device.</param>
        /// <param name="localConfigService">The local configuration service.</param>
        /// <param name="logger">The application logger.</param>
        /// <param name="tracker">The activity tracker.</param>
        /// <param name="customizationsService">The customizations service.</param>
        /// <param name="serviceOrderService">The service order service.</param>
        public SplashLoadingViewModel(
            IScanner scanner,
            ISyncService syncService,
            IDevice device,
            ILocalConfigService localConfigService,
            IAPKLogger logger,
            IActivityTracker tracker,
            ICustomizationsService customizationsService,
            IServiceOrderService serviceOrderService
        )
        {
            this.mScanner = scanner;
            this.mDevice = device;
            this.mSyncService = syncService;
            this.mLocalConfigService = localConfigService;
            this.mLogger = logger;
            this.mActivityTracker = tracker;
            this.mCustomizationService = customizationsService;
            this.mServiceOrderService = serviceOrderService;
        }

        /// <summary>
        /// Called when [initialize asynchronous].
        /// </summary>
        /// <param name="cancellationToken">The cancellation token.</param>
        protected override async Task OnInitializeAsync(CancellationToken cancellationToken)
        {
            await base.OnInitializeAsync(cancellationToken);
            // The login fields are prefilled only when IsDebug is true; the setters raise change
            // notifications so bound fields show the values.
            if (this.IsDebug)
            {
                Username = "Monteur1";
                Password = "PLACEHOLDER_PASSWORD";
            }

            // The flag is cleared before LoadData builds the login command, so a freshly
            // initialized screen accepts the first login attempt.
            this.mLoginInProcess = false;
            await LoadData();
        }

        /// <summary>
        /// Determines whether this instance [can close asynchronous] the specified cancellation token.
        /// </summary>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns></returns>
        public override Task<bool> CanCloseAsync(CancellationToken cancellationToken)
        {
            // Keeps the screen open until Continue sets CanContinue, so closing is refused before
            // a successful login or a manual start.
            return Task.FromResult(this.CanContinue);
        }

        /// <summary>
        /// Gets a value indicating whether allow sync force.
        /// </summary>
        /// <value><c>true</c> if allow sync force; otherwise, <c>false</c>.</value>
        public override bool AllowSyncForce => true;

        /// <summary>
        /// Gets or sets the username.
        /// </summary>
        /// <value>The username.</value>
        public string Username
        {
            get => this.username;
            set
            {
                // Ordinal comparison means only a real change of characters raises
                // PropertyChanged; assigning the same text again does nothing.
                if (string.Equals(this.username, value, StringComparison.Ordinal))
                {
                    return;
                }

                this.username = value;
                this.OnPropertyChanged(new PropertyChangedEventArgs(nameof(this.Username)));
            }
        }

        /// <summary>
        /// Gets or sets the password.
        /// </summary>
        /// <value>The password.</value>
        public string Password
        {
            get => this.password;
            set
            {
                if (string.Equals(this.password, value, StringComparison.Ordinal))
                {
                    return;
                }

                this.password = value;
                this.OnPropertyChanged(new PropertyChangedEventArgs(nameof(this.Password)));
            }
        }

        /// <summary>
        /// Gets or sets the Command called on Entry/Button Next
        /// </summary>
        /// <value>The command.</value>
        public Command<View> NextInputCommand
        {
            get => this.nextInputCommand;
            set
            {
                if (Equals(this.nextInputCommand, value))
                {
                    return;
                }

                this.nextInputCommand = value;
                this.OnPropertyChanged(new PropertyChangedEventArgs(nameof(this.NextInputCommand)));
            }
        }

        /// <summary>
        /// Gets or sets the Command called on login
        /// </summary>
        /// <value>The command.</value>
        public System.Windows.Input.ICommand LoginCommand
        {
            get => this.loginCommand;
            set
            {
                if (Equals(this.loginCommand, value))
                {
                    return;
                }

                this.loginCommand = value;
                this.OnPropertyChanged(new PropertyChangedEventArgs(nameof(this.LoginCommand)));
            }
        }

        /// <summary>
        /// Gets or sets the Command called on manual start
        /// </summary>
        /// <value>The start command.</value>
        public System.Windows.Input.ICommand StartCommand
        {
            get => this.startCommand;
            set
            {
                if (Equals(this.startCommand, value))
                {
                    return;
                }

                this.startCommand = value;
                this.OnPropertyChanged(new PropertyChangedEventArgs(nameof(this.StartCommand)));
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this loading viewmodel can continue.
        /// </summary>
        /// <value><c>true</c> if this instance can continue; otherwise, <c>false</c>.</value>
        public bool CanContinue
        {
            get => this.canContinue;
            set
            {
                if (this.canContinue == value)
                {
                    return;
                }

                this.canContinue = value;
                this.OnPropertyChanged(new PropertyChangedEventArgs(nameof(this.CanContinue)));
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [existing configuration].
        /// </summary>
        /// <value><c>true</c> if [existing configuration]; otherwise, <c>false</c>.</value>
        public bool ExistingConfiguration
        {
            get => this.existingConfiguration;
            set
            {
                if (this.existingConfiguration == value)
                {
                    return;
                }

                this.existingConfiguration = value;
                this.OnPropertyChanged(new PropertyChangedEventArgs(nameof(this.ExistingConfiguration)));
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is debug.
        /// </summary>
        /// <value><c>true</c> if this instance is debug; otherwise, <c>false</c>.</value>
        public bool IsDebug => false;

        /// <summary>
        /// Gets the title.
        /// </summary>
        /// <value>The title.</value>
        public override string Title => AppResources.SplashLoadingViewModel__Splashscreen;

        /// <summary>
        /// Loads the data.
        /// </summary>
        /// <returns></returns>
        public async Task LoadData()
        {
            // The menu stays disabled while the splash screen is shown and is re-enabled in
            // Continue; each assignment is followed by OnIsMenuEnabledChanged, as Continue also
            // does.
            this.StateManager.IsMenuEnabled = false;
            this.StateManager.OnIsMenuEnabledChanged();

            // Login returns true on success, false on failure and null when the credentials pass
            // but no active employee exists locally. Inputs are trimmed first, so " user " and
            // "user" are treated the same.
            this.LoginCommand = new Extensions.Helper.AsyncCommand(
                async () =>
                {
                    if (!mLoginInProcess)
                    {
                        mLoginInProcess = true;

                        var result = await this.Login(this.Username?.Trim(), this.Password?.Trim()).ConfigureAwait(false);
                        // GetValueOrDefault maps null to false, so the null case also reaches the
                        // else branch and is told apart from false there. Because Login is awaited
                        // with ConfigureAwait(false), Continue is posted to the main thread.
                        if (result.GetValueOrDefault())
                        {
                            Device.BeginInvokeOnMainThread(async () => await this.Continue());
                        }
                        else
                        {
                            // Explicit false shows the incorrect-credentials alert and clears the
                            // flag so the user can try again.
                            if (result == false)
                            {
                                await UserDialogs.AlertAsync(AppResources.INCORRECT);
                                mLoginInProcess = false;
                            }
                            else
                            {
                                // Null runs Continue and then navigates to SyncViewModel with
                                // DirectSync set to true, both on the main thread and in that
                                // order, so the sync screen opens on top of the home screen.
                                await Device.InvokeOnMainThreadAsync(async () =>
                                {
                                    await Continue();
                                    await Navigator.NavigateToViewModelAsync<SyncViewModel>(new Dictionary<string, object> { { "DirectSync", true } });
                                });
                            }
                        }
                    }
                },
                errorHandler: this.Logger
            );

            // Lets the view chain inputs: an Entry receives focus, and a Button runs its own
            // command with its own parameter; any other view is ignored.
            this.NextInputCommand = new Command<View>(
                c =>
                {
                    if (c is Entry tb)
                    {
                        tb.Focus();
                    }
                    else if (c is Button btn)
                    {
                        btn?.Command?.Execute(btn?.CommandParameter);
                    }
                }
            );
            // Manual start path that needs no credentials; see Start.
            this.StartCommand = new Command(async () => await this.Start());

            // The configuration lookup runs on a thread-pool thread. LoadData completes only after
            // it finishes, so OnInitializeAsync waits for the lookup.
            await Task.Run(
                async () =>
                {
                    // First fallback: when the in-memory config lacks an employee GUID or a
                    // password hash, it is replaced by the user config read from file.
                    if (this.mSyncService.UserConfig.MedewerkerGuid == Guid.Empty
                            || string.IsNullOrWhiteSpace(this.mSyncService.UserConfig.Password))
                    {
                        this.mSyncService.UserConfig = await this.mLocalConfigService.GetUserConfigFromFile();
                        // Second fallback: when the file config still lacks the GUID, the password
                        // or the User, the legacy file supplies the GUID and the User. The legacy
                        // password is applied later in Login, and only when no password is stored.
                        if (this.mSyncService.UserConfig.MedewerkerGuid == Guid.Empty 
                            || string.IsNullOrWhiteSpace(this.mSyncService.UserConfig.Password)
                            || mSyncService.UserConfig.User == null)
                        {
                            mLegacyConfig = await mLocalConfigService.GetLegacyUserConfigFromFile();
                            this.mSyncService.UserConfig.MedewerkerGuid = mLegacyConfig.MedewerkerGuid;
                            this.mSyncService.UserConfig.User = mLegacyConfig?.User;
                        }
                    }

                    // When UserId is empty but a User object is present, UserId and Token are
                    // copied from it, so both are filled whichever source supplied the User.
                    if (string.IsNullOrWhiteSpace(this.mSyncService.UserConfig.UserId) && this.mSyncService.UserConfig.User != null)
                    {
                        this.mSyncService.UserConfig.UserId = this.mSyncService.UserConfig.User.UserId;
                        this.mSyncService.UserConfig.Token = this.mSyncService.UserConfig.User.MobileServiceAuthenticationToken;
                    }

                    // No GUID after every fallback marks the device as unconfigured for the view.
                    if (this.mSyncService.UserConfig.MedewerkerGuid == Guid.Empty)
                    {
                        this.ExistingConfiguration = false;
                    }
                }
            ).ConfigureAwait(false);
        }

        /// <summary>
        /// When called all information is good to continue
        /// </summary>
        public async Task Continue()
        {
            // CanContinue is set first, so CanCloseAsync lets this screen close during the
            // navigation below.
            this.CanContinue = true;
            this.StateManager.IsMenuEnabled = true;
            this.StateManager.OnIsMenuEnabledChanged();
            // Navigation runs first; the stack removal and the module reload that follow act after
            // the home screen has been pushed.
            await this.Navigator.NavigateToViewModelAsync<HomeInformationViewModel>();

            // Remove the current viewmodel from the navigationstack
            this.Navigator.RemoveFromStack(this);

            // Reload the whole menu strucuture
            IoC.Get<HomeViewModel>().LoadModules();
        }

        /// <summary>
        /// Attempt to login for the specified username.
        /// </summary>
        /// <param name="username">The username.</param>
        /// <param name="password">The password.</param>
        /// <returns></returns>
        private async Task<bool?> Login(string username, string password)
        {
            // Any exception in the steps below is logged and turned into false, so the command
            // shows the incorrect-credentials alert.
            try
            {
                // Missing permissions end the attempt as a plain failure before any logger,
                // tracker or sync service is touched.
                if (!await this.RequestNeededPermissions())
                {
                    return false;
                }

                // Bind the activity tracker to the log manager
                LogManager.GetLog = type => (ILog)this.mLogger;

                // Configure the logger
                this.mLogger.ConfigureLogger("ERROR", username);

                // Activity tracker
                await this.mActivityTracker.Init(true).ConfigureAwait(false);
                await this.mActivityTracker.Load().ConfigureAwait(false);

                // The sync URL comes from the current config file. When it is absent or blank, the
                // config is reloaded from file into DataService, and the following line reads
                // this.ConfigFile right after that assignment.
                this.mSyncService.SyncURL = this.ConfigFile?.SyncUrl;

                if (string.IsNullOrWhiteSpace(this.mSyncService.SyncURL))
                {
                    this.DataService.ConfigFile = await this.mLocalConfigService.GetConfigFromFile();

                    this.mSyncService.SyncURL = this.ConfigFile.SyncUrl;
                }

                // Initialize the sync service
                await this.mSyncService.InitAsync().ConfigureAwait(false);

                // First time run!, Generate the database
                await this.DataService.PreLoad(false).ConfigureAwait(false);

                // To avoid any issues
                await mServiceOrderService.GetFilterdServiceOrders<DateTime?>(
                    new()
                    {
                        q => q.Planmaand
                    },
                    true,
                    0,
                    30,
                    x => x.Verwerkt == false && (x.ControleVoltooid == false || x.ControleVoltooid == null));

                // A stored DEFAULT_SCANNER preference switches to the Bluetooth SPP scanner. Only
                // the presence of the key is checked, not its value.
                if (Preferences.ContainsKey("DEFAULT_SCANNER"))
                {
                    await this.mDevice.EngageBluetoothSPPScanner().ConfigureAwait(false);
                    this.mScanner.OverrideScanner = true;
                }

                // 1. Check if the user entered the password override for ADMIN User
                if (password == "OverrideLogin-" + this.StateManager.DayCode)
                {
                    // Override branch: the password must equal "OverrideLogin-" followed by the
                    // state manager's DayCode, and the username is not checked. The employee is
                    // chosen from the local Medewerker list instead of being matched by name.
                    Medewerker eng;

                    var medewerkers = await this.DataService.GetList<Medewerker>();

                    // With an empty employee table the login succeeds without setting any employee
                    // in the config or in Globals.
                    if (medewerkers.Count == 0)
                    {
                        return true;
                    }

                    if (medewerkers.Count > 1)
                    {
                        // With more than one employee, an action sheet titled "medewerker" lists
                        // the login names and the picked name selects the employee. A single
                        // employee is taken directly.
                        var min = await UserDialogs.ActionSheetAsync("medewerker",
                            buttons: medewerkers.Select(c => c.Inlognaam).ToArray());
                        eng = medewerkers.FirstOrDefault(c => c.Inlognaam == min);
                    }
                    else
                    {
                        eng = medewerkers.First();
                    }

                    this.mSyncService.UserConfig.MedewerkerGuid = eng.MedewerkerId;
                    this.mSyncService.UserConfig.InlogNaam = eng.Inlognaam;
                    // An employee without a standard warehouse is stored as Guid.Empty.
                    this.mSyncService.UserConfig.MagazijnGuid = eng.StandaardMagazijnid ?? Guid.Empty;

                    Domain.Services.Helpers.Globals.SetUserEngineer(eng);
                    return true;
                }

                // 2. Fall back to the legacy password when no password is configured
                if (String.IsNullOrWhiteSpace(this.mSyncService.UserConfig.Password))
                    this.mSyncService.UserConfig.Password = mLegacyConfig?.Password;

                // 2. Check the own given md5 password against the config file password
                bool oldPassWordChecked = string.IsNullOrWhiteSpace(this.mSyncService.UserConfig.Password) 
                    || this.mSyncService.UserConfig.Password == password.CalculateMD5Hash().ToLower();

                // The check above passes when no hash is stored, or when the stored hash equals
                // the lowercase MD5 of the entered password. The user lookup must then match both
                // the entered login name and the GUID in the config.
                var user = await this.DataService.Get<Medewerker>(
                    x => x.Inlognaam == username && x.MedewerkerId == this.mSyncService.UserConfig.MedewerkerGuid
                );

                // 3. If no user find return false to herhalen die hap

                if (oldPassWordChecked && user != null)
                {
                    // On success the logger context becomes "license name:full name", falling back
                    // to "Licentie onbekend" when no license is loaded.
                    this.mLogger.ConfigureLogger(
                        "ERROR",
                        $"{(this.DataService?.Licentie?.Naam ?? "Licentie onbekend")}:{(user?.VolledigeNaam)}"
                    );

                    if (this.DataService?.Licentie != null)
                    {
                        // Customizations are set from the license holder number, and only when a
                        // license is present.
                        this.mCustomizationService.SetTorvirixBE(this.DataService.Licentie.LicentiehouderNummer);
                    }

                    // Modules and optional menu items are loaded here; Continue reloads the
                    // modules again after navigating.
                    var hvm = IoC.Get<HomeViewModel>();
                    hvm.LoadModules();
                    hvm.AddOptionalMenuItems();

                    // The hash of the entered password replaces the stored value, so later logins
                    // compare against it even if the earlier value came from the legacy file or
                    // was empty.
                    this.mSyncService.UserConfig.Password = password.CalculateMD5Hash().ToLower();

                    if (mLegacyConfig?.User != null)
                    {
                        this.mSyncService.UserConfig.User = mLegacyConfig.User;
                    }

                    // The user config is saved to User.config.json with the sync client's
                    // serializer settings, then the config file is saved under the sync service's
                    // ConfigName. Both saves complete before the employee is published to Globals.
                    await EvbeVo.v2.Client.BusinessLogic.ConfigMethods.Save(mSyncService.UserConfig, "User.config.json", mSyncService.Client.SerializerSettings).ConfigureAwait(false);
                    await EvbeVo.v2.Client.BusinessLogic.ConfigMethods.Save(this.ConfigFile, this.mSyncService.ConfigName)
                        .ConfigureAwait(false);

                    Domain.Services.Helpers.Globals.SetUserEngineer(user);
                    return true;
                }

                // Credentials passed but no matching employee: null is returned when no active
                // employee exists, which the command answers with a direct sync; otherwise the
                // result is false.
                if (oldPassWordChecked && user == null)
                {
                    bool noActiveuser = !await this.DataService.Any<Medewerker>(x => x.Actief);

                    if (noActiveuser)
                    {
                        return null;
                    }

                    return false;
                }
            }
            catch (Exception ex)
            {
                this.Logger.WriteError(ex);
                return false;
            }

            // 3. If all return false
            return false;
        }

        /// <summary>
        /// Requests permissions and, if all are granted, runs Continue on the main thread, then
        /// queues navigation to ConfigurationViewModel so that screen opens on top of the home
        /// screen. If any permission is refused, the user stays on the splash screen.
        /// </summary>
        private async Task Start()
        {
            if (!await this.RequestNeededPermissions())
            {
                return;
            }

            await Device.InvokeOnMainThreadAsync(this.Continue);
            Device.BeginInvokeOnMainThread(() => this.Navigator.For<ConfigurationViewModel>().Navigate());
        }

        /// <summary>
        /// Request all neccesary permissions from the mobile device
        /// </summary>
        /// <returns>Request all neccesary permissions from the mobile device.</returns>
        public async Task<bool> RequestNeededPermissions()
        {
            // Every permission follows the same pattern: check it, and if it is not granted,
            // request it once. If that request is refused, show an explanation and request again;
            // only the second result counts in the final check.
            var phoneStateStatus = await Permissions.CheckStatusAsync<Permissions.Phone>();
            if (phoneStateStatus != PermissionStatus.Granted)
            {
                if (await Permissions.RequestAsync<Permissions.Phone>() != PermissionStatus.Granted)
                {
                    await UserDialogs.ConfirmAsync(
                        "_we need access to your phone data to generate an unique ID"
                    );
                }

                phoneStateStatus = await Permissions.RequestAsync<Permissions.Phone>();
            }

            var storageStatus = await Permissions.CheckStatusAsync<Permissions.StorageWrite>();
            if (storageStatus != PermissionStatus.Granted)
            {
                if (await Permissions.RequestAsync<Permissions.StorageWrite>() != PermissionStatus.Granted)
                {
                    await UserDialogs.ConfirmAsync(
                        AppResources.WE_NEED_YER_STORAGE_ACCESS_TO_WRITE_DATABASES_AND_STUFF
                    );
                }

                storageStatus = await Permissions.RequestAsync<Permissions.StorageWrite>();
            }

            var statusCamera = await Permissions.CheckStatusAsync<Permissions.Camera>();
            if (statusCamera != PermissionStatus.Granted)
            {
                if (await Permissions.RequestAsync<Permissions.Camera>() != PermissionStatus.Granted)
                {
                    await UserDialogs.ConfirmAsync(
                        AppResources.WE_NEED_YER_CAMERA_ACCESSTO_MAKE_PHOTOS_AND_STUFF
                    );
                }

                statusCamera = await Permissions.RequestAsync<Permissions.Camera>();
            }

            var statusLocation = await Permissions.CheckStatusAsync<Permissions.LocationWhenInUse>();
            if (statusLocation != PermissionStatus.Granted)
            {
                if (await Permissions.RequestAsync<Permissions.LocationWhenInUse>() != PermissionStatus.Granted)
                {
                    await UserDialogs.ConfirmAsync(
                        AppResources.SplashLoadingViewModel_Location_required
                    );
                }

                statusLocation = await Permissions.RequestAsync<Permissions.LocationWhenInUse>();
            }

            // The BLE permission is checked only on API level S and later. Older versions count it
            // as granted, so the request block below is skipped there.
            var scanStatus = global::Android.OS.Build.VERSION.SdkInt >= global::Android.OS.BuildVersionCodes.S ? 
                    await Permissions.CheckStatusAsync<PermissionsExentions.BLEPermission>() :
                    PermissionStatus.Granted;
            if (scanStatus != PermissionStatus.Granted)
            {
                if (await Permissions.RequestAsync<PermissionsExentions.BLEPermission>() != PermissionStatus.Granted)
                {
                    await UserDialogs.ConfirmAsync(AppResources.BluetoothRequired);
                }

                scanStatus = await Permissions.RequestAsync<PermissionsExentions.BLEPermission>();
            }

            // All five statuses must be granted. For example, if the camera is refused on both
            // requests, statusCamera is not granted, so the try-again dialog is shown and false is
            // returned even if the other four were granted.
            if (
                statusCamera == PermissionStatus.Granted
                && statusLocation == PermissionStatus.Granted
                && storageStatus == PermissionStatus.Granted
                && phoneStateStatus == PermissionStatus.Granted
                 && scanStatus == PermissionStatus.Granted
            )
            {
                return true;
            }

            await UserDialogs.ConfirmAsync(AppResources.LETS_TRY_THIS_AGAIN);
            return false;
        }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using EvbeVo.v2.Client.BusinessLogic;
using EvbeVo.v2.Client.BusinessLogic.DataSync;
using EvbeVo.v2.Client.BusinessLogic.Dialogs;
using EvbeVo.v2.Client.BusinessLogic.Implementations;
using EvbeVo.v2.Client.BusinessLogic.Interfaces;
using EvbeVo.v2.Client.Domain.Services.Interfaces;
using EvbeVo.v2.Client.Extensions.Converter;
using EvbeVo.v2.Client.Extensions.Helper;
using EvbeVo.v2.Client.Localization;
using Caliburn.Micro;
using Newtonsoft.Json;
using Xamarin.Essentials;
using Xamarin.Forms;
using BruTile.Predefined;
using EvbeVo.v2.Client.ViewModels.Misc;
using EvbeVo.v2.Client.ViewModels.ServiceOrder;
using EvbeVo.v2.Shared.Common;

namespace EvbeVo.v2.Client.ViewModels.Home {
    public class ConfigurationViewModel : CYSANOScreen {
        private string _mSyncURL;

        public string SyncURL {
            get => _mSyncURL;

            set {
                if (string.Equals(_mSyncURL, value, StringComparison.CurrentCulture)) return;

                _mSyncURL = value;
                OnPropertyChanged(nameof(SyncURL));
            }
        }
        
        private bool _mDirectOk;
        public bool DirectOK {
            get => _mDirectOk;

            set {
                if (_mDirectOk == value) return;

                _mDirectOk = value;
                OnPropertyChanged(nameof(DirectOK));
            }
        }
        
        private bool _mDebugMode;

        public bool DebugMode {
            get => _mDebugMode;

            set {
                if (_mDebugMode == value) return;

                _mDebugMode = value;
                OnPropertyChanged(nameof(DebugMode));
            }
        }
        
        private bool _mLogProcessing;

        public bool LogProcessing {
            get => _mLogProcessing;

            set {
                if (_mLogProcessing == value) return;

                _mLogProcessing = value;
                OnPropertyChanged(nameof(LogProcessing));
            }
        }

        private bool _mLoggingMode;

        public bool LoggingMode {
            get => _mLoggingMode;

            set {
                if (_mLoggingMode == value) return;

                _mLoggingMode = value;
                OnPropertyChanged(nameof(LoggingMode));
            }
        }

        private bool _mUseCache;

        public bool UseCache {
            get => _mUseCache;

            set {
                if (_mUseCache == value) return;

                _mUseCache = value;
                OnPropertyChanged(nameof(UseCache));
            }
        }

        private bool _mOnlineMode;

        public bool OnlineMode {
            get => _mOnlineMode;

            set {
                if (_mOnlineMode == value) return;

                _mOnlineMode = value;
                OnPropertyChanged(nameof(OnlineMode));
            }
        }
        
        private bool _mAnimated;

        public bool Animated {
            get => _mAnimated;

            set {
                if (_mAnimated == value) return;

                _mAnimated = value;
                OnPropertyChanged(nameof(Animated));
            }
        }

        private bool _mMailAfterSignOff;

        public bool MailAfterSignOff {
            get => _mMailAfterSignOff;

            set {
                if (_mMailAfterSignOff == value) return;

                _mMailAfterSignOff = value;
                OnPropertyChanged(nameof(MailAfterSignOff));
            }
        }

        private bool _mFileLogging;

        public bool FileLogging {
            get => _mFileLogging;

            set {
                if (_mFileLogging == value) return;

                _mFileLogging = value;
                OnPropertyChanged(nameof(FileLogging));
            }
        }

        private KnownTileSource _mMaptileSource;

        public KnownTileSource MaptileSource {
            get => _mMaptileSource;
            set
            {
                if (_mMaptileSource == value) return;

                _mMaptileSource = value;
                OnPropertyChanged(nameof(MaptileSource));
            }
        }

        List<KnownTileSource> mMapTileSources = ((IEnumerable<KnownTileSource>)Enum.GetValues(typeof(KnownTileSource))).OfType<KnownTileSource>().ToList();
        public List<KnownTileSource> MapTileSources { get => mMapTileSources; set {
                if (MapTileSources == value)
                    return;
                mMapTileSources = value;
                OnPropertyChanged(nameof(MapTileSources));
            } }

        ServiceOrderListDefaultView _ServiceOrderListDefaultView;
        public ServiceOrderListDefaultView ServiceOrderListDefaultView
        {
            get => _ServiceOrderListDefaultView; set {
                if (_ServiceOrderListDefaultView == value) return;
                _ServiceOrderListDefaultView = value;
                OnPropertyChanged(nameof(ServiceOrderListDefaultView));
            }
        }
        List<ServiceOrderListDefaultView> mServiceOrderListDefaultViews = ((IEnumerable<ServiceOrderListDefaultView>)Enum.GetValues(typeof(ServiceOrderListDefaultView))).OfType<ServiceOrderListDefaultView>().ToList();

        public List<ServiceOrderListDefaultView> ServiceOrderListDefaultViews
        {
            get => mServiceOrderListDefaultViews;
            set
            {
                if (Equals(ServiceOrderListDefaultViews, value)) return;
                mServiceOrderListDefaultViews = mServiceOrderListDefaultViews = value;
                OnPropertyChanged(nameof(ServiceOrderListDefaultViews));
            }
        }

        private bool _mEditMap;

        public bool SaveMapToKeuringsObject {
            get => _mEditMap;

            set {
                if (_mEditMap == value) return;

                _mEditMap = value;
                OnPropertyChanged(nameof(SaveMapToKeuringsObject));
            }
        }

        private Point[] _mSignaturePoints;

        public Point[] SignaturePoints
        {
            get => _mSignaturePoints;
            set
            {
                if (Equals(_mSignaturePoints, value)) return;
                _mSignaturePoints = value;
                OnPropertyChanged(nameof(SignaturePoints));
            }
        }

        private bool _mSaveOnChange;

        public bool SaveOnChangeOnly
        {
            get => _mSaveOnChange;
            set
            {
                if (_mSaveOnChange == value) return;
                _mSaveOnChange = value;
                OnPropertyChanged(nameof(SaveOnChangeOnly));
            }
        }

        private string _mBarcodeRegex;

        public string BarcodeRegex
        {
            get => _mBarcodeRegex;
            set
            {
                if (string.Equals(_mBarcodeRegex, value, StringComparison.CurrentCulture)) return;
                _mBarcodeRegex = value;
                OnPropertyChanged(nameof(BarcodeRegex));
            }
        }

        private bool _mAddBOMItemsOnExecuteProposal;

        public bool AddBOMItemsOnExecuteProposal
        {
            get => _mAddBOMItemsOnExecuteProposal;
            set
            {
                if (_mAddBOMItemsOnExecuteProposal == value) return;
                _mAddBOMItemsOnExecuteProposal = value;
                OnPropertyChanged(nameof(AddBOMItemsOnExecuteProposal));
            }
        }

        private bool _mDatabaseOptimisationAfterSync;

        public bool DatabaseOptimisationAfterSync
        {
            get => _mDatabaseOptimisationAfterSync;
            set
            {
                if (_mDatabaseOptimisationAfterSync == value) return;
                _mDatabaseOptimisationAfterSync = value;
                OnPropertyChanged(nameof(DatabaseOptimisationAfterSync));
            }
        }

        private bool _mScrollEffectJumpList;

        public bool ScrollEffectJumpList
        {
            get => _mScrollEffectJumpList;
            set
            {
                if (_mScrollEffectJumpList == value) return;
                _mScrollEffectJumpList = value;
                OnPropertyChanged(nameof(ScrollEffectJumpList));
            }
        }

        public bool LoadObjectsOnSearch
        {
            get => Preferences.Get(nameof(LoadObjectsOnSearch), false);
            set
            {
                if (LoadObjectsOnSearch == value) return;

                Preferences.Set(nameof(LoadObjectsOnSearch), value);

                OnPropertyChanged(nameof(LoadObjectsOnSearch));
            }
        }

        public bool ShowBrandInObjectList
        {
            get => Preferences.Get(nameof(ShowBrandInObjectList), false);
            set
            {
                if (ShowBrandInObjectList == value) return;

                Preferences.Set(nameof(ShowBrandInObjectList), value);

                OnPropertyChanged(nameof(ShowBrandInObjectList));
            }
        }

        public bool ShowSupplierArticleNumberInArticleList
        {
            get => Preferences.Get(nameof(ShowSupplierArticleNumberInArticleList), false);
            set
            {
                if (ShowSupplierArticleNumberInArticleList == value) return;

                Preferences.Set(nameof(ShowSupplierArticleNumberInArticleList), value);

                OnPropertyChanged(nameof(ShowSupplierArticleNumberInArticleList));
            }
        }


        private string _mUpdateCode;

        public string UpdateCode
        {
            get => _mUpdateCode;
            set
            {
                if (string.Equals(_mUpdateCode, value, StringComparison.CurrentCulture)) return;
                _mUpdateCode = value;
                OnPropertyChanged(nameof(UpdateCode));
            }
        }

        public override string Title => AppResources.ConfigurationViewModel__Configuratie;

        private readonly IScanner _scanner;
        private readonly IDevice _device;
        private readonly ISyncService _syncService;
        private readonly IEmployeeService mEmployeeService;

        public ConfigurationViewModel(
            ISyncService syncService,
            IScanner scanner,
            IDevice device,
            IEmployeeService employeeService)
        {
            _syncService = syncService;
            _scanner = scanner;
            _device = device;
            mEmployeeService = employeeService;
            MenuCommand = new Command(ShowMenu);
            UpdateAppCommand = new AsyncCommand(async () => { await UpdateApp(UpdateCode, StateManager.DayCode); }, null, Logger);
        }



        public bool IsDebug
        {
            get
            {
#if (DEBUG)
                return true;
#else
                return false;
#endif
            }
        }

        public string VersionString { get => VersionTracking.CurrentVersion + " - " + VersionTracking.CurrentBuild; }

        public Command MenuCommand
        {
            get => _MenuCommand; set
            {
                if (Equals(_MenuCommand, value)) return;
                _MenuCommand = value;
                OnPropertyChanged(nameof(MenuCommand));
            }
        }

        public ICommand UpdateAppCommand
        {
            get => _UpdateAppCommand; set
            {
                if (Equals(_UpdateAppCommand, value)) return;
                _UpdateAppCommand = value;
                OnPropertyChanged(nameof(UpdateAppCommand));
            }
        }

        private Command _MenuCommand;
        private ICommand _UpdateAppCommand;

        public Command TriggerSyncForceTest
        {
            get => new Command(() => { MessagingCenter.Instance.Send(IoC.Get<ISyncService>() as SyncService, "SYNCOVERDUE"); });
        }

        public Command TriggerForceGC
        {
            get => new Command(GC.Collect);
        }

        public ICommand FConnectScannerCommand
        {
            get => new AsyncCommand(async () =>
            {
                await _device.EngageBluetoothSPPScanner();
                _scanner.OverrideScanner = true;
            }, null, Logger);
        }

        public ICommand ClearScannerCommand
        {
            get => new Command(() =>
            {
                Preferences.Remove("DEFAULT_SCANNER");
            });
        }

        public void OnHTMLPageButtonClicked()
        {
            Launcher.OpenAsync(new Uri("http://vendor.example/android.htm"));
        }

        protected override async Task OnActivateAsync(CancellationToken cancellationToken)
        {
            await Load();
            _device.UnassistCurrentActivityResizing();
            await base.OnActivateAsync(cancellationToken);
        }

        public void OpenStack()
        {
            UserDialogs.ActionSheet(new ActionSheetConfig
            {
                Options = Navigator.ListStack()?.Select(x =>
                    new ActionSheetOption(x.Title.Split('.').Last(), () => { Navigator.GoBackToViewModel(x.GetType(), x); })).ToList(),
                Cancel = new ActionSheetOption(AppResources.CANCEL)
            });
        }

        private Task Load()
        {
            Point[] signature;
            try
            {
                signature = SignatureConverter.Convert(CurrentServiceman?.Handtekening);
            }
            catch (Exception e)
            {
                Logger.WriteError(e);
                signature = Array.Empty<Point>();
            }

            return Task.Run(() =>
            {
                SyncURL = ConfigFile.SyncUrl;
                DirectOK = ConfigFile.KeuringDirectOKAltijdTonen.GetValueOrDefault();
                MailAfterSignOff = ConfigFile.MailAfterSigningOff.GetValueOrDefault();
                MaptileSource = ConfigFile.MaptileSource.GetValueOrDefault();
                SaveMapToKeuringsObject = ConfigFile.SaveMapToKeuringsObject.GetValueOrDefault();
                SignaturePoints = signature;
                UseCache = ConfigFile.UseCache;
                Animated = ConfigFile.ShowAnimations;
                DebugMode = Preferences.Get(nameof(DebugMode),false);
                LogProcessing = Preferences.Get(nameof(LogProcessing),false);
                ScrollEffectJumpList = Preferences.Get(nameof(ScrollEffectJumpList),false);
                LoggingMode = Preferences.Get(nameof(LoggingMode),false);
                OnlineMode = Preferences.Get("UseOnlineOnly",false);
                SaveOnChangeOnly = Preferences.Get(nameof(SaveOnChangeOnly), false);
                FileLogging = Preferences.Get(nameof(FileLogging), false);
                DatabaseOptimisationAfterSync = Preferences.Get(nameof(DatabaseOptimisationAfterSync), false);
                BarcodeRegex = ConfigFile.BarcodeRegex;
                AddBOMItemsOnExecuteProposal = ConfigFile.AddBOMItemsOnExecuteProposal.GetValueOrDefault(true);
                ServiceOrderListDefaultView = ConfigFile.ServiceOrderListDefaultView;
            });
        }

        protected override async Task OnDeactivateAsync(bool close, CancellationToken cancellationToken)
        {
            await Save();
            _device.AssistCurrentActivityResizing();
            await base.OnDeactivateAsync(close, cancellationToken);
        }

        public async Task Save()
        {
            var syncURLChanged = false;

            if (SyncURL != null)
            {
                var url = SyncURL.ToLower().StartsWith("http") ? SyncURL : "http://" + SyncURL;
                url = url.Trim();

                var old_url = Preferences.Get("TornevelSyncUrl", null);

                if (!url.Equals(old_url?.Trim()))
                {
                    ConfigFile.SyncUrl = url;
                    syncURLChanged = true;
                }
            }

            ConfigFile.KeuringDirectOKAltijdTonen = DirectOK;
            ConfigFile.MailAfterSigningOff = MailAfterSignOff;
            ConfigFile.MaptileSource = MaptileSource;
            ConfigFile.SaveMapToKeuringsObject = SaveMapToKeuringsObject;
            ConfigFile.UseCache = UseCache;
            ConfigFile.ShowAnimations = Animated;
            ConfigFile.BarcodeRegex = BarcodeRegex;
            ConfigFile.ServiceOrderListDefaultView = ServiceOrderListDefaultView;
            ConfigFile.AddBOMItemsOnExecuteProposal = AddBOMItemsOnExecuteProposal;
            Navigator.ShowAnimationsOverride = Animated;

            await ConfigMethods.Save(ConfigFile, _syncService.ConfigName);

            var signature = SignatureConverter.ConvertBack(SignaturePoints);

            if (CurrentServiceman?.Inlognaam != null && signature != DataService.CurrentEngineer.Handtekening)
            {
                CurrentServiceman.Handtekening = signature;
                await mEmployeeService.UpdateAsync(CurrentServiceman);
            }

            Preferences.Set(nameof(LoggingMode), LoggingMode);
            Preferences.Set(nameof(ScrollEffectJumpList), ScrollEffectJumpList);
            Preferences.Set(nameof(DebugMode), DebugMode);
            Preferences.Set(nameof(LogProcessing), LogProcessing);
            Preferences.Set("UseOnlineOnly", OnlineMode);
            Preferences.Set(nameof(SaveOnChangeOnly), SaveOnChangeOnly);
            Preferences.Set(nameof(FileLogging), FileLogging);
            Preferences.Set(nameof(DatabaseOptimisationAfterSync), DatabaseOptimisationAfterSync);

            if(OnlineMode && string.IsNullOrWhiteSpace(_syncService.UserConfig.InlogNaam))
            {
                if (CurrentServiceman?.Inlognaam != null)
                {
                    _syncService.UserConfig.InlogNaam = CurrentServiceman?.Inlognaam;
                    await ConfigMethods.Save(_syncService.UserConfig, "User." + _syncService.ConfigName, _syncService.Client.SerializerSettings);
                }
            }

            if (OnlineMode)
            {
                await _syncService.LoginAsync();
            }

            await Task.Yield();

            if (syncURLChanged)
            {
                await Navigator.NavigateToViewModelAsync<SyncViewModel>();
            }
        }
        private async Task UpdateApp(string updateCode, string currentDayCode)
        {
            try
            {
                UserDialogs.ShowLoading(AppResources.CheckingUpdate);

                updateCode = updateCode?.TrimEnd('_');

                string file_url;

                if (!string.IsNullOrEmpty(updateCode) && updateCode.IndexOf(" ") > 1)
                {
                    string[] x = updateCode.Split(' ');
                    if (x[0].Trim() == currentDayCode)
                    {
                        if (string.IsNullOrEmpty(x[1].Trim()))
                        {
                            file_url = "http://updates.vendor.example/apkupdates/mobilev2/update.zip";
                        }
                        else
                        {
                            file_url = "http://updates.vendor.example/apkupdates/mobilev2/update.{0}.zip";
                            file_url = string.Format(file_url, x[1].Trim());
                        }
                    }
                    else
                    {
                        await UserDialogs.AlertAsync(AppResources.InvalidDownloadCode);
                        return;
                    }
                }
                else
                {
                    if (updateCode == currentDayCode)
                    {
                        file_url = "http://updates.vendor.example/apkupdates/mobilev2/update.zip";
                    }
                    else
                    {
                        await UserDialogs.AlertAsync(AppResources.InvalidDownloadCode);
                        return;
                    }
                }

                var exists = await _device.Network.UrlExists(file_url, new TimeSpan(0, 0, 0, 15));

                UserDialogs.HideLoading();

                if (exists)
                {
                    _device.InstallUpdate(file_url);
                    await UserDialogs.AlertAsync(AppResources.UpdateIsBeingDownloaded);
                    UserDialogs.ShowLoading(AppResources.Downloading);
                }
                else
                {
                    string demoname = string.Empty;

                    if (file_url.Length > file_url.LastIndexOf("/"))
                    {
                        demoname = file_url.Substring(file_url.LastIndexOf("/") + 1);
                    }

                    await UserDialogs.AlertAsync(AppResources.CannotDownload + demoname);
                }
            }
            catch (Exception ex)
            {
                Logger.WriteError(ex);
            }
            finally
            {
                UserDialogs.HideLoading();
            }
        }

        public void ShowMenu()
        {
            UserDialogs.ActionSheet(new TALNOFENActionSheetConfig
            {
                Options = new List<CustomActionSheetOption> {
                    new CustomActionSheetOption(AppResources.DeleteDB, new AsyncCommand(async () =>
                    {
                        if (await StoreOperations.DatabaseDelete())
                        {
                            IoC.Get<TALNOFENSimpleContainer>().UnregisterHandler<ServiceOrderListViewModel>();
                            IoC.Get<TALNOFENSimpleContainer>().Singleton<ServiceOrderListViewModel>();
                        }

                        await Navigator.PopAsync();
                        await Navigator.NavigateToViewModelAsync<SyncViewModel>();
                    }, null, Logger), "fas-trash"),
                    new CustomActionSheetOption(AppResources.ConfigurationViewModel__Online_handleiding, new AsyncCommand(async () =>
                    {
                        await Launcher.OpenAsync("https://help.vendor.example");
                    }, null, Logger), "md-help"),
                    new CustomActionSheetOption(AppResources.ConfigurationViewModel__Support_op_afstand, new Command(() =>
                    {
                        _device.LaunchApp("com.teamviewer.quicksupport.market");
                    }), "md-settings-remote")
                }
            });
        }
    }
}

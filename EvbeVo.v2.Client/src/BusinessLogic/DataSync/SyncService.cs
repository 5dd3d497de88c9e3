using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;
using EvbeVo.v2.Client.BusinessLogic.Interfaces;
using EvbeVo.v2.Client.Data;
using EvbeVo.v2.Client.Domain.Entities;
using EvbeVo.v2.Client.Domain.Services;
using EvbeVo.v2.Client.Domain.Services.Interfaces;
using EvbeVo.v2.Client.Domain.Services.MobileService.SQLiteStore;
using EvbeVo.v2.Client.Interfaces.MobileService;
using static EvbeVo.v2.Shared.Common.Constantes;
using EvbeVo.v2.Shared.Common.Models;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.WindowsAzure.MobileServices;
using Microsoft.WindowsAzure.MobileServices.Sync;
using Microsoft.WindowsAzure.MobileServices.Eventing;
using Nito.AsyncEx;
using Xamarin.Essentials;
using Xamarin.Forms;

using Caliburn.Micro;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms.Internals;

using EvbeVo.v2.Shared.Common;
using EvbeVo.v2.Client.Domain.Services.MobileService;

using Newtonsoft.Json.Linq;

using Acr.UserDialogs;

namespace EvbeVo.v2.Client.BusinessLogic.DataSync
{
	public partial class SyncService : ISyncService
	{
		private readonly IFileHelper mFileHelper;
        private readonly IEmployeeService mEmployeeService;
        private readonly IPdaSettingsService mPdaSettingsService;
        private readonly ICustomizationsService mCustomizationService;
        private readonly IAPKLogger mLogger;
        private readonly IDevice mDevice;
        private readonly IPdaMobileServiceClient mMobileServiceClient;
        private readonly ILocalConfigService mLocalConfigService;
        private readonly IAPKUserDialogs mUserDialogService;

        public string AuthToken => this.Client?.CurrentUser?.MobileServiceAuthenticationToken;

        /// <summary>
        /// The wait handle starts unset, so anyone awaiting it blocks until it is set.
        /// </summary>
        private readonly AsyncManualResetEvent WaitHandle = new AsyncManualResetEvent(false);

        public bool IsInitialized { get; set; } = false;
        public bool NewDatabase { get; private set; }
        public MobileServiceClient Client { get; set; }

        /// <summary>
        /// The logging mode is read from preferences once, when the service is built.
        /// </summary>
        private readonly bool mDebugMode = Preferences.Get("LoggingMode", false);

        private CancellationTokenSource mCancellationTokenSource = new CancellationTokenSource();

        private CancellationToken mCancellationToken => mCancellationTokenSource.Token;

        /// <summary>
        /// The count of mutated objects is kept per table and per operation kind. A concurrent
        /// dictionary lets store callbacks update it from several threads.
        /// </summary>
        private readonly ConcurrentDictionary<(string TableName, LocalStoreOperationKind OperationKind), long>
            mObjectsMutated =
                new ConcurrentDictionary<(string TableName, LocalStoreOperationKind OperationKind), long>();

        public PdaMobileServiceSQLiteStore Store { get; set; }

        private Subject<SyncProcessStep> mCurrentProcessStep = new Subject<SyncProcessStep>();
        public IObservable<SyncProcessStep> CurrentProcessStep => mCurrentProcessStep;

        public string DbName { get; set; } = "localstore.db";

        public string ConfigName { get; set; } = "config.json";

        /// <summary>
        /// The sync URL is read from preferences when the service is built, and it is empty if none
        /// is stored.
        /// </summary>
        public string SyncURL { get; set; } = Preferences.Get("TornevelSyncUrl", string.Empty);

        public UserConfiguration UserConfig { get; set; } = new UserConfiguration();

        /// <summary>
        /// The current employee id is null when there is no user configuration.
        /// </summary>
        private Guid? mCurrentEngineerId => UserConfig?.MedewerkerGuid;

        #region En

        private IMobileServiceSyncTable<Afspraak> mAfspraakTable;

        private IMobileServiceSyncTable<RelatiePlanningConfig> mRelatiePlanningConfigTable;

        private IMobileServiceSyncTable<Relatie> mRelatieTable;

        private IMobileServiceSyncTable<Medewerker> mMedewerkerTable;

        private IMobileServiceSyncTable<ServiceOrder> mServiceOrderTable;

        private IMobileServiceSyncTable<KeuringsObject> mInspectionObjectTable;

        private bool mInitializing = false;

        private Medewerker mCurrentEngineer;

        private List<ServiceOrder> mServiceOrderCache;

        #endregion

        #region Constructor

        public SyncService(IFileHelper fileHelper, IEmployeeService employeeService, IAPKLogger logger, IDevice device, IPdaMobileServiceClient mobileServiceClient, ILocalConfigService localConfigService, IPdaSettingsService pdaSettingsService, ICustomizationsService customizationsService, IAPKUserDialogs userDialogs)
		{
			mFileHelper = fileHelper;
            this.mEmployeeService = employeeService;
            this.mPdaSettingsService = pdaSettingsService;
            this.mLogger = logger;
            this.mDevice = device;
            this.mMobileServiceClient = mobileServiceClient;
            this.mLocalConfigService = localConfigService;
            this.mCustomizationService = customizationsService;
            mUserDialogService = userDialogs;

            // The casts yield null when the injected client or store is of another type. In that
            // case Client and Store stay null.
            this.Client = mobileServiceClient.Client as MobileServiceClient;
            this.Store = mobileServiceClient.Store as PdaMobileServiceSQLiteStore;

            // Table names are looked up without regard to case. Entries map a table either
            // straight to the generic SyncTableAsync or to a custom method that limits or extends
            // what gets pulled. Each entry captures mCancellationToken when it runs, not when it
            // is built, so a replaced token source still applies.
            mTableSyncFunctions = new Dictionary<string, Func<Task>>(StringComparer.InvariantCultureIgnoreCase)
            {
                {nameof(SubObjectCategorie), () => this.Client.SyncTableAsync<SubObjectCategorie>(mCancellationToken)},
                {nameof(Licentie), () => this.Client.SyncTableAsync<Licentie>(mCancellationToken)},
                {nameof(PdaInstellingen), () => SyncPdaSettingsAsync()},
                {nameof(Versie), () => this.Client.SyncTableAsync<Versie>(mCancellationToken)},
                {nameof(PdaInstellingenGebr_device), () => this.Client.SyncTableAsync<PdaInstellingenGebr_device>(mCancellationToken)},
                {nameof(KeuringsCheckListExtraHandelingen), () => this.Client.SyncTableAsync<KeuringsCheckListExtraHandelingen>(mCancellationToken)},
                {nameof(KeuringsCheckListExtraHandelingenPerSoortCategorie), () => this.Client.SyncTableAsync<KeuringsCheckListExtraHandelingenPerSoortCategorie>(mCancellationToken)},
                {nameof(StamtabelArtikelPerSoortCategorie), () => this.Client.SyncTableAsync<StamtabelArtikelPerSoortCategorie>(mCancellationToken)},
                {nameof(StamtabelkeuringsResultaatcheckList), () => this.Client.SyncTableAsync<StamtabelkeuringsResultaatcheckList>(mCancellationToken)},
                {nameof(StamtabelKeuringsResultaatVervolgAktie), () => this.Client.SyncTableAsync<StamtabelKeuringsResultaatVervolgAktie>(mCancellationToken)},
                {nameof(StamtabelkenmerkCategorieOpties), () => this.Client.SyncTableAsync<StamtabelkenmerkCategorieOpties>(mCancellationToken)},
                {nameof(StamtabelKeuringsResultaatActie), () => this.Client.SyncTableAsync<StamtabelKeuringsResultaatActie>(mCancellationToken)},

                {nameof(StamtabelKeuringsResultaatWerkzaamheden), () => this.Client.SyncTableAsync<StamtabelKeuringsResultaatWerkzaamheden>(mCancellationToken)},
                {nameof(StamtabelContractPrijs), () => this.Client.SyncTableAsync<StamtabelContractPrijs>(mCancellationToken)},
                {nameof(KeuringsCheckListVraag), () => this.Client.SyncTableAsync<KeuringsCheckListVraag>(mCancellationToken)},
                {nameof(StandaardVervangenOnderdeel), () => this.Client.SyncTableAsync<StandaardVervangenOnderdeel>(mCancellationToken)},
                {nameof(StamtabelOnderhoudActies), () => this.Client.SyncTableAsync<StamtabelOnderhoudActies>(mCancellationToken)},
                {nameof(ArtikelSamenGesteldProduct), () => this.Client.SyncTableAsync<ArtikelSamenGesteldProduct>(mCancellationToken)},
                {nameof(AfspraakActiviteit), () => this.Client.SyncTableAsync<AfspraakActiviteit>(mCancellationToken)},
                {nameof(AfspraakStatus), () => this.Client.SyncTableAsync<AfspraakStatus>(mCancellationToken)},
                {nameof(Domain.Entities.KeuringsType), () => this.Client.SyncTableAsync<Domain.Entities.KeuringsType>(mCancellationToken)},
                {nameof(StamtabelLabelsOptioneleVelden), () => this.Client.SyncTableAsync<StamtabelLabelsOptioneleVelden>(mCancellationToken)},
                {nameof(Keuzelijst), () => this.Client.SyncTableAsync<Keuzelijst>(mCancellationToken)},
                {nameof(NotitiesCategorie), () => this.Client.SyncTableAsync<NotitiesCategorie>(mCancellationToken)},
                {nameof(StamtabelMagazijn), () => this.Client.SyncTableAsync<StamtabelMagazijn>(mCancellationToken)},
                {nameof(WorkshiftBookingType), () => this.Client.SyncTableAsync<WorkshiftBookingType>(mCancellationToken)},
                {nameof(Voertuig), () => this.Client.SyncTableAsync<Voertuig>(mCancellationToken)},
                {nameof(BomItemList), () => this.Client.SyncTableAsync<BomItemList>(mCancellationToken)},
                {nameof(BomItemListAction), () => this.Client.SyncTableAsync<BomItemListAction>(mCancellationToken)},
                {nameof(BomKenmerk), () => this.Client.SyncTableAsync<BomKenmerk>(mCancellationToken)},
                {nameof(StamtabelArtikelGroep), () => this.Client.SyncTableAsync<StamtabelArtikelGroep>(mCancellationToken)},
                {nameof(ReparatieStatus), () => this.Client.SyncTableAsync<ReparatieStatus>(mCancellationToken)},
                {nameof(ValidationRules), () => this.Client.SyncTableAsync<ValidationRules>(mCancellationToken)},
                {nameof(KeuringsCheckListGroep), () => this.Client.SyncTableAsync<KeuringsCheckListGroep>(mCancellationToken)},
                {nameof(KeuringsCheckListAntwoordGroep), () => this.Client.SyncTableAsync<KeuringsCheckListAntwoordGroep>(mCancellationToken)},
                {nameof(KeuringsCheckListAntwoordEenheid), () => this.Client.SyncTableAsync<KeuringsCheckListAntwoordEenheid>(mCancellationToken)},
                {nameof(KeuringsCheckListAntwoord), () => this.Client.SyncTableAsync<KeuringsCheckListAntwoord>(mCancellationToken)},
                {nameof(StamtabelKeuringsObjectKenmerk), () => this.Client.SyncTableAsync<StamtabelKeuringsObjectKenmerk>(mCancellationToken)},
                {nameof(StamtabelKeuringsObjectKenmerkConfig), () => this.Client.SyncTableAsync<StamtabelKeuringsObjectKenmerkConfig>(mCancellationToken)},
                {nameof(KeuringsCheckListExtraHandelingenDebiteur), () => this.Client.SyncTableAsync<KeuringsCheckListExtraHandelingenDebiteur>(mCancellationToken)},
                {nameof(BestelStatus), () => this.Client.SyncTableAsync<BestelStatus>(mCancellationToken)},

                {nameof(Notities), () => SyncNotitiesAsync()},
                {nameof(Medewerker), () => SyncMedewerkersAsync(UserConfig.UserId)},
                {nameof(StamtabelArtikelen), () => SyncStamtabelArtikelenAsync()},
                {nameof(DriveRegistration), () => SyncDriveRegistrations()},
                {nameof(WorkShift), () => SyncWorkShiftTable()},
                {nameof(WorkShiftActivity), () => SyncWorkShiftActivityTable()},
                {nameof(Afspraak), () => SyncAfspraakAsync()},
                {nameof(ServiceOrder), () => SyncServiceOrdersAsync()},
                {nameof(Relatie), () => SyncRelaties()},
                {nameof(KeuringsObject), () => SyncKeuringsObjectenContactPersoonAsync()},
                {nameof(KeuringsObjectLokatie), () => SyncKeuringsObjectLokatieForServiceOrdersAsync()},
                {nameof(ServiceOrderKeuringsObjectCategorie), () => SyncServiceOrderKeuringsObjectCategorieAsync()},
                {nameof(PartsRequest), () => SyncPartsRequestAsync()},
                {nameof(RelatieSoortnummer), () => SyncRelaties(false)},
                {nameof(RelatiePlanningConfig), () => SyncRelatiePlanningConfigAsync()},
                {nameof(AfspraakDatum), () => SyncAfspraakDatumAsync()},
                {nameof(KeuringsResultaatBevindingen), () => SyncKeuringsResultaatBevindingenAsync()},

                {nameof(KeuringsResultaatWerkzaamheden), () => SyncKeuringsResultaatWerkzaamheden()},
                {nameof(KeuringsResultaatVervangenOnderdeel), () => SynckeuringsResultaatVervangenOnderdeelAsync()},
                {nameof(Contract), () => SyncContract()},
                {nameof(ContactPersoon), () => Pull()},
                {nameof(ProjectMain), () => SyncProjectMainAsync()},
                {nameof(AnnotationIcons), () => SyncAnnotationIconsAsync()}
            };
        }

        #endregion

        #region Fields

        /// <summary>
        /// This field is static but filled by the instance constructor, so the last SyncService
        /// built owns the delegates. Their captured `this` points at that instance.
        /// </summary>
        private static Dictionary<string, Func<Task>> mTableSyncFunctions;

        #endregion

        #region Properties


        #endregion

        #region Public Methods

#if LESSER_COPY // InitAsync: the fuller copy is in SyncService.InitAndLogin.cs
        public async Task InitAsync()
        {
            string path = string.Empty;

            // The offline store always lives under a fixed all-zero folder name, which is the same
            // for every user.
            string directory =
                DependencyService.Get<IFileHelper>().GetDirectory("offlinesync/00000000-0000-0000-0000-000000000000");

            path = Path.Combine(directory, DbName);

            // CreateDirectory does nothing when the folder already exists, so this is safe to call
            // on every start.
            Directory.CreateDirectory(directory);

            LoadConfig();

            // This branch runs when the database file is missing or no user configuration was
            // loaded. It checks the tables, preloads the settings and returns early, so it skips
            // the file upload and the push below.
            if (!File.Exists(path) || NewDatabase)
            {
                await CheckDatabaseTables(path);

                await PreLoadServerDataSettings();
                await UpdateWebServiceInformationAsync();
                await UpdatzenbeRixServiceClientSettingsAndPreloadTables();

                return;
            }

            // A pending client reset flag is consumed once here. It is removed before the refresh
            // so that a failure does not repeat it on the next start.
            if (Preferences.Get("ClientReset", false))
            {
                Preferences.Remove("ClientReset");
                await UpdateWebServiceInformationAsync();
            }

            // Maak tabellen aan in Database.localstore.db
            await Store.InitializeAsync();

            // Photos are uploaded before the settings sync and before the pushes.
            await UploadFilesAsync();

            await SyncPdaSettingsAsync();

            // On the very first sync an extra push runs. This means the queue is pushed twice in a
            // row before the employee sync.
            if (!InitalSync.IsChecked && !Preferences.ContainsKey("InitialSync"))
            {
                await Client.SyncContext.PushAsync();
            }

            // Push alle veranderingen
            await Client.SyncContext.PushAsync();

            await SyncMedewerkersAsync(UserConfig.UserId);

            await UpdateWebServiceInformationAsync();
            await UpdatzenbeRixServiceClientSettingsAndPreloadTables();
        }
#endif

        private async Task UploadFilesAsync() 
        {
            int statusCounter = 0;

            string rootPath = Path.Combine(await this.mFileHelper.GetLocalFilePath(string.Empty), "Documentbeheer");
            if (!Directory.Exists(rootPath))
            {
                return;
            }
            
            string[] filePaths;

            var directories = Directory.GetDirectories(rootPath);

            // The loading dialog is disposed when the method exits, and that includes an exception
            // thrown during upload.
            using var dialog = mUserDialogService.Loading("Files");
            if (!dialog.IsShowing)
            {
                dialog.Show();
            }

            foreach ( var dir in directories)
            {
                string fotoPath = Path.Combine(dir, "Foto - KeuringsResultaat");
                string directoryName;

                List<string> dirs = new List<string>
                {
                    "Foto - KeuringsResultaat",
                    "Foto - Annotationmaps"
                };

                foreach (var dirt in dirs)
                {
                    directoryName = dirt;
                    fotoPath = Path.Combine(dir, directoryName);

                    if (Directory.Exists(fotoPath))
                    {
                        filePaths = Directory.GetFiles(fotoPath, "*.*");

                        foreach (string filePath in filePaths)
                        {
                            statusCounter++;

                            // The remote path is the file path relative to the Documentbeheer
                            // root, with the file name removed. Replace acts on every occurrence,
                            // so a folder name that contains the file name is shortened as well.
                            var remotePath = filePath.Replace(rootPath, string.Empty);
                            remotePath = remotePath.Replace(Path.GetFileName(filePath), string.Empty);

                            // The counter runs across both photo folders of a directory, while the
                            // total shows only the current folder's file count. The label can
                            // therefore read beyond its total, such as "File 7-4".
                            dialog.Title = $"File {statusCounter}-{filePaths.Length}";

                            // Each file is read fully into memory before upload, so the peak
                            // memory use equals the largest file.
                            if (await RemoteService.UploadLargeFiles(AuthToken, Path.GetFileName(filePath), remotePath, File.ReadAllBytes(filePath)))
                            {
                                // Annotation maps are uploaded but kept on the device, while
                                // inspection result photos are deleted once the upload reports
                                // success. When an upload fails, the file stays and is uploaded
                                // again on the next run.
                                if (directoryName != "Foto - Annotationmaps")
                                {
                                    File.Delete(filePath);
                                }
                            }
                        }
                    }
                }

                fotoPath = Path.Combine(dir, "Foto - KeuringsObjecten");

                if (Directory.Exists(fotoPath))
                {
                    filePaths = Directory.GetFiles(fotoPath, "*.*");
                    // The counter is reset here, so object photos are numbered from 1 within their
                    // own folder.
                    statusCounter = 0;

                    foreach (string filePath in filePaths)
                    {
                        statusCounter++;

                        var remotePath = filePath.Replace(rootPath, string.Empty);
                        remotePath = remotePath.Replace(Path.GetFileName(filePath), string.Empty);

                        dialog.Title = $"File {statusCounter}-{filePaths.Length}";

                        // Object photos are always deleted after a successful upload. Unlike
                        // annotation maps, none of them are kept.
                        var fileHandling = await RemoteService.UploadLargeFiles(AuthToken, Path.GetFileName(filePath), remotePath, File.ReadAllBytes(filePath));
                        if (fileHandling)
                        {
                            File.Delete(filePath);
                        }
                    }
                }
            }
        }

        public void CheckOperations()
        {
            try
            {
                // The loading dialog is shown and hidden through the main thread because this
                // method can run off the UI thread. The finally block hides it on success and on
                // error alike.
                Device.BeginInvokeOnMainThread(() => { mUserDialogService.ShowLoading("Checking sync"); });

                var operations = Store.ExecuteQuery("SELECT * FROM __operations").Select(x => x.ToObject<Operation>())
                    .ToList();

                // The grouping is lazy and is enumerated twice. Both passes work on the same
                // in-memory list.
                var operationsPerTable = operations.GroupBy(q => q.tableName);

                var pkeys = new List<Tuple<string, string>>();

                using (PdaContext dbContext = new PdaContext(false))
                {
                    foreach (var operationGroup in operationsPerTable)
                    {
                        // Map the table name from the operation queue to an EF Core entity to
                        // learn its primary key column. An unknown table throws, which leads to
                        // the catch block and ends the whole check, so later tables are not
                        // examined either.
                        var entity = dbContext.Model.GetEntityTypes()
                            .FirstOrDefault(x => x.GetTableName() == operationGroup.Key);

                        if (entity == null)
                        {
                            throw new Exception($"Table not found {operationGroup.Key}.");
                        }

                        string tableName = entity.GetTableName();
                        // Only the first primary key property is used. For a composite key the
                        // orphan query compares against that single column.
                        string keyName = entity.FindPrimaryKey().Properties.FirstOrDefault()?.Name;

                        pkeys.Add(Tuple.Create(tableName, keyName));
                    }
                }

                // This second pass reuses the same grouping as the first, so every group that
                // reached this loop has an entry in pkeys.
                foreach (var operationGroup in operationsPerTable)
                {
                    var s = pkeys.FirstOrDefault(q => q.Item1 == operationGroup.Key);

                    if (s != null)
                    {
                        // Select the queued operations of this table whose item no longer exists
                        // locally. The item id is matched both as stored and lowercased, so a key
                        // kept in lowercase still counts as present. Only operations with zero
                        // matching rows are selected.
                        var missAlertOperations = Store.ExecuteQuery(
                            $"SELECT * FROM __operations o WHERE o.tableName = '{s.Item1}' AND (SELECT COUNT(*) FROM {s.Item1} s WHERE s.{s.Item2} = o.itemId OR s.{s.Item2} = lower(o.itemId)) = 0");

                        if (missAlertOperations.Count > 0)
                        {
                            var data = missAlertOperations.Select(x => x.ToObject<Operation>()).ToList();

                            var ss = string.Join("', '", data.Select(q => q.id?.Replace("'", "''")));

                            // Operation ids are joined into one quoted IN list, and single quotes
                            // inside an id are doubled first. This removes only the orphaned
                            // operations of this table and leaves the local rows untouched.
                            Store.ExecuteQuery($"DELETE FROM __operations WHERE id in ('{ss}')");
                        }
                    }
                }
            }
            catch (Exception e)
            {
                mLogger.Error(e);
            }
            finally
            {
                Device.BeginInvokeOnMainThread(() => { mUserDialogService.HideLoading(); });
            }
        }

        public bool PreloadConfigAsync(bool checkdb = true)
        {
            try
            {
                if (UserConfig == null)
                {
                    UserConfig = new UserConfiguration();
                }

                // An empty employee id means no user has been configured. The database is then
                // treated as new and the credentials are cleared.
                if (UserConfig.MedewerkerGuid == Guid.Empty)
                {
                    NewDatabase = true;

                    UserConfig.MedewerkerGuid = Guid.Empty;
                    UserConfig.Password = null;
                    UserConfig.User = null;

                    return false;
                }

                return true;
            }
            catch (Exception)
            {

            }

            // Any exception while checking the configuration counts as no valid configuration.
            return false;
        }

        #endregion

    }
}

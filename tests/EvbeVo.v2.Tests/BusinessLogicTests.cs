/*
 * Tests the client's business-logic layer wired the way the app host wires it. Caliburn's static
 * IoC delegates point at a per-test SimpleContainer, and EVBEVO_DATA points at a per-test temp
 * folder. Some tests construct their services by hand; others register them and let IoC resolve
 * the whole graph. Tests that open the local store keep the client in mClient so Dispose can close
 * it before deleting the folder. The sync test logs in, initialises and syncs twice against a
 * local HTTP server, checking pull order through the __config table and the push through the
 * server's table endpoint.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using AndroidHost.Headless;
using Caliburn.Micro;
using Caliburn.Micro.Xamarin.Forms;
using EvbeVo.v2.Client.BusinessLogic;
using EvbeVo.v2.Client.BusinessLogic.DataSync;
using EvbeVo.v2.Client.BusinessLogic.Implementations;
using EvbeVo.v2.Client.BusinessLogic.Interfaces;
using EvbeVo.v2.Client.BusinessLogic.Dialogs;
using EvbeVo.v2.Client.BusinessLogic.Navigation;
using EvbeVo.v2.Client.BusinessLogic.Services;
using EvbeVo.v2.Client.Domain.Entities;
using EvbeVo.v2.Client.Domain.Services;
using EvbeVo.v2.Client.Domain.Services.Helpers.ActivityTracking;
using EvbeVo.v2.Client.Domain.Services.Interfaces;
using EvbeVo.v2.Client.Domain.Services.MobileService;
using EvbeVo.v2.Client.Interfaces.MobileService;
using EvbeVo.v2.Shared.Common.Models;
using Microsoft.Extensions.Caching.Memory;
using Newtonsoft.Json.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;

namespace EvbeVo.v2.Tests.ViewModels
{
    /// <summary>
    /// Empty screen in a ViewModels namespace so that Caliburn's naming convention maps it to
    /// ProefView in the matching Views namespace; the adapter test depends on that pair.
    /// </summary>
    public class ProefViewModel : Screen { }
}

namespace EvbeVo.v2.Tests.Views
{
    public class ProefView : ContentPage { }
}

namespace EvbeVo.v2.Tests
{
    /// <summary>
    /// Part 001's business logic as App joins it: the state carried between screens, the sync
    /// service's store (localstore.db in a temp EVBEVO_DATA folder), the navigation adapter and
    /// the logger, with Caliburn's IoC over a SimpleContainer as the host sets it.
    /// </summary>
    [Collection("EVBEVO_DATA")]
    public class BusinessLogicTests : IDisposable
    {
        /// <summary>
        /// Unique per instance, and xUnit makes a new class instance for each test, so every test
        /// gets its own data folder and container.
        /// </summary>
        readonly string mFolder = Path.Combine(Path.GetTempPath(), "evbevo-" + Guid.NewGuid().ToString("N"));
        readonly SimpleContainer mContainer = new SimpleContainer();
        /// <summary>
        /// Set only by tests that open a store, which is why Dispose checks it for null.
        /// </summary>
        LocalMobileServiceClient mClient;

        /// <summary>
        /// The device and the dialogs of the host, answering every call with a plain value.
        /// </summary>
        public class Host : DispatchProxy
        {
            /// <summary>
            /// DispatchProxy.Create needs the interface as a compile-time type argument, hence this
            /// generic helper.
            /// </summary>
            public static T Of<T>() => Create<T, Host>();

            /// <summary>
            /// Chooses the reply from the return type alone; the arguments are ignored.
            /// </summary>
            protected override object Invoke(MethodInfo method, object[] args)
            {
                var type = method.ReturnType;
                if (type == typeof(string)) return "host";
                // Only the non-generic Task matches here; a Task<T> return is a different class
                // and falls through to null on the last line.
                if (type == typeof(Task)) return Task.CompletedTask;
                // Interface results get a nested proxy, built through reflection because the type
                // is known only at run time.
                if (type.IsInterface) return typeof(Host).GetMethod(nameof(Of)).MakeGenericMethod(type).Invoke(null, null);
                // typeof(void) counts as a value type in reflection but cannot be instantiated, so
                // void is excluded and yields null; other structs get their default value, e.g.
                // false or 0.
                return type.IsValueType && type != typeof(void) ? Activator.CreateInstance(type) : null;
            }
        }

        /// <summary>
        /// The variable and the IoC delegates are process-wide, so the class sits in the
        /// EVBEVO_DATA collection, whose classes xUnit runs one at a time.
        /// </summary>
        public BusinessLogicTests()
        {
            Environment.SetEnvironmentVariable("EVBEVO_DATA", mFolder);
            IoC.GetInstance = mContainer.GetInstance;
            IoC.GetAllInstances = t => mContainer.GetAllInstances(t, null);
            IoC.BuildUp = mContainer.BuildUp;
        }

        public void Dispose()
        {
            // The store keeps the SQLite file open, so it is closed before the folder is removed.
            if (mClient != null) ((IDisposable)mClient.Store).Dispose();
            Environment.SetEnvironmentVariable("EVBEVO_DATA", null);
            // Pooled connections can hold the database file after disposal; clearing them lets the
            // recursive delete succeed.
            Microsoft.Data.Sqlite.SqliteConnection.ClearAllPools();
            if (Directory.Exists(mFolder)) Directory.Delete(mFolder, true);
        }

        [Fact]
        public void StateManagerKeepsEachOrdersInspectionObject()
        {
            var state = new StateManager();
            var gemeld = new List<string>();
            ((INotifyPropertyChanged)state).PropertyChanged += (s, e) => gemeld.Add(e.PropertyName);
            Guid orderA = Guid.NewGuid(), orderB = Guid.NewGuid(), blusser = Guid.NewGuid();

            // Trace: blusser is chosen while order A is current, switching to B shows no object,
            // switching back to A restores blusser, so the choice is remembered per order.
            state.CurrentServiceOrder = orderA;
            state.CurrentKeuringsObject = blusser;
            state.CurrentServiceOrder = orderB;
            Assert.Null(state.CurrentKeuringsObject);
            state.CurrentServiceOrder = orderA;

            Assert.Equal(blusser, state.CurrentKeuringsObject);
            Assert.Contains(nameof(StateManager.CurrentServiceOrder), gemeld);
        }

        [Fact]
        public async Task OperationsExportHoldsOnlyTheRowsWaitingToBePushed()
        {
            var files = new DomainServicesTests.HostFiles();
            var log = new LogHelper();
            // UpdateSyncUrl is awaited before any insert or upsert, as every test here does before
            // touching the store.
            mClient = new LocalMobileServiceClient(null, log, files);
            await mClient.UpdateSyncUrl("http://localhost/");
            var sync = new SyncService(files, null, log, null, mClient, null, null, null, null);
            // Registered in the container IoC resolves from, since the export call below receives
            // nothing but a file name.
            mContainer.Instance<IFileHelper>(files)
                .Instance<IDataService>(new DataService(sync, new MemoryCache(new MemoryCacheOptions()), null, log, null, mClient));
            var gewijzigd = Guid.NewGuid().ToString().ToUpperInvariant();
            var opgehaald = Guid.NewGuid().ToString().ToUpperInvariant();
            // Inserted through the client, so it is queued as a pending operation, as the
            // __operations check in the domain tests shows.
            await mClient.InsertAsync(new Relatie { Id = gewijzigd, RelatieId = new Guid(gewijzigd), Naam = "Jansen BV" });
            // Written straight into the sync store; the assertions expect this row to be absent
            // from the export, unlike the one inserted through the client.
            await sync.Store.UpsertAsync(nameof(Relatie), new[] { new JObject { { "id", opgehaald }, { "relatieId", opgehaald }, { "naam", "Pietersen" } } }, true);

            Assert.True(await StoreOperations.OperationsTableToXml("ops"));

            // The name "ops" yields ops.zip in the app data folder, holding an ops.xml entry.
            using var zip = ZipFile.OpenRead(Path.Combine(FileSystem.AppDataDirectory, "ops.zip"));
            var xml = new StreamReader(zip.GetEntry("ops.xml").Open()).ReadToEnd();
            // The ids were uppercased; ignoring case lets either spelling in the XML match.
            Assert.Contains(gewijzigd, xml, StringComparison.OrdinalIgnoreCase);
            Assert.DoesNotContain(opgehaald, xml, StringComparison.OrdinalIgnoreCase);
        }

        [Fact]
        public void AdapterPushesTheViewTheConventionFindsBoundToItsViewModel()
        {
            // Forms must be initialised and an Application present before pages can be pushed; ??=
            // keeps one left by an earlier test.
            HeadlessForms.Init();
            Application.Current ??= new Application();
            var proef = new ViewModels.ProefViewModel();
            // Registered as an instance so the adapter resolves this same object, which the
            // BindingContext check depends on.
            mContainer.Instance(proef);
            var navigatie = new NavigationPage(new ContentPage());
            var adapter = new ModalNavigationPageAdapter(navigatie);

            // Both calls run before the asserts: Wait drives the navigation task, and RunPending
            // runs work still queued on the loop.
            MainThreadLoop.Wait(adapter.For<ViewModels.ProefViewModel>().Navigate());
            MainThreadLoop.RunPending();

            var pagina = Assert.IsType<Views.ProefView>(navigatie.CurrentPage);
            Assert.Same(proef, pagina.BindingContext);
            Assert.True(proef.IsActive);

            // Opened again from its own page, a second ProefView is pushed over the first.
            MainThreadLoop.Wait(adapter.For<ViewModels.ProefViewModel>().Navigate());
            MainThreadLoop.RunPending();

            // The root ContentPage plus two ProefView pages: 1 + 2 = 3.
            Assert.Equal(3, navigatie.Navigation.NavigationStack.Count);
            Assert.NotSame(pagina, Assert.IsType<Views.ProefView>(navigatie.CurrentPage));
        }

        [Fact]
        public void LoggerCountsEachRepeatedError()
        {
            var log = new LogHelper();
            log.ConfigureLogger("ERROR", "jan");

            for (var i = 0; i < 3; i++)
                log.WriteError(new InvalidOperationException("Verbinding weg"));

            // Three exceptions with the same message share one entry, keyed by the message text,
            // whose counter reaches 3.
            Assert.Equal(3, log.ExceptionCountDictionary["Verbinding weg"].Counter);
        }
    
        /// <summary>The logger, keeping the debug lines written to it.</summary>
        class Logboek : LogHelper, IAPKLogger
        {
            /// <summary>
            /// Collects each value passed to WriteDebug; the sync test asserts on it.
            /// </summary>
            public readonly List<string> Regels = new List<string>();

            /// <summary>
            /// Declared with new while the class re-lists IAPKLogger, so calls made through the
            /// interface map here rather than to the base method.
            /// </summary>
            public new void WriteDebug<T>(T de, [System.Runtime.CompilerServices.CallerMemberName] string memberName = "", [System.Runtime.CompilerServices.CallerFilePath] string sourceFilePath = "", [System.Runtime.CompilerServices.CallerLineNumber] int sourceLineNumber = 0)
            {
                // Locked because logging may come from several tasks at once, and List<T> does not
                // support concurrent adds.
                lock (Regels) Regels.Add(de?.ToString());
                base.WriteDebug(de, memberName, sourceFilePath, sourceLineNumber);
            }
        }

        /// <summary>
        /// Login, the new database and a full sync against the server stand-in (started here on a
        /// free 127.0.0.1 port): the licence is pulled before the other tables, each pull leaving
        /// its query's position in __config in the order of the pulls; the next sync pushes a row
        /// the device created.
        /// </summary>
        [Fact]
        public async Task SyncPullsTheLicenceFirstAndPushesWhatTheDeviceCreated()
        {
            // The server's data goes under the test folder, which Dispose removes; the trailing
            // slash is needed for the "tables/..." path appended at the end.
            var url = StandInServer.Start(Path.Combine(mFolder, "server")) + "/";

            var forms = new System.Threading.Thread(() => HeadlessForms.Init());
            forms.Start();
            forms.Join();
            var files = new DomainServicesTests.HostFiles();
            var log = new Logboek();
            mClient = new LocalMobileServiceClient(new LocalConfigService(files, log), log, files);
            mContainer.Instance<IFileHelper>(files).Instance<IAPKLogger>(log).Instance<IPdaMobileServiceClient>(mClient)
                .Instance<IActivityTracker>(new ActivityTracker()).Instance<IDevice>(Host.Of<IDevice>())
                .Instance<IAPKUserDialogs>(new TALNOFENActionSheet(Host.Of<Acr.UserDialogs.IUserDialogs>()))
                .Instance<IMemoryCache>(new MemoryCache(new MemoryCacheOptions()))
                .PerRequest<IEmployeeService, EmployeeService>().PerRequest<IPdaSettingsService, PdaSettingsService>()
                .Singleton<ICustomizationsService, CustomizationsService>().Singleton<ISyncService, SyncService>().Singleton<IDataService, DataService>();
            // Each concrete PdaEntity type gets its own closed registration, e.g.
            // IGenericDataService<Relatie> to GenericDataService<Relatie>, with a new instance per
            // request.
            foreach (var entity in typeof(Medewerker).Assembly.GetTypes().Where(t => typeof(PdaEntity).IsAssignableFrom(t) && !t.IsAbstract))
                mContainer.RegisterPerRequest(typeof(IGenericDataService<>).MakeGenericType(entity), null, typeof(GenericDataService<>).MakeGenericType(entity));
            // A singleton registration, so every later call and dependent service shares this
            // instance.
            var sync = IoC.Get<ISyncService>();
            await sync.InitializeClient(url);
            // The password is the lowercase hex form of the decoded base64 bytes; it is also
            // stored in UserConfig below.
            var wachtwoord = Convert.ToHexString(Convert.FromBase64String("NxYgqnWDCxOItjMFsNQvBg==")).ToLowerInvariant();
            Microsoft.WindowsAzure.MobileServices.MobileServiceUser user = null;
            // Retries until a user comes back: at most 600 attempts, 100 ms apart, about a minute.
            // The delay runs as the loop's step, after each failed attempt.
            for (var poging = 0; user == null && poging < 600; poging++, await Task.Delay(100))
                (user, _) = await sync.LoginAsync("jan", wachtwoord);
            Assert.NotNull(user);

            sync.PreloadConfigAsync(false);
            // Filled from the login result; UserId must be a GUID string, because it is parsed as
            // the employee id.
            sync.SyncURL = url;
            sync.UserConfig.UserId = user.UserId;
            sync.UserConfig.Token = user.MobileServiceAuthenticationToken;
            sync.UserConfig.Password = wachtwoord;
            sync.UserConfig.MedewerkerGuid = Guid.Parse(user.UserId);
            // Two calls at once make one pass: the second waits for the first and finds it done.
            var eerste = sync.InitAsync();
            await sync.InitAsync();
            await eerste;
            // Exactly one captured copy of the initialising line means a single pass ran.
            Assert.Single(log.Regels, EvbeVo.v2.Client.Localization.AppResources.INITIALIZING_DATASERVICE);
            var (gelukt, melding) = await sync.SyncAsync();

            Assert.True(gelukt, melding);
            // rowid follows insertion order, so the list is the order in which the pulls stored
            // their tokens; the table name is the second '|'-separated field of the id.
            var pulls = sync.Store.ExecuteQuery("SELECT id FROM __config WHERE id LIKE 'deltaToken|%' ORDER BY rowid").Select(r => r.Value<string>("id").Split('|')[1]).ToList();
            // Employees come first and the licence second; KeuringsObject only has to appear
            // somewhere after.
            Assert.Equal(new[] { nameof(Medewerker), nameof(Licentie) }, pulls.Take(2));
            Assert.Contains(nameof(KeuringsObject), pulls);

            var nieuw = Guid.NewGuid().ToString().ToUpperInvariant();
            // Created after the first sync, so only the second sync has it to push.
            await mClient.InsertAsync(new Relatie { Id = nieuw, RelatieId = new Guid(nieuw), Naam = "Nieuwe Klant BV" });
            Assert.True((await sync.SyncAsync()).success);
            using var http = new System.Net.Http.HttpClient();
            // X-ZUMO-AUTH is the Azure Mobile Apps auth header; reading the row straight from the
            // table endpoint shows the push reached the server.
            http.DefaultRequestHeaders.Add("X-ZUMO-AUTH", sync.UserConfig.Token);
            Assert.Contains("Nieuwe Klant BV", await http.GetStringAsync(url + "tables/Relatie/" + nieuw));
        }
    }
}

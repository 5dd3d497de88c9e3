/*
 * Builds the app's services by hand for tests on the local store. These are a fresh data folder
 * named in EVBEVO_DATA, a LocalMobileServiceClient, an activity tracker, and a container holding a
 * host device, settings, sync and data services. The map test then registers the order and
 * appointment services, seeds one relation with two orders, loads the map view model and checks
 * its pins. Dispose undoes the setup in a fixed order.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using AndroidHost.Headless;
using Caliburn.Micro;
using EvbeVo.v2.Client.BusinessLogic;
using EvbeVo.v2.Client.BusinessLogic.DataSync;
using EvbeVo.v2.Client.BusinessLogic.Implementations;
using EvbeVo.v2.Client.BusinessLogic.Interfaces;
using EvbeVo.v2.Client.Domain.Entities;
using EvbeVo.v2.Client.Domain.Services;
using EvbeVo.v2.Client.Domain.Services.Interfaces;
using EvbeVo.v2.Client.Domain.Services.MobileService;
using EvbeVo.v2.Client.Extensions.Helper;
using EvbeVo.v2.Client.Interfaces.MobileService;
using EvbeVo.v2.Client.ViewModels.Home;
using EvbeVo.v2.Client.ViewModels.Misc;
using EvbeVo.v2.Client.ViewModels.Project;
using EvbeVo.v2.Client.ViewModels.Timetable;
using EvbeVo.v2.Client.ViewModels.Article;
using EvbeVo.v2.Client.ViewModels.ServiceOrder;
using Microsoft.Extensions.Caching.Memory;
using Xamarin.Forms;
using Xunit;
using static EvbeVo.v2.Shared.Common.Constantes;

namespace EvbeVo.v2.Tests
{
    /// <summary>
    /// Runs after the parallel collections, alone: these tests use both the data folder and the
    /// Forms main-thread loop.
    /// </summary>
    [CollectionDefinition("Forms and EVBEVO_DATA", DisableParallelization = true)]
    public class FormsAndDataCollection
    {
    }

    /// <summary>
    /// Home-area view models over the local store: the order map.
    /// </summary>
    [Collection("Forms and EVBEVO_DATA")]
    public class HomeViewModelTests : IDisposable
    {
        /// <summary>
        /// A folder of its own for each instance: "N" formats the Guid as 32 hex digits without
        /// hyphens.
        /// </summary>
        readonly string mFolder = Path.Combine(Path.GetTempPath(), "evbevo-" + Guid.NewGuid().ToString("N"));
        readonly DomainServicesTests.HostLog mLog = new DomainServicesTests.HostLog();
        readonly LocalMobileServiceClient mClient;
        readonly TALNOFENSimpleContainer mContainer = new TALNOFENSimpleContainer();

        /// <summary>
        /// An IDevice for the host with a fixed name and id, always on Wifi, where every action
        /// does nothing or returns false or zero.
        /// </summary>
        class HostDevice : IDevice
        {
            public string DeviceName() => "host";
            public string DeviceId() => "host-0001";
            public string OSVersion => "host";
            public INetwork Network => null;
            public int AppDialogStyleId => 0;
            public ConnectivityType GetConnectionType() => ConnectivityType.Wifi;
            public void SetAwakeState(bool state) { }
            public bool InstallUpdate(string urlToZip) => false;
            public bool LaunchApp(string packageName) => false;
            public bool OpenFile(string filePath) => false;
            public Task EngageBluetoothSPPScanner() => Task.CompletedTask;
            public void UnassistCurrentActivityResizing() { }
            public void AssistCurrentActivityResizing() { }
            public long NanoTime() => 0;
            public long AvgNanoTime => 0;
            public void LogTrace(string tag, string message) { }
        }

        public HomeViewModelTests()
        {
            // Set before the client is built, and cleared again in Dispose.
            Environment.SetEnvironmentVariable("EVBEVO_DATA", mFolder);
            mClient = new LocalMobileServiceClient(null, mLog, new DomainServicesTests.HostFiles());
            // Constructors cannot await, so the async setup is waited on with Wait.
            mClient.UpdateSyncUrl("http://localhost/").Wait();
            var tracker = new EvbeVo.v2.Client.Domain.Services.Helpers.ActivityTracking.ActivityTracker();
            tracker.Init().Wait();
            // IPdaSettingsService must be registered here, before the SyncService below resolves
            // it through Get.
            mContainer.Instance<IPdaMobileServiceClient>(mClient).Instance<IAPKLogger>(mLog).Instance<IDevice>(new HostDevice())
                .Instance<IActivityTracker>(tracker)
                .PerRequest<IPdaSettingsService, PdaSettingsService>()
                .PerRequest<IGenericDataService<PdaInstellingenGebr_device>, GenericDataService<PdaInstellingenGebr_device>>()
                .Instance<IStateManager>(new StateManager());
            // Only the log, device, client and settings service are given to the SyncService; the
            // rest are null.
            var sync = new SyncService(null, null, mLog, Get<IDevice>(), mClient, null, Get<IPdaSettingsService>(), null, null) { IsInitialized = true };
            // The DataService shares this sync service and gets a new, empty MemoryCache.
            mContainer.Instance<ISyncService>(sync)
                .Instance<IDataService>(new DataService(sync, new MemoryCache(new MemoryCacheOptions()), Get<IDevice>(), mLog, Get<IPdaSettingsService>(), mClient));
        }

        public void Dispose()
        {
            ((IDisposable)mClient.Store).Dispose();
            Environment.SetEnvironmentVariable("EVBEVO_DATA", null);
            // Pooled connections can keep database files open after the store is disposed.
            // Clearing all pools first lets the folder delete go through.
            Microsoft.Data.Sqlite.SqliteConnection.ClearAllPools();
            if (Directory.Exists(mFolder)) Directory.Delete(mFolder, true);
        }

        T Get<T>() where T : class => mContainer.GetInstance<T>();

        [Fact]
        public void OrderMapPinsTheOpenOrdersAtTheirRelation()
        {
            // Forms must be initialised before the MapView below is created.
            HeadlessForms.Init();
            // The map view model and the services it needs are registered only for this test.
            mContainer.PerRequest<IGenericDataService<Relatie>, GenericDataService<Relatie>>()
                .PerRequest<IGenericDataService<ServiceOrder>, GenericDataService<ServiceOrder>>()
                .PerRequest<IGenericDataService<Afspraak>, GenericDataService<Afspraak>>()
                .PerRequest<IGenericDataService<AfspraakDatum>, GenericDataService<AfspraakDatum>>()
                .PerRequest<IGenericDataService<ServiceOrderKeuringsObjectCategorie>, GenericDataService<ServiceOrderKeuringsObjectCategorie>>()
                .PerRequest<IGenericDataService<ContactPersoon>, GenericDataService<ContactPersoon>>()
                .PerRequest<IGenericDataService<WorkShiftActivity>, GenericDataService<WorkShiftActivity>>()
                .PerRequest<IServiceOrderService, ServiceOrderService>()
                .PerRequest<IAppointmentService, AppointmentService>()
                .PerRequest<IWorkShiftService, WorkShiftService>()
                .PerRequest<IDriveRegistrationService, DriveRegistrationService>()
                .PerRequest<ServiceOrderMapViewModel>();
            var relatie = Guid.NewGuid();
            // Each async create is waited on through MainThreadLoop.Wait. The Id is the RelatieId
            // in upper case.
            MainThreadLoop.Wait(Get<IGenericDataService<Relatie>>().CreateAsync(new Relatie { Id = relatie.ToString().ToUpperInvariant(), RelatieId = relatie, Naam = "Jansen BV", Latitude = 52.1m, Longitude = 5.1m }));
            // Two orders at the same relation, each with an appointment dated now: SO-1 is open,
            // and SO-2 has ControleVoltooid set to true.
            foreach (var (nummer, afgemeld) in new[] { ("SO-1", false), ("SO-2", true) })
            {
                var order = Guid.NewGuid();
                MainThreadLoop.Wait(Get<IGenericDataService<ServiceOrder>>().CreateAsync(new ServiceOrder { Id = order.ToString().ToUpperInvariant(), ServiceOrderId = order, RelatieId = relatie, Nummer = nummer, ControleVoltooid = afgemeld }));
                MainThreadLoop.Wait(Get<IGenericDataService<Afspraak>>().CreateAsync(new Afspraak { Id = Guid.NewGuid().ToString(), AfspraakId = Guid.NewGuid(), ServiceOrderId = order, RelatieId = relatie, DatumVan = DateTime.Now }));
            }

            var kaart = Get<ServiceOrderMapViewModel>();
            // BuildUp is run on the view model before it is given the MapView.
            mContainer.BuildUp(kaart);
            var mapView = new Mapsui.UI.Forms.MapView();
            kaart.Setup(mapView);
            // The pins are read only after LoadServiceOrders has finished.
            MainThreadLoop.Wait(kaart.LoadServiceOrders());

            // The signed-off order stays off the map.
            var pin = Assert.Single(mapView.Pins);
            Assert.Equal("SO-1", ((ServiceOrderMapViewModel.ServiceOrderMapItemViewModel)pin.Tag).ServiceOrder.Nummer);
            // The relation's decimal 52.1m and 5.1m come out as the pin's double position (52.1,
            // 5.1).
            Assert.Equal((52.1, 5.1), (pin.Position.Latitude, pin.Position.Longitude));
        }
    }
}

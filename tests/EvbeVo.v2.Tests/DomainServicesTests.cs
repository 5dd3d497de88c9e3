/*
 * Tests the client's domain services over one local store. LocalMobileServiceClient creates and
 * writes that store, and PdaContext reads the same database with Entity Framework. The constructor
 * points EVBEVO_DATA at a fresh temp folder, creates the store through UpdateSyncUrl, builds the
 * views and the activity tracker, then registers the services per request, so each Get returns a
 * new instance over the same client. Tests create rows through the services and check what was
 * queued in __operations, how numbers and dates are derived, and what a later read returns.
 * Dispose closes the store, releases pooled connections and deletes the folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Caliburn.Micro;
using EvbeVo.v2.Client.BusinessLogic.Interfaces;
using EvbeVo.v2.Client.BusinessLogic.Services;
using EvbeVo.v2.Client.Data;
using EvbeVo.v2.Client.Domain.Entities;
using EvbeVo.v2.Client.Domain.Services;
using EvbeVo.v2.Client.Domain.Services.Helpers.ActivityTracking;
using EvbeVo.v2.Client.Domain.Services.Interfaces;
using EvbeVo.v2.Client.Domain.Services.MobileService;
using EvbeVo.v2.Client.Interfaces.MobileService;
using EvbeVo.v2.Shared.Common;
using EvbeVo.v2.Shared.Common.Models;
using Microsoft.EntityFrameworkCore;
using Xamarin.Essentials;
using Xunit;

namespace EvbeVo.v2.Tests
{
    /// <summary>
    /// The domain services as App joins them, over the local store (localstore.db in a temp
    /// EVBEVO_DATA folder) that LocalMobileServiceClient writes and PdaContext reads.
    /// </summary>
    [Collection("EVBEVO_DATA")]
    public class DomainServicesTests : IDisposable
    {
        readonly string mFolder = Path.Combine(Path.GetTempPath(), "evbevo-" + Guid.NewGuid().ToString("N"));
        readonly SimpleContainer mContainer = new SimpleContainer();
        readonly LocalMobileServiceClient mClient;

        // The host's parts the client needs: the data folder and a logger.
        internal class HostFiles : IFileHelper
        {
            /// <summary>
            /// Roots every path in FileSystem.AppDataDirectory; the other members pass straight
            /// through to System.IO. BusinessLogicTests reuses this class.
            /// </summary>
            public Task<string> GetLocalFilePath(string filename) => Task.FromResult(Path.Combine(FileSystem.AppDataDirectory, filename));
            public string GetDirectory(string folder) => Path.Combine(FileSystem.AppDataDirectory, folder);
            public bool Exists(string path) => File.Exists(path);
            public void WriteBytes(string path, byte[] bytes) => File.WriteAllBytes(path, bytes);
            public void Copy(string fromFilePath, string toFilePath) => File.Copy(fromFilePath, toFilePath);
            public void Delete(string path) => File.Delete(path);
            public Task<string> ReadAllText(string path) => File.ReadAllTextAsync(path);
            public Task WriteAllText(string path, string text) => File.WriteAllTextAsync(path, text);
        }

        /// <summary>
        /// Keeps the exceptions given to WriteError, Error and HandleError in Errors; warnings,
        /// debug lines and Write are dropped.
        /// </summary>
        internal class HostLog : IAPKLogger
        {
            public readonly List<Exception> Errors = new List<Exception>();
            public Dictionary<string, LogDetail> ExceptionCountDictionary { get; } = new Dictionary<string, LogDetail>();
            public Dictionary<string, string> DefaultlogItems { get; set; } = new Dictionary<string, string>();
            public void ConfigureLogger(string subjectLine, string user) { }
            public void Flush() { }
            public void WriteError<T>(T ex, [CallerMemberName] string m = "", [CallerFilePath] string f = "", [CallerLineNumber] int l = 0) where T : Exception => Errors.Add(ex);
            public void WriteWarning<T>(T wa, [CallerMemberName] string m = "", [CallerFilePath] string f = "", [CallerLineNumber] int l = 0) { }
            public void WriteDebug<T>(T de, [CallerMemberName] string m = "", [CallerFilePath] string f = "", [CallerLineNumber] int l = 0) { }
            public void Error(Exception exception) => Errors.Add(exception);
            public void Write(string message, Splat.LogLevel logLevel) { }
            public void HandleError(Exception ex) => Errors.Add(ex);
        }

        public DomainServicesTests()
        {
            Environment.SetEnvironmentVariable("EVBEVO_DATA", mFolder);
            mClient = new LocalMobileServiceClient(null, new HostLog(), new HostFiles());
            // A constructor cannot await, so Wait blocks here; EVBEVO_SYNC_URL, when set, replaces
            // the localhost default.
            mClient.UpdateSyncUrl(Environment.GetEnvironmentVariable("EVBEVO_SYNC_URL") ?? "http://localhost/").Wait();
            mClient.CreateViews();
            var tracker = new ActivityTracker();
            // Blocked on as well, so the tracker is initialised before it is registered.
            tracker.Init().Wait();
            // This registers a second HostLog, separate from the one the client got, so errors
            // logged by the services land in this instance.
            mContainer.Instance<IPdaMobileServiceClient>(mClient).Instance<IActivityTracker>(tracker)
                .Instance<IFileHelper>(new HostFiles()).Instance<IAPKLogger>(new HostLog());
            // Each concrete PdaEntity type gets its own closed registration of the generic data
            // service, with a new instance per request.
            foreach (var entity in typeof(Medewerker).Assembly.GetTypes().Where(t => typeof(PdaEntity).IsAssignableFrom(t) && !t.IsAbstract))
                mContainer.RegisterPerRequest(typeof(IGenericDataService<>).MakeGenericType(entity), null, typeof(GenericDataService<>).MakeGenericType(entity));
            // Per request: each Get builds a fresh service, so services share state through the
            // client and its store.
            mContainer.PerRequest<IServiceOrderService, ServiceOrderService>()
                .PerRequest<IInspectionObjectService, InspectionObjectService>()
                .PerRequest<IInspectionResultService, InspectionResultService>()
                .PerRequest<IInspectionObjectLocationService, InspectionObjectLocationService>()
                .PerRequest<IPdaSettingsService, PdaSettingsService>()
                .PerRequest<IChecklistService, ChecklistService>()
                .PerRequest<IBomListActionService, BomListActionService>()
                .PerRequest<IArticleService, ArticleService>()
                .PerRequest<ICustomizationsService, CustomizationsService>()
                .PerRequest<ILocalConfigService, LocalConfigService>()
                .PerRequest<IInspectionChecklistService, InspectionChecklistService>()
                .PerRequest<IInspectionResultChecklistService, InspectionResultChecklistService>()
                .PerRequest<IAdditionalActionService, AdditionalActionService>()
                .PerRequest<IWorkShiftService, WorkShiftService>();
        }

        public void Dispose()
        {
            ((IDisposable)mClient.Store).Dispose();
            Environment.SetEnvironmentVariable("EVBEVO_DATA", null);
            // Pooled connections can hold the file after the store is disposed; clearing them lets
            // the recursive delete succeed.
            Microsoft.Data.Sqlite.SqliteConnection.ClearAllPools();
            if (Directory.Exists(mFolder)) Directory.Delete(mFolder, true);
        }

        /// <summary>
        /// Resolves straight from the container with a null key, matching the unkeyed registrations
        /// above.
        /// </summary>
        T Get<T>() => (T)mContainer.GetInstance(typeof(T), null);

        /// <summary>
        /// Yields one GUID twice, uppercased as the string Id and through the out parameter for the
        /// typed id field, so both keys of an entity name the same row.
        /// </summary>
        static string NewId(out Guid guid) => (guid = Guid.NewGuid()).ToString().ToUpperInvariant();

        /// <summary>The data folder, whose first look-up of a file's path fails.</summary>
        class EersteKeerFout : HostFiles, IFileHelper
        {
            /// <summary>
            /// Counts look-ups; the post-increment below makes only the first call see 0.
            /// </summary>
            int mPogingen;

            /// <summary>
            /// Declared with new while the class re-lists IFileHelper, so a caller using the
            /// interface reaches this version. The first call returns a faulted task carrying the
            /// IOException; later calls return a path to tweede.db.
            /// </summary>
            public new Task<string> GetLocalFilePath(string filename) => mPogingen++ == 0
                ? Task.FromException<string>(new IOException("Opslag niet bereikbaar"))
                : Task.FromResult(Path.Combine(FileSystem.AppDataDirectory, "tweede.db"));
        }

        [Fact]
        public async Task AFailedClientCreationIsTriedAgainByTheNextSyncUrlUpdate()
        {
            var client = new LocalMobileServiceClient(null, new HostLog(), new EersteKeerFout());
            // The first update fails while getting the store path, and the exception reaches the
            // caller.
            await Assert.ThrowsAsync<IOException>(() => client.UpdateSyncUrl("http://localhost/"));

            // The second update gets a path and creates the store; a successful, empty
            // __operations query shows it exists.
            await client.UpdateSyncUrl("http://localhost/");
            Assert.Empty(client.ExecuteQueryOnStore("SELECT * FROM __operations"));
            ((IDisposable)client.Store).Dispose();
        }

        [Fact]
        public async Task CreatedEntityIsQueuedAndReadBackThroughPdaContext()
        {
            var relaties = Get<IGenericDataService<Relatie>>();
            await relaties.CreateAsync(new Relatie { Id = NewId(out var relatieId), RelatieId = relatieId, Naam = "Jansen BV", Bezoekplaats = "Utrecht" });

            // One create queues exactly one operation, naming the table and the row's GUID; case
            // is ignored because the Id was uppercased.
            var operation = Assert.Single(mClient.ExecuteQueryOnStore("SELECT * FROM __operations"));
            Assert.Equal("Relatie", operation.Value<string>("tableName"));
            Assert.Equal(relatieId.ToString(), operation.Value<string>("itemId"), ignoreCase: true);

            Assert.Equal("Utrecht", Assert.Single(await relaties.GetAllAsync(r => r.Naam == "Jansen BV")).Bezoekplaats);
            Assert.Equal("Jansen BV", (await relaties.GetByIdAsync(relatieId)).Naam);
            // A new PdaContext reads the same database through EF, so the row is visible outside
            // the sync store as well.
            using var context = new PdaContext();
            Assert.Equal(relatieId, context.Relatie.Single().RelatieId);
        }

        [Fact]
        public void KenmerkIsSavedWithItsConfigThroughPdaContext()
        {
            var kenmerkId = Guid.NewGuid();
            // The kenmerk and its config are added as one graph and saved with a single
            // SaveChanges.
            using (var context = new PdaContext())
            {
                context.Add(new StamtabelKeuringsObjectKenmerk { Id = kenmerkId.ToString(), KenmerkId = kenmerkId, Omschrijving = "CO5",
                    StamtabelKeuringsObjectKenmerkConfig = new StamtabelKeuringsObjectKenmerkConfig { Id = Guid.NewGuid(), KenmerkId = kenmerkId, Levensduur = 120 } });
                context.SaveChanges();
            }
            // A second context has tracked nothing, so the Include must load the config from the
            // database rather than return the object the first context held.
            using var gelezen = new PdaContext();
            Assert.Equal(120, gelezen.StamtabelKeuringsObjectKenmerk.Include(k => k.StamtabelKeuringsObjectKenmerkConfig).Single().StamtabelKeuringsObjectKenmerkConfig.Levensduur);
        }

        [Fact]
        public async Task NewObjectsGetTheNextWalkingRouteAndSubNumbers()
        {
            var objecten = Get<IInspectionObjectService>();
            var relatieId = Guid.NewGuid();

            // Consecutive main objects for the same relation get walking-route numbers 1 and 2.
            var eerste = await objecten.CreateNewMainObject(relatieId);
            var tweede = await objecten.CreateNewMainObject(relatieId);
            // Set only in memory, never saved; the expected sub numbers "12.1" and "12.2" follow
            // from this value.
            tweede.Nummmer = "12";
            var sub1 = await objecten.CreateNewSubObject(tweede);
            var sub2 = await objecten.CreateNewSubObject(tweede);

            Assert.Equal(new int?[] { 1, 2 }, new[] { eerste.LoopRouteNr, tweede.LoopRouteNr });
            Assert.Equal(new[] { "12.1", "12.2" }, new[] { sub1.Nummmer, sub2.Nummmer });
            // Cylinder numbers here are two digits, "01" and "02", whereas the copy test expects
            // "1" and "2".
            Assert.Equal(new[] { "01", "02" }, new[] { sub1.Cilindernummer, sub2.Cilindernummer });
            // Read back from the store to show that the parent link was saved.
            Assert.Equal(tweede.KeuringsObjectId, (await objecten.GetByIdAsync(sub2.KeuringsObjectId)).Parentid);
        }

        [Fact]
        public async Task OrderCountsPlannedObjectsUntilEachHasACountedResult()
        {
            var orders = Get<IServiceOrderService>();
            var objecten = Get<IInspectionObjectService>();
            var soorten = Get<IGenericDataService<StamtabelKeuringsObjectKenmerk>>();
            var resultaten = Get<IGenericDataService<KeuringsResultaat>>();
            var relatieId = Guid.NewGuid();
            // This kenmerk's Omschrijving is what the final count reports as Soort.
            await soorten.CreateAsync(new StamtabelKeuringsObjectKenmerk { Id = NewId(out var soortId), KenmerkId = soortId, Omschrijving = "Poederblusser" });
            await orders.CreateAsync(new ServiceOrder { Id = NewId(out var orderId), ServiceOrderId = orderId, RelatieId = relatieId, Nummer = "SO-1" });

            var blusser = await objecten.CreateNewMainObject(relatieId);
            blusser.Categorieid = Guid.NewGuid();
            blusser.Soortid = soortId;
            await objecten.UpdateAsync(blusser);
            // Nothing has been planned on the order yet, so planned is not larger than inspected.
            Assert.False(await orders.IsAmountofPlannedInpsectionObjectsLargerThanInpectedObjects(orderId));

            // Called twice on purpose; the final count of 1 planned shows the second call adds no
            // duplicate.
            await orders.AddMissingCategoriesToServiceOrder(blusser, orderId);
            await orders.AddMissingCategoriesToServiceOrder(blusser, orderId);
            Assert.True(await orders.IsAmountofPlannedInpsectionObjectsLargerThanInpectedObjects(orderId));

            // A result the order does not count (status 30, not applicable) leaves it planned.
            await resultaten.CreateAsync(new KeuringsResultaat { Id = NewId(out var nvtId), KeuringsResultaatId = nvtId, KeuringsObjectId = blusser.KeuringsObjectId, ServiceOrderId = orderId, KeuringsTypeId = 1, StatusId = 30 });
            Assert.True(await orders.IsAmountofPlannedInpsectionObjectsLargerThanInpectedObjects(orderId));
            // Status 10 does count: 1 planned and 1 executed, so planned is no longer larger.
            await resultaten.CreateAsync(new KeuringsResultaat { Id = NewId(out var okId), KeuringsResultaatId = okId, KeuringsObjectId = blusser.KeuringsObjectId, ServiceOrderId = orderId, KeuringsTypeId = 1, StatusId = 10 });
            Assert.False(await orders.IsAmountofPlannedInpsectionObjectsLargerThanInpectedObjects(orderId));

            var telling = Assert.Single(await orders.GetPlannedObjectsForServiceOrder(orderId, relatieId, true));
            // The tuple is the soort name, 1 planned and 1 executed; of the two results, only the
            // status-10 one is counted.
            Assert.Equal(("Poederblusser", 1, 1), (telling.Soort, telling.Planned, telling.NumberExecuted));
        }

        /// <summary>
        /// The copy of an object with sub-objects numbers the copies' cylinders from 1 again.
        /// </summary>
        [Fact]
        public async Task CopiedObjectNumbersItsSubObjectsFromOne()
        {
            var objecten = Get<IInspectionObjectService>();
            var relatieId = Guid.NewGuid();
            var hoofd = await objecten.CreateNewMainObject(relatieId);
            await objecten.CreateNewSubObject(hoofd);
            await objecten.CreateNewSubObject(hoofd);

            // The second tuple item reports that the source had sub-objects; the copy's subs are
            // looked up below under the copy's own id.
            var (kopie, metSubs) = await objecten.Copy(hoofd, false, false, Guid.Empty, relatieId);

            Assert.True(metSubs);
            // Sorted so that the comparison does not depend on read order.
            Assert.Equal(new[] { "1", "2" }, (await objecten.GetAllAsync(x => x.Parentid == kopie.KeuringsObjectId)).Select(x => x.Cilindernummer).OrderBy(x => x));
        }

        /// <summary>A new inspection result is numbered one above the object's highest result.</summary>
        [Fact]
        public async Task NewResultIsNumberedAfterTheObjectsHighest()
        {
            var resultaten = Get<IInspectionResultService>();
            var blusser = await Get<IInspectionObjectService>().CreateNewMainObject(Guid.NewGuid());
            // An existing result numbered 3 for this object, so the new one should be 3 + 1 = 4.
            await resultaten.CreateAsync(new KeuringsResultaat { Id = NewId(out var krId), KeuringsResultaatId = krId, KeuringsObjectId = blusser.KeuringsObjectId, Nummer = 3 });

            // The licence, employee and ids are fresh values; only the resulting number is
            // checked.
            var nieuw = await resultaten.CreateInspectionResult(new Licentie { Id = NewId(out _) }, blusser, new Medewerker { MedewerkerId = Guid.NewGuid() }, Guid.NewGuid(), null,
                Constantes.KeuringsStatus.NotApplicable, false, DateTimeOffset.Now, Constantes.KeuringsType.Keuring);

            Assert.Equal(4, nieuw.Nummer);
        }

        /// <summary>
        /// A repeating additional action with frequency 0 is due on 1 January of the build year until
        /// it is performed, then on its latest execution; deleting the last one takes the latest
        /// execution's checklist row and keeps the earlier one.
        /// </summary>
        [Fact]
        public async Task AdditionalActionWithoutFrequencyIsListedAndItsLatestExecutionDeleted()
        {
            var objecten = Get<IInspectionObjectService>();
            var acties = Get<IAdditionalActionService>();
            var regels = Get<IGenericDataService<KeuringsResultaatCheckList>>();
            var blusser = await objecten.CreateNewMainObject(Guid.NewGuid());
            (blusser.Categorieid, blusser.Soortid, blusser.Bouwjaar) = (Guid.NewGuid(), Guid.NewGuid(), 2010);
            // Saves build year 2010 together with the category and soort that the link row below
            // matches.
            await objecten.UpdateAsync(blusser);
            var ehId = Guid.NewGuid();
            // Frequency 0 and repeating, the case this test is about.
            await Get<IGenericDataService<KeuringsCheckListExtraHandelingen>>().CreateAsync(new KeuringsCheckListExtraHandelingen { Id = ehId, Omschrijving = "Revisie", Frequentie = 0, Repeterend = true });
            // Links the action to this object's category and soort, so that GetList returns it for
            // the object.
            await Get<IGenericDataService<KeuringsCheckListExtraHandelingenPerSoortCategorie>>().CreateAsync(new KeuringsCheckListExtraHandelingenPerSoortCategorie { Id = Guid.NewGuid(), ExtraHandelingId = ehId, CategorieId = blusser.Categorieid, SoortId = blusser.Soortid });

            // Never performed yet, so it is due on 1 January of build year 2010.
            Assert.Equal(new DateTime(2010, 1, 1), Assert.Single(await acties.GetList(blusser.KeuringsObjectId)).UitvoerenOp);

            var uitgevoerd = new List<KeuringsResultaat>();
            foreach (var jaar in new[] { 2023, 2024 })
            {
                // Two executions, on 1 March 2023 and 1 March 2024, each with a checklist row
                // answering the action.
                uitgevoerd.Add(new KeuringsResultaat { Id = NewId(out var krId), KeuringsResultaatId = krId, KeuringsObjectId = blusser.KeuringsObjectId, Keuringsdatum = new DateTime(jaar, 3, 1) });
                await Get<IGenericDataService<KeuringsResultaat>>().CreateAsync(uitgevoerd.Last());
                await regels.CreateAsync(new KeuringsResultaatCheckList { Id = NewId(out _), KeuringsResultaatId = krId, ExtraHandelingId = ehId, Antwoord = "Ja", AntwoordGoedgekeurd = "Ja" });
            }
            // The due date now follows the latest execution, 2024-03-01.
            Assert.Equal(new DateTime(2024, 3, 1), Assert.Single(await acties.GetList(blusser.KeuringsObjectId)).UitvoerenOp);

            // Given both results and no service orders, the delete reports success and should
            // remove only the 2024 checklist row.
            Assert.True(await acties.DeleteLastAdditionalActionFromObject(uitgevoerd, new List<ServiceOrder>(), ehId));
            // Only the row for the 2023 result remains.
            Assert.Equal(uitgevoerd[0].KeuringsResultaatId, Assert.Single(await regels.GetAllAsync(x => x.ExtraHandelingId == ehId)).KeuringsResultaatId);
        }

        /// <summary>
        /// Travel time before a shift's second activity: a gap after the first one of at least
        /// setting 21's 30 minutes becomes a type 20 entry; the outbound travel (type 30 from the
        /// shift start) is only for the first activity.
        /// </summary>
        [Fact]
        public async Task LaterActivityGetsTravelFromThePreviousStopNotFromTheShiftStart()
        {
            var diensten = Get<IWorkShiftService>();
            var activiteiten = Get<IGenericDataService<WorkShiftActivity>>();
            // Setting key 21 with value "30": the gap threshold in minutes.
            await Get<IGenericDataService<PdaInstellingenGebr_device>>().CreateAsync(new PdaInstellingenGebr_device { Id = 1, Settingkey = 21, Value = "30" });
            // Trace: the shift starts 08:00, the first activity runs 08:10–09:00 and the second
            // starts 10:00; the 60-minute gap is at least 30, giving one type 20 entry from 09:00
            // to 10:00.
            var dag = new DateTime(2024, 3, 4);
            await diensten.CreateAsync(new WorkShift { Id = NewId(out var dienstId), WorkShiftId = dienstId, UserId = Guid.NewGuid(), StartTime = dag.AddHours(8) });
            var tweede = new WorkShiftActivity { Id = NewId(out var tweedeId), WorkShiftActivityId = tweedeId, WorkshiftId = dienstId, BookingTypeId = 10, StartTime = dag.AddHours(10) };
            await activiteiten.CreateAsync(new WorkShiftActivity { Id = NewId(out var eersteId), WorkShiftActivityId = eersteId, WorkshiftId = dienstId, BookingTypeId = 10, StartTime = dag.AddHours(8).AddMinutes(10), StopTime = dag.AddHours(9) });
            await activiteiten.CreateAsync(tweede);

            // A type 30 entry would run from the 08:00 shift start; the single non-10 row checked
            // below shows none was made for this second activity.
            Assert.True(await diensten.CalculatieTravelTime(tweede));

            var reis = Assert.Single(await activiteiten.GetAllAsync(x => x.WorkshiftId == dienstId && x.BookingTypeId != 10));
            Assert.Equal((20, dag.AddHours(9), (DateTime?)dag.AddHours(10)), (reis.BookingTypeId, reis.StartTime, reis.StopTime));
        }

        /// <summary>Stopping the last activity with no shift open today, or a shift with nothing running, changes nothing.</summary>
        [Fact]
        public async Task StoppingWithoutAnOpenShiftOrRunningActivityDoesNothing()
        {
            var diensten = Get<IWorkShiftService>();
            var monteurId = Guid.NewGuid();
            // No shift exists yet for this user; the call must return without changing anything.
            await diensten.StopLastActivity(monteurId);
            await diensten.CreateAsync(new WorkShift { Id = NewId(out var dienstId), WorkShiftId = dienstId, UserId = monteurId, StartTime = DateTime.Now });
            // A shift is open today but has no activity, so its StopTime stays null.
            await diensten.StopLastActivity(monteurId);
            Assert.Null((await diensten.GetCurrentWorkshift(monteurId)).StopTime);
        }
    }
}

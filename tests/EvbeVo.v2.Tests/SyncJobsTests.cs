/*
 * Drives the client app through the host's text screen: Run sends taps, typed fields, back and
 * menu, and Until polls until the screen reaches a state. Each test then checks the app's data
 * folder, its local SQLite store and the server's store. All tests in the class share one server
 * fixture, so its rows carry over from test to test. Tests that change server rows in a way that
 * would disturb the others start a server of their own. The xunit collection keeps these tests
 * from running in parallel with ViewsTests, which also sets EVBEVO_DATA.
 */
using System;
using System.IO;
using System.Linq;
using EvbeVo.v2.Client.Localization;
using EvbeVo.v2.Client.Views.Home;
using EvbeVo.v2.Client.ViewModels.Misc;
using EvbeVo.v2.Client.Views.Misc;
using Newtonsoft.Json.Linq;
using SignaturePad.Forms;
using Xamarin.Forms;
using Xunit;

namespace EvbeVo.v2.Tests
{
    /// <summary>
    /// Log in, configure, synchronise and the pending-sync queue, typed on the host's text screen
    /// as a user would, against the server stand-in.
    /// </summary>
    [Collection("Forms and EVBEVO_DATA")]
    public class SyncJobsTests : HostJob, IClassFixture<StandInServerFixture>
    {
        /// <summary>
        /// Shared by every test in the class, so no test may assume the server's store is still as
        /// seeded.
        /// </summary>
        readonly StandInServerFixture mServer;

        public SyncJobsTests(StandInServerFixture server) => mServer = server;

        /// <summary>Start, Configuration with the sync URL, back (opens Sync), Sync, the login popup.</summary>
        void FirstStart(string user, string password)
        {
            StartApp();
            Run("tap Start");
            // After Start the app shows the configuration page; field 6 takes the sync URL.
            Until(() => mScreen.Top() is ConfigurationView);
            Run("type 6 " + mServer.Url, "back");
            Assert.IsType<SyncView>(mScreen.Top());
            // Login is left untapped, so each caller chooses how the attempt ends: waited on as a
            // sync, or answered with a dialog.
            Run("tap Sync", "type 1 " + user, "type 2 " + password);
        }

        [Fact]
        public void FirstStartLogsInWithTheServerAndTheFirstSyncFillsTheStore()
        {
            FirstStart("jan", "welkom");
            Synced("tap Login");

            var user = JObject.Parse(File.ReadAllText(Path.Combine(mFolder, "User.config.json")));
            Assert.Equal("b0129f98-7a99-5b02-8961-641b23495ac0", (string)user["MedewerkerGuid"]);
            // The stored password is a 32-hex-digit string, not the typed "welkom".
            Assert.Equal("37ebf64b2c5885a427b39c7118d7b69c", (string)user["Password"]);
            // ReadJwtToken only parses the token, so this checks its expiry and not its signature.
            var exp = new System.IdentityModel.Tokens.Jwt.JwtSecurityTokenHandler().ReadJwtToken((string)user["Token"]).ValidTo;
            Assert.True(exp > DateTime.UtcNow);
            Assert.Equal(mServer.Url, (string)JObject.Parse(File.ReadAllText(Path.Combine(mFolder, "config.json")))["SyncUrl"]);
            // For each table, the server's count of undeleted rows must equal the local count;
            // Afspraak is counted only for jan's MedewerkerId. SQLite returns COUNT as a long,
            // hence the cast.
            foreach (var table in new[] { "Licentie", "ServiceOrder", "Afspraak", "Relatie", "KeuringsObject", "StamtabelArtikelen" })
                Assert.Equal((long)mServer.Rows($"SELECT COUNT(*) AS n FROM {table} WHERE deleted = 0" + (table == "Afspraak" ? " AND MedewerkerId = 'b0129f98-7a99-5b02-8961-641b23495ac0'" : ""))[0]["n"], Local($"SELECT COUNT(*) FROM {table}"));
            // Afspraak and Medewerker are filtered tables: the engineer's own rows only.
            Assert.Equal("jan", (string)Rows(Path.Combine(mFolder, "localstore.db"), "SELECT Inlognaam FROM Medewerker").Single()["Inlognaam"]);
        }

        [Fact]
        public void FirstStartLoginRefusesWithTheAppsMessages()
        {
            FirstStart("jan", "fout");
            Run("tap Login");
            Until(() => mScreen.HasDialog);
            // The empty input answers the open dialog before the next attempt.
            Run("");
            Run("type 1 klaas", "type 2 welkom", "tap Login");
            Until(() => mScreen.HasDialog);
            Run("");
            // Only the user field is retyped, so field 2 still holds "welkom" from the attempt
            // before.
            Run("type 1 piet", "tap Login");
            Until(() => mScreen.HasDialog);
            Run("");

            var output = mOutput.ToString();
            // All three messages must appear somewhere in the output; their order is not checked.
            Assert.Contains(AppResources.IncorrectUserNameOrPassword, output);
            Assert.Contains(AppResources.UserNotFound, output);
            Assert.Contains(AppResources.NotAllowedToSync, output);
            // No refused attempt may write the user file.
            Assert.False(File.Exists(Path.Combine(mFolder, "User.config.json")));
        }

        [Fact]
        public void DailyLoginChecksTheStoredHashOfflineAndOpensTheDashboard()
        {
            DailyLogin(mServer, "fout");
            Until(() => mScreen.HasDialog);
            Assert.Contains(AppResources.INCORRECT, mOutput.ToString());
            Run("");
            // A wrong password leaves the app on the splash page.
            Assert.IsType<SplashLoadingView>(mScreen.Top());

            // Retyping field 2 alone is enough to reach the dashboard here; no tap follows.
            Run("type 2 welkom");
            Until(() => mScreen.Top() is HomeInformationView);
            Run("menu");
            Assert.Contains(AppResources.MenuSyncLabel, mOutput.ToString());
        }

        [Fact]
        public void TheFirstSyncPullsTheFloorPlansAnnotationsAndContractsOfEveryCustomer()
        {
            // A second floor plan of SO-24001's customer and one of SO-24002's, an annotation on
            // each plan of the first and an active contract of each customer.
            var server = Path.Combine(mFolder, "server");
            // A server of its own in the test's folder, so the rows added below do not reach the
            // class's shared server.
            var url = StandInServer.Start(server);
            var db = Path.Combine(server, "server.db");
            const string eerste = "9477090b-454e-58b5-8660-a1b496933cf4", tweede = "95c1ae01-2f72-5cc0-8919-033d10490738";
            // This adds two floor plans, one for each customer's RelatieId, on top of the one the
            // seed already holds for the first customer.
            Rows(db, "INSERT INTO AnnotationMaps (id, AnnotationMapId, Description, RelatieId, updatedAt) VALUES " +
                $"('A1000000-0000-4000-8000-000000000001', 'a1000000-0000-4000-8000-000000000001', 'Plattegrond magazijn', '{eerste}', '2024-01-01T00:00:00.000Z'), " +
                $"('A1000000-0000-4000-8000-000000000002', 'a1000000-0000-4000-8000-000000000002', 'Plattegrond werkplaats', '{tweede}', '2024-01-01T00:00:00.000Z')");
            // The test creates the Annotations and Contract tables itself before filling them.
            Rows(db, "CREATE TABLE Annotations (id TEXT PRIMARY KEY, updatedAt TEXT, deleted INTEGER NOT NULL DEFAULT 0, AnnotationId TEXT, X INTEGER, Y INTEGER, AnnotationMapId TEXT)");
            // Annotations point at a map by its lowercase AnnotationMapId, not by the uppercase id
            // column. The first one points at the seeded plan and the second at the plan added
            // above.
            Rows(db, "INSERT INTO Annotations VALUES ('A2000000-0000-4000-8000-000000000001', '2024-01-01T00:00:00.000Z', 0, 'a2000000-0000-4000-8000-000000000001', 1, 2, 'e9621215-4208-5955-9488-21800476831d'), " +
                "('A2000000-0000-4000-8000-000000000002', '2024-01-02T00:00:00.000Z', 0, 'a2000000-0000-4000-8000-000000000002', 3, 4, 'a1000000-0000-4000-8000-000000000001')");
            Rows(db, "CREATE TABLE Contract (id TEXT PRIMARY KEY, updatedAt TEXT, deleted INTEGER NOT NULL DEFAULT 0, ContractId TEXT, RelatieId TEXT, Actief INTEGER)");
            Rows(db, $"INSERT INTO Contract VALUES ('A3000000-0000-4000-8000-000000000001', '2024-01-01T00:00:00.000Z', 0, 'a3000000-0000-4000-8000-000000000001', '{eerste}', 1), " +
                $"('A3000000-0000-4000-8000-000000000002', '2024-01-02T00:00:00.000Z', 0, 'a3000000-0000-4000-8000-000000000002', '{tweede}', 1)");
            FirstSync(url);

            // 1 seeded plan + 2 added = 3.
            Assert.Equal(3L, Local("SELECT COUNT(*) FROM AnnotationMaps"));
            Assert.Equal(2L, Local("SELECT COUNT(*) FROM Annotations"));
            Assert.Equal(2L, Local("SELECT COUNT(*) FROM Contract"));
        }

        /// <summary>After the daily login: Configuration from the menu, an option switched on and a
        /// signature drawn; back saves them. On the class's server unless another is given.</summary>
        void Configure(StandInServerFixture server = null)
        {
            DailyLogin(server ?? mServer, "welkom");
            Until(() => mScreen.Top() is HomeInformationView);
            // Tapping the email-after-signing-off option is what sets MailAfterSigningOff in
            // config.json, which the configuration test checks.
            Run("menu", "tap Configuration", "tap 4", "tap " + AppResources.NaAfmeldenRapportageEmailen, "tap 5");
            var pad = All(mScreen.Top()).OfType<SignaturePadView>().Single();
            // The stroke is stored as "1,2;3,4": points are joined by ';' and each point's X and Y
            // by ','.
            pad.DrawStroke(new[] { new Point(1, 2), new Point(3, 4) });
            Run("back");
        }

        /// <summary>
        /// Walks the element tree depth-first, each parent before its children, so the signature
        /// pad is found however deep it sits on the page.
        /// </summary>
        static System.Collections.Generic.IEnumerable<Element> All(Element element)
            => new[] { element }.Concat(((IElementController)element).LogicalChildren.SelectMany(All));

        [Fact]
        public void ConfigurationKeepsOptionsAndTheEngineersSignature()
        {
            Configure();

            Assert.True((bool)JObject.Parse(File.ReadAllText(Path.Combine(mFolder, "config.json")))["MailAfterSigningOff"]);
            Assert.Equal("1,2;3,4", Local("SELECT Handtekening FROM Medewerker"));
        }

        OperationsViewModel Records()
        {
            // Needs the Sync page to be on top, since its Menu holds the support entries.
            Run("tap Menu", AppResources.SyncSupportMenu, AppResources.ShowSyncRecords);
            // The records page's view model exposes the queued operations.
            return (OperationsViewModel)mScreen.Top().BindingContext;
        }

        [Fact]
        public void TheSyncRecordsListTheQueuedChangeUntilItIsPushed()
        {
            // A server of its own: on the class's server another test may have pushed the same
            // change already, and the push of this copy would then meet a version conflict.
            Configure(new StandInServerFixture());
            Run("menu", "tap " + AppResources.MenuSyncLabel);
            // The single queued change is keyed by jan's Medewerker GUID, compared ignoring case.
            Assert.Equal("b0129f98-7a99-5b02-8961-641b23495ac0", Records().OperationItemList.Single().Key, StringComparer.OrdinalIgnoreCase);

            Run("back");
            Synced("tap Sync");
            Assert.Empty(Records().OperationItemList);
        }

        /// <summary>Tap Sync and wait for it to fail at the push.</summary>
        void PushFails()
        {
            // Split gives one more part than there are messages, so this counts earlier failures.
            // With one earlier failure the length is 2, and the wait below needs 3, so an old
            // message cannot end the wait.
            var fails = mOutput.ToString().Split(AppResources.FailedToPushChanges).Length;
            Run("tap Sync");
            Until(() => mOutput.ToString().Split(AppResources.FailedToPushChanges).Length > fails && !mScreen.IsBusy);
        }

        [Fact]
        public void AnUpdateTheServerRefusesStaysQueuedUntilTheServerTakesIt()
        {
            // FirstSync starts a fresh server and returns its folder, so the changes to its rows
            // below touch this test only.
            var db = Path.Combine(FirstSync(), "server.db");
            // Only the signature is drawn, without the options Configure also sets.
            Run("back", "menu", "tap Configuration", "tap 5");
            All(mScreen.Top()).OfType<SignaturePadView>().Single().DrawStroke(new[] { new Point(1, 2), new Point(3, 4) });
            Run("back", "menu", "tap " + AppResources.MenuSyncLabel);
            // Kept so that the version can be put back after the conflict.
            var versie = (string)Rows(db, "SELECT version FROM Medewerker WHERE Inlognaam = 'jan'").Single()["version"];

            // The engineer's row changed on the server since the pull: a version conflict.
            Rows(db, "UPDATE Medewerker SET version = 'elders' WHERE Inlognaam = 'jan'");
            PushFails();
            // The refused change stays queued.
            Assert.Single(Records().OperationItemList);
            // Then the server fails on every update of the row.
            Rows(db, $"UPDATE Medewerker SET version = '{versie}' WHERE Inlognaam = 'jan'; CREATE TRIGGER weiger BEFORE UPDATE ON Medewerker BEGIN SELECT RAISE(ABORT, 'weiger'); END");
            Run("back");
            PushFails();
            Assert.Single(Records().OperationItemList);
            // The aborted update left the server's signature empty.
            Assert.Null((string)Rows(db, "SELECT Handtekening FROM Medewerker WHERE Inlognaam = 'jan'").Single()["Handtekening"]);

            // With the trigger gone, the same queued change is now accepted and the queue empties.
            Rows(db, "DROP TRIGGER weiger");
            Run("back");
            Synced("tap Sync");
            Assert.Empty(Records().OperationItemList);
            Assert.Equal("1,2;3,4", (string)Rows(db, "SELECT Handtekening FROM Medewerker WHERE Inlognaam = 'jan'").Single()["Handtekening"]);
        }

        [Fact]
        public void SyncPushesTheLocalChangeAndTheSupportMenuRunsItsEntries()
        {
            Configure();
            // The queued change goes up as the operations XML first.
            Run("menu", "tap " + AppResources.MenuSyncLabel, "tap Menu", AppResources.SyncSupportMenu, AppResources.SyncXmlToBackOffice);
            // The upload lands somewhere under the server's files folder, so the zip is searched
            // for in every subfolder.
            Until(() => !mScreen.IsBusy && Directory.Exists(Path.Combine(mServer.Folder, "files")) && Directory.GetFiles(Path.Combine(mServer.Folder, "files"), "Backup.Operations.zip", SearchOption.AllDirectories).Any());
            using (var zip = System.IO.Compression.ZipFile.OpenRead(Directory.GetFiles(Path.Combine(mServer.Folder, "files"), "Backup.Operations.zip", SearchOption.AllDirectories).Single()))
                Assert.Contains("<Handtekening>1,2;3,4</Handtekening>", new StreamReader(zip.GetEntry("Backup.Operations.xml").Open()).ReadToEnd());
            Synced("tap Sync");

            Assert.Equal("1,2;3,4", (string)mServer.Rows("SELECT Handtekening FROM Medewerker WHERE Inlognaam = 'jan'").Single()["Handtekening"]);
            // After the sync, every UserActivity row on the server must have an Einde value.
            Assert.All(mServer.Rows("SELECT Einde FROM UserActivity"), row => Assert.NotNull((string)row["Einde"]));
            Assert.NotEmpty(mServer.Rows("SELECT * FROM Device"));

            Run("tap Menu", AppResources.SyncSupportMenu, AppResources.SyncDbToBackoffice);
            Until(() => !mScreen.IsBusy && Directory.Exists(Path.Combine(mServer.Folder, "files")));
            Run("tap Menu", AppResources.SyncSupportMenu, AppResources.SyncLogFileToBackoffice);
            // The logger's Tornevel.log goes up zipped, and is gone from the data folder after it.
            Until(() => !mScreen.IsBusy && Directory.GetFiles(Path.Combine(mServer.Folder, "files"), "Ignislog.zip", SearchOption.AllDirectories).Any());
            Assert.False(File.Exists(Path.Combine(mFolder, "Tornevel.log")));
            Run("tap Menu", AppResources.SyncSupportMenu, AppResources.SyncViewModel__Cleanup_database_of_stale_data);
            // The forced master-data resync is waited on like an ordinary sync.
            Synced("tap Menu", AppResources.SyncSupportMenu, AppResources.SyncViewModel_ShowSupportMenu__Force_resync_Master_Data);
            Assert.NotEmpty(Directory.GetFiles(Path.Combine(mServer.Folder, "files"), "*", SearchOption.AllDirectories));

            // Delete database: the sync after it logs in again and makes a new localstore.db.
            Run("tap Menu", AppResources.SyncSupportMenu, AppResources.DeleteDB, "y", "y", "y");
            Assert.False(File.Exists(Path.Combine(mFolder, "localstore.db")));
            // With localstore.db gone, the next sync asks for the login again.
            Synced("tap Sync", "type 1 jan", "type 2 welkom", "tap Login");
            Assert.NotEqual(0L, Local("SELECT COUNT(*) FROM ServiceOrder"));
        }
    }
}

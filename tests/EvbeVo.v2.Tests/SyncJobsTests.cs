using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Net.Http;
using AndroidHost;
using AndroidHost.Screen;
using EvbeVo.v2.Client.Localization;
using EvbeVo.v2.Client.Views.Home;
using EvbeVo.v2.Client.ViewModels.Misc;
using EvbeVo.v2.Client.Views.Misc;
using Microsoft.Data.Sqlite;
using Newtonsoft.Json.Linq;
using SignaturePad.Forms;
using Xamarin.Forms;
using Xunit;

namespace EvbeVo.v2.Tests
{
    /// <summary>
    /// The server stand-in (stubs/Server) as a process on a free port of 127.0.0.1, with its own
    /// data folder seeded from seed.json.
    /// </summary>
    public sealed class ServerProcess : IDisposable
    {
        readonly Process mProcess;

        public ServerProcess()
        {
            var bin = new DirectoryInfo(AppContext.BaseDirectory.TrimEnd('/', '\\'));
            var root = bin;
            while (!File.Exists(Path.Combine(root.FullName, "EvbeVo.v2.sln"))) root = root.Parent;
            var server = Path.Combine(root.FullName, "stubs", "Server");
            Folder = Path.Combine(Path.GetTempPath(), "evbevo-server-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Folder);
            File.Copy(Path.Combine(server, "seed.json"), Path.Combine(Folder, "seed.json"));
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Url = "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            var dll = Path.Combine(server, "bin", bin.Parent.Name, bin.Name, "EvbeVo.v2.Server.dll");
            mProcess = Process.Start(new ProcessStartInfo("dotnet", $"\"{dll}\" --urls {Url} --data \"{Folder}\"") { RedirectStandardOutput = true });
            mProcess.OutputDataReceived += (s, e) => { };
            mProcess.BeginOutputReadLine();
            using var http = new HttpClient();
            for (var end = DateTime.UtcNow.AddSeconds(60); ; System.Threading.Thread.Sleep(200))
            {
                try { http.GetAsync(Url + "/api/files?fileName=x&filePath=x").Wait(); break; }
                catch (AggregateException) when (DateTime.UtcNow < end && !mProcess.HasExited) { }
            }
        }

        public string Url { get; }

        public string Folder { get; }

        /// <summary>A data folder after the first start and sync, copied by the tests that go on from there.</summary>
        public string SyncedApp => Path.Combine(Folder, "app");

        /// <summary>Rows of the server's store.</summary>
        public JObject[] Rows(string sql)
        {
            using var connection = new SqliteConnection("Data Source=" + Path.Combine(Folder, "server.db"));
            connection.Open();
            using var command = connection.CreateCommand();
            command.CommandText = sql;
            using var reader = command.ExecuteReader();
            var rows = new System.Collections.Generic.List<JObject>();
            while (reader.Read())
                rows.Add(new JObject(Enumerable.Range(0, reader.FieldCount).Select(i => new JProperty(reader.GetName(i), reader.IsDBNull(i) ? null : reader.GetValue(i)))));
            return rows.ToArray();
        }

        public void Dispose()
        {
            mProcess.Kill(true);
            mProcess.WaitForExit(10000);
            SqliteConnection.ClearAllPools();
            Directory.Delete(Folder, true);
        }
    }

    /// <summary>
    /// Log in, configure, synchronise and the pending-sync queue, typed on the host's text screen
    /// as a user would, against the server stand-in.
    /// </summary>
    [Collection("Forms and EVBEVO_DATA")]
    public class SyncJobsTests : IClassFixture<ServerProcess>, IDisposable
    {
        readonly ServerProcess mServer;
        readonly string mFolder = Path.Combine(Path.GetTempPath(), "evbevo-" + Guid.NewGuid().ToString("N"));
        StringWriter mOutput;
        TextScreen mScreen;

        public SyncJobsTests(ServerProcess server)
        {
            mServer = server;
            Environment.SetEnvironmentVariable("EVBEVO_DATA", mFolder);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("EVBEVO_DATA", null);
            SqliteConnection.ClearAllPools();
            if (Directory.Exists(mFolder)) Directory.Delete(mFolder, true);
        }

        void StartApp()
        {
            // A new process starts without the last start's popups.
            if (Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack.Count > 0)
                _ = Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAllAsync(false);
            mOutput = new StringWriter();
            mScreen = new TextScreen(mOutput);
            var application = new HostApplication();
            application.OnCreate();
            new HostActivity(application, mScreen).OnCreate();
            Settle();
        }

        /// <summary>As the host's loop: the screen printed again once it is quiet.</summary>
        void Settle()
        {
            mScreen.Settle();
            if (!mScreen.HasDialog) mScreen.Show();
        }

        /// <summary>Types the lines; each waits until the screen is quiet.</summary>
        void Type(params string[] lines)
        {
            foreach (var line in lines)
            {
                mScreen.Execute(line);
                Settle();
            }
        }

        void Until(Func<bool> done, int seconds = 60)
        {
            var end = DateTime.UtcNow.AddSeconds(seconds);
            while (!done() && DateTime.UtcNow < end) Settle();
            Assert.True(done(), mOutput.ToString());
        }

        /// <summary>Types the lines that start a sync and waits for its success on the sync page.</summary>
        void Sync(params string[] lines)
        {
            mOutput.GetStringBuilder().Clear();
            Type(lines);
            Until(() => mScreen.Top() is SyncView && !mScreen.IsBusy && mOutput.ToString().Contains("Succesvol."));
        }

        JObject[] Local(string sql)
        {
            using var connection = new SqliteConnection("Data Source=" + Path.Combine(mFolder, "localstore.db"));
            connection.Open();
            using var command = connection.CreateCommand();
            command.CommandText = sql;
            using var reader = command.ExecuteReader();
            var rows = new System.Collections.Generic.List<JObject>();
            while (reader.Read())
                rows.Add(new JObject(Enumerable.Range(0, reader.FieldCount).Select(i => new JProperty(reader.GetName(i), reader.IsDBNull(i) ? null : reader.GetValue(i)))));
            return rows.ToArray();
        }

        /// <summary>Start, Configuration with the sync URL, back (opens Sync), Sync, the login popup.</summary>
        void FirstStart(string user, string password)
        {
            StartApp();
            Type("tap Start");
            Until(() => mScreen.Top() is ConfigurationView);
            Type("type 6 " + mServer.Url, "back");
            Assert.IsType<SyncView>(mScreen.Top());
            Type("tap Sync", "type 1 " + user, "type 2 " + password);
        }

        /// <summary>The next start of the app: the splash page's daily login.</summary>
        void DailyLogin(string password)
        {
            if (!Directory.Exists(mServer.SyncedApp))
            {
                FirstStart("jan", "welkom");
                Sync("tap Login");
                Copy(mFolder, mServer.SyncedApp);
            }
            else
                Copy(mServer.SyncedApp, mFolder);
            StartApp();
            Type("type 1 jan", "type 2 " + password);
        }

        static void Copy(string from, string to)
        {
            Directory.CreateDirectory(to);
            foreach (var file in Directory.GetFiles(from)) File.Copy(file, Path.Combine(to, Path.GetFileName(file)));
        }

        [Fact]
        public void FirstStartLogsInWithTheServerAndTheFirstSyncFillsTheStore()
        {
            FirstStart("jan", "welkom");
            Sync("tap Login");

            var user = JObject.Parse(File.ReadAllText(Path.Combine(mFolder, "User.config.json")));
            Assert.Equal("b0129f98-7a99-5b02-8961-641b23495ac0", (string)user["MedewerkerGuid"]);
            Assert.Equal("371620aa75830b1388b63305b0d42f06", (string)user["Password"]);
            var exp = new System.IdentityModel.Tokens.Jwt.JwtSecurityTokenHandler().ReadJwtToken((string)user["Token"]).ValidTo;
            Assert.True(exp > DateTime.UtcNow);
            Assert.Equal(mServer.Url, (string)JObject.Parse(File.ReadAllText(Path.Combine(mFolder, "config.json")))["SyncUrl"]);
            foreach (var table in new[] { "Licentie", "ServiceOrder", "Afspraak", "Relatie", "KeuringsObject", "StamtabelArtikelen" })
                Assert.Equal(mServer.Rows($"SELECT COUNT(*) AS n FROM {table} WHERE deleted = 0")[0]["n"], Local($"SELECT COUNT(*) AS n FROM {table}")[0]["n"]);
            // Medewerker is a filtered table: the engineer's own row only.
            Assert.Equal("jan", (string)Local("SELECT Inlognaam FROM Medewerker").Single()["Inlognaam"]);
        }

        [Fact]
        public void FirstStartLoginRefusesWithTheAppsMessages()
        {
            FirstStart("jan", "fout");
            Type("tap Login");
            Until(() => mScreen.HasDialog);
            Type("");
            Type("type 1 klaas", "type 2 welkom", "tap Login");
            Until(() => mScreen.HasDialog);
            Type("");
            Type("type 1 piet", "tap Login");
            Until(() => mScreen.HasDialog);
            Type("");

            var output = mOutput.ToString();
            Assert.Contains(AppResources.IncorrectUserNameOrPassword, output);
            Assert.Contains(AppResources.UserNotFound, output);
            Assert.Contains(AppResources.NotAllowedToSync, output);
            Assert.False(File.Exists(Path.Combine(mFolder, "User.config.json")));
        }

        [Fact]
        public void DailyLoginChecksTheStoredHashOfflineAndOpensTheDashboard()
        {
            DailyLogin("fout");
            Until(() => mScreen.HasDialog);
            Assert.Contains(AppResources.INCORRECT, mOutput.ToString());
            Type("");
            Assert.IsType<SplashLoadingView>(mScreen.Top());

            Type("type 2 welkom");
            Until(() => mScreen.Top() is HomeInformationView);
            Type("menu");
            Assert.Contains(AppResources.MenuSyncLabel, mOutput.ToString());
        }

        /// <summary>After the daily login: Configuration from the menu, an option switched on and a
        /// signature drawn; back saves them.</summary>
        void Configure()
        {
            DailyLogin("welkom");
            Until(() => mScreen.Top() is HomeInformationView);
            Type("menu", "tap Configuration", "tap 4", "tap " + AppResources.NaAfmeldenRapportageEmailen, "tap 5");
            var pad = All(mScreen.Top()).OfType<SignaturePadView>().Single();
            pad.DrawStroke(new[] { new Point(1, 2), new Point(3, 4) });
            Type("back");
        }

        static System.Collections.Generic.IEnumerable<Element> All(Element element)
            => new[] { element }.Concat(((IElementController)element).LogicalChildren.SelectMany(All));

        [Fact]
        public void ConfigurationKeepsOptionsAndTheEngineersSignature()
        {
            Configure();

            Assert.True((bool)JObject.Parse(File.ReadAllText(Path.Combine(mFolder, "config.json")))["MailAfterSigningOff"]);
            Assert.Equal("1,2;3,4", (string)Local("SELECT Handtekening FROM Medewerker").Single()["Handtekening"]);
        }

        OperationsViewModel Records()
        {
            Type("tap Menu", AppResources.SyncSupportMenu, AppResources.ShowSyncRecords);
            return (OperationsViewModel)mScreen.Top().BindingContext;
        }

        [Fact]
        public void TheSyncRecordsListTheQueuedChangeUntilItIsPushed()
        {
            Configure();
            Type("menu", "tap " + AppResources.MenuSyncLabel);
            Assert.Equal("b0129f98-7a99-5b02-8961-641b23495ac0", Records().OperationItemList.Single().Key, StringComparer.OrdinalIgnoreCase);

            Type("back");
            Sync("tap Sync");
            Assert.Empty(Records().OperationItemList);
        }

        [Fact]
        public void SyncPushesTheLocalChangeAndTheSupportMenuRunsItsEntries()
        {
            Configure();
            Sync("menu", "tap " + AppResources.MenuSyncLabel, "tap Sync");

            Assert.Equal("1,2;3,4", (string)mServer.Rows("SELECT Handtekening FROM Medewerker WHERE Inlognaam = 'jan'").Single()["Handtekening"]);
            Assert.All(mServer.Rows("SELECT Einde FROM UserActivity"), row => Assert.NotNull((string)row["Einde"]));
            Assert.NotEmpty(mServer.Rows("SELECT * FROM Device"));

            Type("tap Menu", AppResources.SyncSupportMenu, AppResources.SyncDbToBackoffice);
            Until(() => !mScreen.IsBusy && Directory.Exists(Path.Combine(mServer.Folder, "files")));
            Type("tap Menu", AppResources.SyncSupportMenu, AppResources.SyncLogFileToBackoffice);
            // The logger's Tornevel.log goes up zipped.
            Until(() => !mScreen.IsBusy && Directory.GetFiles(Path.Combine(mServer.Folder, "files"), "Ignislog.zip", SearchOption.AllDirectories).Any());
            Type("tap Menu", AppResources.SyncSupportMenu, AppResources.SyncViewModel__Cleanup_database_of_stale_data);
            Sync("tap Menu", AppResources.SyncSupportMenu, AppResources.SyncViewModel_ShowSupportMenu__Force_resync_Master_Data);
            Assert.NotEmpty(Directory.GetFiles(Path.Combine(mServer.Folder, "files"), "*", SearchOption.AllDirectories));
        }
    }
}

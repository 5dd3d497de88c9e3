using System;
using System.IO;
using System.Linq;
using AndroidHost;
using AndroidHost.Screen;
using EvbeVo.v2.Client.BusinessLogic.Shared.Datamodels;
using EvbeVo.v2.Client.Domain.Entities;
using EvbeVo.v2.Client.ViewModels.Project;
using EvbeVo.v2.Client.Views.Home;
using EvbeVo.v2.Client.Views.Misc;
using Microsoft.Data.Sqlite;
using Xunit;

namespace EvbeVo.v2.Tests
{
    /// <summary>
    /// Projects and hours, documents, tasks, floor-plan annotations, the online object scan and
    /// the online order, typed on the host's text screen after the daily login, against the server
    /// stand-in.
    /// </summary>
    [Collection("Forms and EVBEVO_DATA")]
    public class ProjectJobsTests : IClassFixture<ServerProcess>, IDisposable
    {
        readonly ServerProcess mServer;
        readonly string mFolder = Path.Combine(Path.GetTempPath(), "evbevo-" + Guid.NewGuid().ToString("N"));
        readonly StringWriter mOutput = new StringWriter();
        TextScreen mScreen;

        public ProjectJobsTests(ServerProcess server)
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

        void Type(params string[] lines)
        {
            foreach (var line in lines)
            {
                mScreen.Execute(line);
                mScreen.Settle();
                if (!mScreen.HasDialog) mScreen.Show();
            }
        }

        void Until(Func<bool> done)
        {
            for (var end = DateTime.UtcNow.AddSeconds(60); !done() && DateTime.UtcNow < end;) Type("show");
            Assert.True(done(), mOutput.ToString());
        }

        string Screen(params string[] lines)
        {
            mOutput.GetStringBuilder().Clear();
            Type(lines);
            return mOutput.ToString();
        }

        /// <summary>The first start and sync once (kept in the server's folder), then the daily login to the dashboard.</summary>
        void Login()
        {
            var synced = Directory.Exists(mServer.SyncedApp);
            if (synced)
                foreach (var file in Directory.GetFiles(mServer.SyncedApp)) File.Copy(file, Path.Combine(Directory.CreateDirectory(mFolder).FullName, Path.GetFileName(file)));
            if (Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack.Count > 0)
                _ = Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAllAsync(false);
            mScreen = new TextScreen(mOutput);
            var application = new HostApplication();
            application.OnCreate();
            new HostActivity(application, mScreen).OnCreate();
            Type("show");
            if (synced)
            {
                Type("type 1 jan", "type 2 welkom");
                Until(() => mScreen.Top() is HomeInformationView);
                return;
            }
            Type("tap Start", "type 6 " + mServer.Url, "back", "tap Sync", "type 1 jan", "type 2 welkom", "tap Login");
            Until(() => mScreen.Top() is SyncView && !mScreen.IsBusy && mOutput.ToString().Contains("Succesvol."));
            Directory.CreateDirectory(mServer.SyncedApp);
            foreach (var file in Directory.GetFiles(mFolder)) File.Copy(file, Path.Combine(mServer.SyncedApp, Path.GetFileName(file)));
            Type("back");
        }

        object Local(string sql)
        {
            using var connection = new SqliteConnection("Data Source=" + Path.Combine(mFolder, "localstore.db"));
            connection.Open();
            using var command = connection.CreateCommand();
            command.CommandText = sql;
            return command.ExecuteScalar();
        }

        [Fact]
        public void ProjectHoursAreAddedAndAnOverlapIsRefusedWithTheCodesMessage()
        {
            Login();
            Assert.Contains("P-2024-02 | - | Garage Van Dijk", Screen("menu", "tap Projects"));
            Assert.Contains("Anja de Korte", Screen("tap P-2024-01", "tap 3"));

            Type("tap Werkzaamheden", "tap Werkzaamheid toevoegen", "type 2 09:00", "type 3 10:00", "tap OK", "tap Werkzaamheid toevoegen", "type 2 09:30", "type 3 10:30");
            Assert.Contains("Starttijd moet voor 09:00 zijn of na 10:00 zijn!", Screen("tap OK"));
            Type("type 2 10:00", "type 3 11:00");
            Assert.DoesNotContain("Starttijd", Screen("tap OK"));

            Assert.Equal(2L, Local("SELECT COUNT(*) FROM WorkShiftActivity WHERE ProjectId = 'fab4f932-e234-5d7a-b8aa-8eae8e7960a6'"));
        }

        [Fact]
        public void ProjectDocumentsComeFromTheServerAndTheTappedFileIsDownloadedAndOpened()
        {
            Login();
            Type("menu", "tap Projects", "tap P-2024-01", "tap Menu", "1");
            var tree = Screen("tap Werkinstructies");
            // The project's documents only: the relation's document of no project stays out.
            Assert.Contains("Werkinstructie blussers wisselen", tree);
            Assert.DoesNotContain("jaarcontrole", tree);

            Type("tap Werkinstructie blussers wisselen");
            var opened = new Uri(File.ReadAllLines(Path.Combine(mFolder, "opened.txt")).Last().Split(' ').Last()).LocalPath;
            Assert.StartsWith("Werkinstructie blussers wisselen", File.ReadAllText(opened));
            // The manual has no file on the server: the code shows the server's reply.
            Assert.Contains("(toast) File c1cdbbf1-e615-5074-8aad-2e89903468fb.pdf not found", Screen("tap Handleidingen", "tap Handleiding poederblusser PD6GA"));
        }

        [Fact]
        public void ProjectTasksAreListedAndMarkedComplete()
        {
            Login();
            var tasks = Screen("menu", "tap Projects", "tap P-2024-01", "tap Menu", "2");
            // The project's tasks only, not the order's.
            Assert.Contains("(fas-question) | ", tasks);
            Assert.DoesNotContain("Brandblusser bij ingang", tasks);

            Assert.Contains("(fas-check) | " + DateTime.Today.AddDays(-2).ToString("dd-MM-yyyy") + " | Blussers filiaal Noord ophalen", Screen("tap Blussers filiaal Noord ophalen", "1"));
            Assert.Equal(1L, Local("SELECT Completed FROM task WHERE Remark = 'Blussers filiaal Noord ophalen'"));
        }

        [Fact]
        public void AnObjectIsPlacedOnTheFloorPlanFromTheServerAndPushedAtSync()
        {
            Login();
            // A shift started, then the order's detail (its drive registration cancelled) and its object list (searched first: an earlier test's search may stay on the list).
            Type("menu", "tap Service orders", "type 4 SO-24001", "tap SO-24001", "1", "tap Start service", "n", "back", "tap SO-24001", "1", "tap Cancel", "tap Inspection object list", "tap BB-001", "Layout location", "tap 4", "Download map from document management");
            Until(() => mOutput.ToString().Contains("canvas 64x48"));
            Assert.Contains("canvas 64x48 | Blusser at 20,30", Screen("type 5 20,30"));
            // One marker an object: a second touch places none.
            Assert.DoesNotContain("at 40,10", Screen("type 5 40,10"));

            Type("menu", "tap Menu sync", "tap Sync");
            Until(() => mOutput.ToString().Contains("Succesvol."));
            Assert.Single(mServer.Rows("SELECT * FROM Annotations WHERE X = 20 AND Y = 30 AND KeuringsobjectId = '51ea5a35-2bff-5166-b5bf-71513461b3a1'"));
        }

        [Fact]
        public void AnObjectIsLookedUpOnlineAndAnUnknownCodeGetsTheCodesMessage()
        {
            Login();
            Type("menu", "tap Search object online");
            Assert.Contains("BB-001, Poederblusser, PD6GA", Screen("type 3 BB-001"));
            Assert.Contains("(toast) Code not found: XX-999", Screen("back", "type 3 XX-999"));
        }

        [Fact]
        public void ARelationIsFoundAndTheOnlineOrderReachesTheConnectorQueueThenASync()
        {
            Login();
            Type("menu", "tap Create service order online");
            Assert.Contains("2) Storing", Screen("type 4 garage"));
            Type("2", "y");
            Until(() => mScreen.Top() is SyncView && mOutput.ToString().Contains("Succesvol."));
            Assert.Contains("<TypeBon>9477fd08-c26b-5604-bf1a-584b7e401cdf</TypeBon>", (string)mServer.Rows("SELECT Command FROM APKconnectorQueue").Single()["Command"]);
        }

        /// <summary>The hours popup: the start rounded to the nearest quarter, an overlap on the day refused until the times are corrected.</summary>
        [Fact]
        public void HoursRoundToTheQuarterAndOverlapOnTheSameDayOnly()
        {
            Assert.Equal(new TimeSpan(9, 15, 0), new TimeSpan(9, 8, 0).RoundToNearestMinutes(15));
            Assert.Equal(new TimeSpan(9, 0, 0), new TimeSpan(9, 7, 59).RoundToNearestMinutes(15));

            var bestaand = new WorkshiftActivityListModel(new WorkShiftActivity { StartTime = DateTime.Today.AddHours(9), StopTime = DateTime.Today.AddHours(10) });
            var popup = new ProjectMainAddWorkShiftActivityViewModel(new[] { bestaand }.ToList()) { Date = DateTime.Today, StartTime = TimeSpan.FromHours(9.5), StopTime = TimeSpan.FromHours(11) };
            popup.Validate();
            Assert.True(popup.ValidationError);
            popup.StartTime = TimeSpan.FromHours(10);
            popup.Validate();
            Assert.False(popup.ValidationError);
            popup.Date = DateTime.Today.AddDays(1);
            popup.StartTime = TimeSpan.FromHours(9);
            popup.Validate();
            Assert.False(popup.ValidationError);
        }
    }
}

using System;
using System.IO;
using System.Linq;
using EvbeVo.v2.Client.BusinessLogic.Shared.Datamodels;
using EvbeVo.v2.Client.Domain.Entities;
using EvbeVo.v2.Client.Extensions.Helper;
using EvbeVo.v2.Client.Localization;
using EvbeVo.v2.Client.ViewModels.Project;
using EvbeVo.v2.Client.Views.Home;
using Xunit;

namespace EvbeVo.v2.Tests
{
    /// <summary>
    /// Projects and hours, documents, tasks, floor-plan annotations, the online object scan and
    /// the online order, typed on the host's text screen after the daily login, against the server
    /// stand-in.
    /// </summary>
    [Collection("Forms and EVBEVO_DATA")]
    public class ProjectJobsTests : HostJob, IClassFixture<StandInServerFixture>
    {
        readonly StandInServerFixture mServer;

        public ProjectJobsTests(StandInServerFixture server) => mServer = server;

        /// <summary>The daily login to the dashboard.</summary>
        void Login()
        {
            DailyLogin(mServer, "welkom");
            Until(() => mScreen.Top() is HomeInformationView);
        }

        [Fact]
        public void ProjectHoursAreAddedAndAnOverlapIsRefusedWithTheCodesMessage()
        {
            Login();
            Assert.Contains("P-2024-02 | - | Garage Van Dijk", Screen("menu", "tap Projects"));
            Assert.Contains("Anja de Korte", Screen("tap P-2024-01", "tap 3"));

            // The view's reminder (Page.DisplayAlert) shows at each add and takes the next line.
            Assert.Contains(AppResources.ProjectMainAddWorkshiftActivity, Screen("tap Werkzaamheden", "tap Werkzaamheid toevoegen"));
            Run("", "type 2 09:00", "type 3 10:00", "tap OK", "tap Werkzaamheid toevoegen", "", "type 2 09:30", "type 3 10:30");
            Assert.Contains("Starttijd moet voor 09:00 zijn of na 10:00 zijn!", Screen("tap OK"));
            Run("type 2 10:00", "type 3 11:00");
            Assert.DoesNotContain("Starttijd", Screen("tap OK"));

            Assert.Equal(2L, Local("SELECT COUNT(*) FROM WorkShiftActivity WHERE ProjectId = 'fab4f932-e234-5d7a-b8aa-8eae8e7960a6'"));

            // The 10:00 entry edited (its overlap refused first), the 09:00 entry deleted; the sync has one entry, 11:00-12:00.
            Run("tap | 11:00 | 01:00", "Edit", "type 2 09:30", "type 3 10:30");
            Assert.Contains("Starttijd moet voor 09:00 zijn of na 11:00 zijn!", Screen("tap OK"));
            Run("type 2 11:00", "type 3 12:00", "tap OK", "tap | 10:00 | 01:00", "Delete", "y");
            Synced("menu", "tap Menu sync", "tap Sync");
            Assert.Equal("11:00-12:00", (string)mServer.Rows("SELECT group_concat(substr(StartTime, 12, 5) || '-' || substr(StopTime, 12, 5)) AS t FROM WorkShiftActivity WHERE ProjectId = 'fab4f932-e234-5d7a-b8aa-8eae8e7960a6' AND deleted = 0").Single()["t"]);
        }

        [Fact]
        public void ProjectDocumentsComeFromTheServerAndTheTappedFileIsDownloadedAndOpened()
        {
            Login();
            Run("menu", "tap Projects", "tap P-2024-01", "tap Menu", "1");
            var tree = Screen("tap Werkinstructies");
            // The project's documents only: the relation's document of no project stays out.
            Assert.Contains("Werkinstructie blussers wisselen", tree);
            Assert.DoesNotContain("jaarcontrole", tree);

            Run("tap Werkinstructie blussers wisselen");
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
            Run("menu", "tap Service orders", "type 4 SO-24001", "tap SO-24001", "1", "tap Start service", "n", "back", "tap SO-24001", "1", "tap Cancel", "tap Inspection object list", "tap BB-001", "Layout location", "tap 4", "Download map from document management");
            Until(() => mOutput.ToString().Contains("canvas 64x48"));
            Assert.Contains("canvas 64x48 | Blusser at 20,30", Screen("type 5 20,30"));
            // One marker an object: a second touch places none.
            Assert.DoesNotContain("at 40,10", Screen("type 5 40,10"));

            Synced("menu", "tap Menu sync", "tap Sync");
            Assert.Single(mServer.Rows("SELECT * FROM Annotations WHERE X = 20 AND Y = 30 AND KeuringsobjectId = '51ea5a35-2bff-5166-b5bf-71513461b3a1'"));
        }

        [Fact]
        public void AnObjectIsLookedUpOnlineAndAnUnknownCodeGetsTheCodesMessage()
        {
            Login();
            Run("menu", "tap Search object online");
            Assert.Contains("BB-001, Poederblusser, PD6GA", Screen("type 3 BB-001"));
            Assert.Contains("(toast) Code not found: XX-999", Screen("back", "type 3 XX-999"));
        }

        [Fact]
        public void ARelationIsFoundAndTheOnlineOrderReachesTheConnectorQueueThenASync()
        {
            Login();
            Run("menu", "tap Create service order online");
            Assert.Contains("2) Storing", Screen("type 4 garage"));
            Synced("2", "y");
            Assert.Contains("<TypeBon>9477fd08-c26b-5604-bf1a-584b7e401cdf</TypeBon>", (string)mServer.Rows("SELECT Command FROM APKconnectorQueue").Single()["Command"]);

            // Back, the relation's order list; back again, a camera scan finds the relation.
            Run("back", "y");
            Until(() => mOutput.ToString().Contains("SO-24002 | (fas-phone) | Garage Van Dijk"));
            var scan = Screen("back", "tap Scan", "scan garage");
            Assert.Contains("(popup) ScannerView", scan);
            Assert.Contains("2) Storing", scan);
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

            // An entry opened for editing is not compared with itself.
            var bewerk = new ProjectMainAddWorkShiftActivityViewModel(new[] { bestaand }.ToList());
            bewerk.SetDateAndTime(bestaand);
            bewerk.Validate();
            Assert.False(bewerk.ValidationError);

            // A running entry, without a stop time, lasts until now.
            var nu = Functions.GetCurrentDateTimeIsh().ToUnspecifiedDateTime();
            var lopend = new WorkshiftActivityListModel(new WorkShiftActivity { StartTime = nu.Date });
            var nieuw = new ProjectMainAddWorkShiftActivityViewModel(new[] { lopend }.ToList()) { Date = nu.Date, StartTime = TimeSpan.Zero, StopTime = TimeSpan.FromMinutes(1) };
            nieuw.Validate();
            Assert.True(nieuw.ValidationError);
        }
    }
}

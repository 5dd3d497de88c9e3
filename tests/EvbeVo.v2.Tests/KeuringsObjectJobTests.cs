using System;
using System.IO;
using EvbeVo.v2.Client.Localization;
using Xunit;

namespace EvbeVo.v2.Tests
{
    /// <summary>
    /// An order's inspection objects from the start, on the host against the server stand-in
    /// (in-process, free 127.0.0.1 port): the list shows the order's relation's top-level objects,
    /// direct OK of a parent inspects it and its sub-object, and the characteristic picker steps
    /// kind, brand, type and back to the object, whose close saves it; new objects and sub-objects
    /// are made, located and synced.
    /// </summary>
    [Collection("Forms and EVBEVO_DATA")]
    public class KeuringsObjectJobTests : IDisposable
    {
        readonly string mFolder = Path.Combine(Path.GetTempPath(), "evbevo-" + Guid.NewGuid().ToString("N"));

        public KeuringsObjectJobTests() => Environment.SetEnvironmentVariable("EVBEVO_DATA", mFolder);

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("EVBEVO_DATA", null);
            Microsoft.Data.Sqlite.SqliteConnection.ClearAllPools();
        }

        StringWriter mOutput;
        AndroidHost.Screen.TextScreen mScreen;

        static string Eerste(string database, string sql)
        {
            using var verbinding = new Microsoft.Data.Sqlite.SqliteConnection("Data Source=" + database);
            verbinding.Open();
            using var opdracht = verbinding.CreateCommand();
            opdracht.CommandText = sql;
            return opdracht.ExecuteScalar()?.ToString();
        }

        string Eerste(string sql) => Eerste(Path.Combine(mFolder, "localstore.db"), sql);

        string Scherm() { var s = mOutput.ToString(); return s.Substring(s.LastIndexOf("=== ")); }

        /// <summary>The first start: the sync address, login and first sync, then SO-24001's object list (its drive registration cancelled).</summary>
        void OpenObjectList()
        {
            var url = StandInServer.Start(Path.Combine(mFolder, "server"));
            Xamarin.Essentials.Preferences.Set(EvbeVo.v2.Shared.Common.Constantes.cPdaSyncUrl, url);

            mOutput = new StringWriter();
            mScreen = new AndroidHost.Screen.TextScreen(mOutput);
            var application = new AndroidHost.HostApplication();
            application.OnCreate();
            new AndroidHost.HostActivity(application, mScreen).OnCreate();
            mScreen.Settle();
            mScreen.Show();
            Run("tap Start", "back", "menu", "tap 5", "tap Sync", "type 1 jan", "type 2 welkom", "tap Login");
            for (var poging = 0; poging < 60 && !mOutput.ToString().Contains("Succesvol"); poging++)
                Run("show");
            Run("back");
            Wacht("Work |");
            Run("tap Work");
            Wacht("SO-24001 |");
            Run("type 4 SO-24001");
            Wacht("SO-24001 |");
            Run("tap SO-24001", "Detail", "tap Start service", "n", "back");
            Wacht("SO-24001 |");
            Run("tap SO-24001", "Detail", "tap Cancel", "tap Inspection object list");
            Wacht("BB-004 |");
        }

        /// <summary>Shows the screen again until it holds the text (a slow load under a busy machine).</summary>
        void Wacht(string tekst)
        {
            for (var poging = 0; poging < 60 && !Scherm().Contains(tekst); poging++)
                Run("show");
        }

        [Fact]
        public void ObjectListDirectOkOfAParentAndTheCharacteristicPicker()
        {
            OpenObjectList();
            var lijst = Scherm();
            Assert.Contains("BB-001 |", lijst);
            Assert.Contains("BB-002 |", lijst);
            Assert.Contains("BB-004 |", lijst);
            Assert.DoesNotContain("BB-003", lijst);
            Assert.DoesNotContain("BB-001-1", lijst);

            Run("tap BB-001 |", AppResources.KoLvDirectOK + AppResources.KeuringsObjectenListViewModel___alles);
            Assert.Contains("BB-001-1", Scherm());
            Assert.Equal("2", Eerste("SELECT COUNT(*) FROM KeuringsResultaat r JOIN KeuringsObject o ON o.KeuringsObjectId = r.KeuringsObjectId WHERE o.Nummmer IN ('BB-001', 'BB-001-1') AND r.ServiceOrderId = '2a6aff8a-384e-552f-9127-aa816746b31a'"));

            Run("back", "tap BB-002 |", "Detail", "tap BB-002 |", "Detail", "tap Inspection object detail", "tap Poederblusser");
            Assert.Contains("=== KIND", Scherm());
            Run("tap CO2-blusser");
            Assert.Contains("=== BRAND", Scherm());
            Run("tap Sabo", "tap CO5", "back");
            Assert.Equal("CO2-blusser", Eerste("SELECT k.Omschrijving FROM KeuringsObject o JOIN StamtabelKeuringsObjectKenmerk k ON k.KenmerkId = o.Soortid WHERE o.Nummmer = 'BB-002'"));
            Assert.Equal("CO5", Eerste("SELECT k.Omschrijving FROM KeuringsObject o JOIN StamtabelKeuringsObjectKenmerk k ON k.KenmerkId = o.Typeid WHERE o.Nummmer = 'BB-002'"));
        }

        /// <summary>
        /// A new object and a sub-object from the start: closing a new object without characteristics
        /// gets the code's message; the picker steps category, kind, brand, type (no adding under the
        /// locked brand Sabo); a new sub-location is chosen; the objects are saved, listed and after a
        /// sync on the server; an object with inspection results is not deleted, with the code's message;
        /// a bulk copy makes numbered copies.
        /// </summary>
        [Fact]
        public void NewObjectAndSubObjectWithCharacteristicsAndLocationReachTheServer()
        {
            OpenObjectList();
            Run("tap BB-002 |", AppResources.NEW_OBJECT, "tap Inspection object detail", "type 6 BB-200", "back");
            Assert.Contains(string.Format(AppResources.XMayNotBeEmpty, AppResources.CategoryLabel), mOutput.ToString());
            Assert.Contains(AppResources.NotCompleteCancel, mOutput.ToString());

            Run("n", "tap 11");
            Assert.Contains("=== CATEGORY", Scherm());
            Run("tap Brandblusmiddelen");
            Assert.Contains("=== KIND", Scherm());
            Run("tap CO2-blusser");
            Assert.Contains("=== BRAND", Scherm());
            Assert.Contains("(toolbar) " + AppResources.AddButton, Scherm());
            Run("tap Sabo");
            Assert.Contains("=== TYPE", Scherm());
            Assert.DoesNotContain("(toolbar) " + AppResources.AddButton, Scherm());

            // Winkel unfolded, Kantoor added under it (its plus) and chosen (its arrow).
            Run("tap CO5", "tap Inspection object detail", "tap 22", "tap 4", "tap 8", "Kantoor", "tap 16", "back", "Close");
            Assert.Contains(@"BB-200 |", Scherm());
            Assert.Contains(@"| Winkel\Kantoor |", Scherm());

            Run("tap BB-002 |", AppResources.NEW_SUB_OBJECT, "tap Slanghaspel", "tap Wandhaspel", "tap Gloria", "tap HS20", "back", "Close");
            Assert.Contains("BB-002.1 |", Scherm());

            Run("back", "tap BB-001 |", AppResources.DELETE_OBJECT);
            Assert.Contains(AppResources.InspectionObjectCannotBeRemovedCauseItHasInspectionResults, mOutput.ToString());

            // Bulk copy: two copies of BB-004 numbered on from BB-010.
            Run("", "tap BB-004 |", AppResources.KeuringsObjectenListViewModel__Copybulk, "type 1 BB-010", "tap 4", "tap OK", "y");
            Assert.Contains("BB-011 |", Scherm());
            Assert.Contains("BB-012 |", Scherm());

            var syncs = mOutput.ToString().Split("Succesvol").Length;
            Run("back", "back", "back", "menu", "tap Menu sync", "tap Sync");
            for (var poging = 0; poging < 60 && mOutput.ToString().Split("Succesvol").Length == syncs; poging++)
                Run("show");
            var server = Path.Combine(mFolder, "server", "server.db");
            Assert.Equal(@"Winkel\Kantoor", Eerste(server, "SELECT o.Lokatiepad FROM KeuringsObject o JOIN KeuringsObjectLokatie l ON l.LokatieId = o.LokatieId WHERE o.Nummmer = 'BB-200' AND l.Omschrijving = 'Kantoor'"));
            Assert.Equal("CO5", Eerste(server, "SELECT k.Omschrijving FROM KeuringsObject o JOIN StamtabelKeuringsObjectKenmerk k ON k.KenmerkId = o.Typeid WHERE o.Nummmer = 'BB-200'"));
            Assert.Equal("HS20", Eerste(server, "SELECT k.Omschrijving FROM KeuringsObject o JOIN KeuringsObject p ON p.KeuringsObjectId = o.Parentid JOIN StamtabelKeuringsObjectKenmerk k ON k.KenmerkId = o.Typeid WHERE o.Nummmer = 'BB-002.1' AND p.Nummmer = 'BB-002'"));
        }

        void Run(params string[] commands)
        {
            foreach (var command in commands)
            {
                mScreen.Execute(command);
                mScreen.Settle();
                mScreen.Show();
            }
        }
    }
}

using System;
using System.IO;
using Xunit;

namespace EvbeVo.v2.Tests
{
    /// <summary>
    /// An order's inspection objects from the start, on the host against the server stand-in
    /// (in-process, free 127.0.0.1 port): the list shows the order's relation's top-level objects,
    /// direct OK of a parent inspects it and its sub-object, and the characteristic picker steps
    /// kind, brand, type and back to the object, whose close saves it.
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

        string Eerste(string sql)
        {
            using var verbinding = new Microsoft.Data.Sqlite.SqliteConnection("Data Source=" + Path.Combine(mFolder, "localstore.db"));
            verbinding.Open();
            using var opdracht = verbinding.CreateCommand();
            opdracht.CommandText = sql;
            return opdracht.ExecuteScalar()?.ToString();
        }

        [Fact]
        public void ObjectListDirectOkOfAParentAndTheCharacteristicPicker()
        {
            var url = StandInServer.Start(Path.Combine(mFolder, "server"));
            Xamarin.Essentials.Preferences.Set(EvbeVo.v2.Shared.Common.Constantes.cPdaSyncUrl, url);

            var output = new StringWriter();
            var screen = new AndroidHost.Screen.TextScreen(output);
            var application = new AndroidHost.HostApplication();
            application.OnCreate();
            new AndroidHost.HostActivity(application, screen).OnCreate();
            screen.Settle();
            screen.Show();
            Run(screen, "tap Start", "back", "menu", "tap 5", "tap Sync", "type 1 jan", "type 2 welkom", "tap Login");
            for (var poging = 0; poging < 60 && !output.ToString().Contains("Succesvol"); poging++)
            {
                screen.Settle();
                screen.Show();
            }
            Run(screen, "back");
            for (var poging = 0; poging < 30 && !output.ToString().Substring(output.ToString().LastIndexOf("=== ")).Contains("Work |"); poging++)
            {
                screen.Settle();
                screen.Show();
            }
            Run(screen, "tap Work", "type 4 SO-24001", "tap SO-24001", "Detail", "tap Start service", "n", "back", "tap SO-24001", "Detail", "tap Cancel", "tap Inspection object list");
            string Scherm() { var s = output.ToString(); return s.Substring(s.LastIndexOf("=== ")); }
            var lijst = Scherm();
            Assert.Contains("BB-001 |", lijst);
            Assert.Contains("BB-002 |", lijst);
            Assert.Contains("BB-004 |", lijst);
            Assert.DoesNotContain("BB-003", lijst);
            Assert.DoesNotContain("BB-001-1", lijst);

            Run(screen, "tap BB-001 |", EvbeVo.v2.Client.Localization.AppResources.KoLvDirectOK + EvbeVo.v2.Client.Localization.AppResources.KeuringsObjectenListViewModel___alles);
            Assert.Contains("BB-001-1", Scherm());
            Assert.Equal("2", Eerste("SELECT COUNT(*) FROM KeuringsResultaat r JOIN KeuringsObject o ON o.KeuringsObjectId = r.KeuringsObjectId WHERE o.Nummmer IN ('BB-001', 'BB-001-1') AND r.ServiceOrderId = '2a6aff8a-384e-552f-9127-aa816746b31a'"));

            Run(screen, "back", "tap BB-002 |", "Detail", "tap BB-002 |", "Detail", "tap Inspection object detail", "tap Poederblusser");
            Assert.Contains("=== KIND", Scherm());
            Run(screen, "tap CO2-blusser");
            Assert.Contains("=== BRAND", Scherm());
            Run(screen, "tap Sabo", "tap CO5", "back");
            Assert.Equal("CO2-blusser", Eerste("SELECT k.Omschrijving FROM KeuringsObject o JOIN StamtabelKeuringsObjectKenmerk k ON k.KenmerkId = o.Soortid WHERE o.Nummmer = 'BB-002'"));
            Assert.Equal("CO5", Eerste("SELECT k.Omschrijving FROM KeuringsObject o JOIN StamtabelKeuringsObjectKenmerk k ON k.KenmerkId = o.Typeid WHERE o.Nummmer = 'BB-002'"));
        }

        static void Run(AndroidHost.Screen.TextScreen screen, params string[] commands)
        {
            foreach (var command in commands)
            {
                screen.Execute(command);
                screen.Settle();
                screen.Show();
            }
        }
    }
}

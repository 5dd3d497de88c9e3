using System;
using System.IO;
using System.Linq;
using EvbeVo.v2.Client.Data;
using EvbeVo.v2.Client.Domain.Entities;
using EvbeVo.v2.Shared.Common.Models;
using Microsoft.EntityFrameworkCore;
using Xunit;

namespace EvbeVo.v2.Tests
{
    /// <summary>
    /// Tests that point EVBEVO_DATA (the Essentials stand-in's data folder) at a temp folder; they
    /// share one collection so they never run at the same time.
    /// </summary>
    [Collection("EVBEVO_DATA")]
    public class DataFolderTests : IDisposable
    {
        readonly string mFolder = Path.Combine(Path.GetTempPath(), "evbevo-" + Guid.NewGuid().ToString("N"));

        public DataFolderTests() => Environment.SetEnvironmentVariable("EVBEVO_DATA", mFolder);

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("EVBEVO_DATA", null);
            Microsoft.Data.Sqlite.SqliteConnection.ClearAllPools();
            if (Directory.Exists(mFolder)) Directory.Delete(mFolder, true);
        }

        [Fact]
        public void ConfigurationIsReadBackFromPreferencesInTheDataFolder()
        {
            var medewerker = Guid.NewGuid();
            new UserConfiguration { MedewerkerGuid = medewerker, InlogNaam = "jan" };
            new ConfigfileV2 { SyncUrl = "http://sync.example/", KeuringDirectOKAltijdTonen = true };

            Assert.True(File.Exists(Path.Combine(mFolder, "preferences.json")));
            Assert.Equal(medewerker, new UserConfiguration().MedewerkerGuid);
            Assert.Equal("jan", new UserConfiguration().InlogNaam);
            Assert.Equal("http://sync.example/", new ConfigfileV2().SyncUrl);
            Assert.True(new ConfigfileV2().KeuringDirectOKAltijdTonen);
        }

        [Fact]
        public void PdaContextCreatesAndReadsLocalstoreInTheDataFolder()
        {
            var id = Guid.NewGuid();
            using (var context = new PdaContext(true))
            {
                context.Medewerker.Add(new Medewerker { Id = id.ToString(), MedewerkerId = id, Naam = "Jan", UpdatedAt = DateTimeOffset.UtcNow });
                context.SaveChanges();
            }

            Assert.True(File.Exists(Path.Combine(mFolder, "localstore.db")));
            using (var context = new PdaContext())
            {
                var medewerker = context.Medewerker.Single(x => x.MedewerkerId == id);
                Assert.Equal("Jan", medewerker.Naam);
                Assert.Equal(id.ToString().ToUpper(), medewerker.Id);
            }
        }
    }
}

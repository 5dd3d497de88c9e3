using System;
using System.IO;
using System.Linq;
using AndroidHost;
using AndroidHost.Screen;
using Microsoft.Data.Sqlite;
using Newtonsoft.Json.Linq;
using Xunit;

namespace EvbeVo.v2.Tests
{
    /// <summary>
    /// The app on the host's text screen in a data folder of its own (EVBEVO_DATA), as the job tests
    /// drive it: started as the head starts it, the first login and sync, typed commands, and what the
    /// stores hold.
    /// </summary>
    public abstract class HostJob : IDisposable
    {
        protected readonly string mFolder = Path.Combine(Path.GetTempPath(), "evbevo-" + Guid.NewGuid().ToString("N"));
        protected readonly StringWriter mOutput = new StringWriter();
        protected TextScreen mScreen;

        protected HostJob() => Environment.SetEnvironmentVariable("EVBEVO_DATA", mFolder);

        public virtual void Dispose()
        {
            Environment.SetEnvironmentVariable("EVBEVO_DATA", null);
            Environment.SetEnvironmentVariable("EVBEVO_LOCATION", null);
            SqliteConnection.ClearAllPools();
        }

        /// <summary>The app started as the head starts it (a new process: without the last start's popups).</summary>
        protected void StartApp()
        {
            if (Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack.Count > 0)
                _ = Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAllAsync(false);
            mScreen = new TextScreen(mOutput);
            var application = new HostApplication();
            application.OnCreate();
            new HostActivity(application, mScreen).OnCreate();
            mScreen.Settle();
            mScreen.Show();
        }

        /// <summary>The first start against a server stand-in of this test (in its folder, given back).</summary>
        protected string FirstSync()
        {
            var server = Path.Combine(mFolder, "server");
            FirstSync(StandInServer.Start(server));
            return server;
        }

        /// <summary>The first start: the sync address typed into Configuration, whose back opens Sync; the login as jan and the first sync.</summary>
        protected void FirstSync(string url)
        {
            StartApp();
            Synced("tap Start", "type 6 " + url, "back", "tap Sync", "type 1 jan", "type 2 welkom", "tap Login");
        }

        /// <summary>The next start after the first sync as jan (made once a server, kept in its folder, copied for each test): the splash page's login.</summary>
        protected void DailyLogin(StandInServerFixture server, string password)
        {
            if (!Directory.Exists(server.SyncedApp))
            {
                FirstSync(server.Url);
                Copy(mFolder, server.SyncedApp);
            }
            else
                Copy(server.SyncedApp, mFolder);
            StartApp();
            Run("type 1 jan", "type 2 " + password);
        }

        static void Copy(string from, string to)
        {
            Directory.CreateDirectory(to);
            foreach (var file in Directory.GetFiles(from)) File.Copy(file, Path.Combine(to, Path.GetFileName(file)));
        }

        /// <summary>Types the lines as the host reads them, each once the screen is quiet; the page printed again (a dialog prints itself).</summary>
        protected void Run(params string[] lines)
        {
            foreach (var line in lines)
            {
                mScreen.Execute(line);
                mScreen.Settle();
                if (!mScreen.HasDialog) mScreen.Show();
            }
        }

        /// <summary>What the lines print.</summary>
        protected string Screen(params string[] lines)
        {
            mOutput.GetStringBuilder().Clear();
            Run(lines);
            return mOutput.ToString();
        }

        /// <summary>Shows the screen again until done (a slow step under a busy machine).</summary>
        protected void Until(Func<bool> done)
        {
            for (var end = DateTime.UtcNow.AddSeconds(120); !done() && DateTime.UtcNow < end;) Run("show");
            Assert.True(done(), mOutput.ToString());
        }

        /// <summary>Types the lines and waits for the sync they lead to to end.</summary>
        protected void Synced(params string[] lines)
        {
            var syncs = mOutput.ToString().Split("Succesvol").Length;
            Run(lines);
            Until(() => mOutput.ToString().Split("Succesvol").Length > syncs && !mScreen.IsBusy);
        }

        /// <summary>The page's last print (of any page without a name).</summary>
        protected string Last(string page = "")
        {
            var text = mOutput.ToString();
            return text.Substring(text.LastIndexOf("=== " + page));
        }

        /// <summary>The first value of a query on a SQLite store (the app's localstore.db, the server's server.db).</summary>
        protected static object Scalar(string database, string sql)
        {
            using var connection = new SqliteConnection("Data Source=" + database);
            connection.Open();
            using var command = connection.CreateCommand();
            command.CommandText = sql;
            return command.ExecuteScalar();
        }

        protected object Local(string sql) => Scalar(Path.Combine(mFolder, "localstore.db"), sql);

        /// <summary>The rows of a query on a SQLite store.</summary>
        public static JObject[] Rows(string database, string sql)
        {
            using var connection = new SqliteConnection("Data Source=" + database);
            connection.Open();
            using var command = connection.CreateCommand();
            command.CommandText = sql;
            using var reader = command.ExecuteReader();
            var rows = new System.Collections.Generic.List<JObject>();
            while (reader.Read())
                rows.Add(new JObject(Enumerable.Range(0, reader.FieldCount).Select(i => new JProperty(reader.GetName(i), reader.IsDBNull(i) ? null : reader.GetValue(i)))));
            return rows.ToArray();
        }
    }
}

using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace EvbeVo.v2.Tests
{
    /// <summary>The server stand-in started in this process on a free 127.0.0.1 port, its store in the given folder seeded from seed.json.</summary>
    static class StandInServer
    {
        /// <summary>Starts it and gives its URL once it answers.</summary>
        public static string Start(string folder)
        {
            var poort = new TcpListener(IPAddress.Loopback, 0);
            poort.Start();
            var url = $"http://127.0.0.1:{((IPEndPoint)poort.LocalEndpoint).Port}";
            poort.Stop();
            Directory.CreateDirectory(folder);
            File.Copy(Path.Combine(AppContext.BaseDirectory, "seed.json"), Path.Combine(folder, "seed.json"));
            var main = typeof(EvbeVo.v2.Server.ServerStore).Assembly.EntryPoint;
            _ = Task.Run(() => main.Invoke(null, new object[] { new[] { "--urls", url, "--data", folder } }));
            using var http = new HttpClient();
            for (var poging = 0; poging < 300; poging++, Thread.Sleep(100))
                try { http.GetAsync(url).Wait(); break; } catch (AggregateException) { }
            return url;
        }
    }

    /// <summary>One server stand-in for a test class's tests.</summary>
    public sealed class StandInServerFixture
    {
        public StandInServerFixture() => Url = StandInServer.Start(Folder);

        public string Folder { get; } = Path.Combine(Path.GetTempPath(), "evbevo-server-" + Guid.NewGuid().ToString("N"));

        public string Url { get; }

        /// <summary>A data folder after the first start and sync, copied by the tests that go on from there.</summary>
        public string SyncedApp => Path.Combine(Folder, "app");

        /// <summary>Rows of the server's store.</summary>
        public JObject[] Rows(string sql) => HostJob.Rows(Path.Combine(Folder, "server.db"), sql);
    }
}

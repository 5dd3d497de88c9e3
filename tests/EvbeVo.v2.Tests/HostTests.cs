using System;
using System.IO;
using AndroidHost;
using AndroidHost.Screen;
using EvbeVo.v2.Client.Views.Home;
using EvbeVo.v2.Client.Views.Misc;
using Xunit;

namespace EvbeVo.v2.Tests
{
    [Collection("Forms and EVBEVO_DATA")]
    public class HostTests : IDisposable
    {
        readonly string mFolder = Path.Combine(Path.GetTempPath(), "evbevo-" + Guid.NewGuid().ToString("N"));

        public HostTests() => Environment.SetEnvironmentVariable("EVBEVO_DATA", mFolder);

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("EVBEVO_DATA", null);
            Microsoft.Data.Sqlite.SqliteConnection.ClearAllPools();
            if (Directory.Exists(mFolder)) Directory.Delete(mFolder, true);
        }

        [Fact]
        public void NewDeviceStartsAtTheSplashPageWhoseStartOpensConfiguration()
        {
            var output = new StringWriter();
            var screen = new TextScreen(output);
            var application = new HostApplication();
            application.OnCreate();
            new HostActivity(application, screen).OnCreate();
            screen.Settle();
            screen.Show();

            Assert.IsType<SplashLoadingView>(screen.Top());
            Assert.Contains("<Start>", output.ToString());

            screen.Execute("tap Start");
            screen.Settle();
            Assert.IsType<ConfigurationView>(screen.Top());
        }
    }
}

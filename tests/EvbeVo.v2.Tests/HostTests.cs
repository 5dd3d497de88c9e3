/*
 * Checks that on an empty data folder the app opens at the splash page showing a Start button, and
 * that tapping Start brings up the configuration page.
 */
using EvbeVo.v2.Client.Views.Home;
using EvbeVo.v2.Client.Views.Misc;
using Xunit;

namespace EvbeVo.v2.Tests
{
    [Collection("Forms and EVBEVO_DATA")]
    public class HostTests : HostJob
    {
        [Fact]
        public void NewDeviceStartsAtTheSplashPageWhoseStartOpensConfiguration()
        {
            StartApp();

            Assert.IsType<SplashLoadingView>(mScreen.Top());
            Assert.Contains("<Start>", mOutput.ToString());

            Run("tap Start");
            Assert.IsType<ConfigurationView>(mScreen.Top());
        }
    }
}

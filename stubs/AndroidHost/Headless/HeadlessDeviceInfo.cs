// Stand-in for the Android device info (Device.Info): a phone screen in portrait.
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace AndroidHost.Headless
{
    public class HeadlessDeviceInfo : DeviceInfo
    {
        public HeadlessDeviceInfo()
        {
            CurrentOrientation = DeviceOrientation.Portrait;
        }

        public override Size PixelScreenSize => new Size(1080, 1920);

        public override Size ScaledScreenSize => new Size(360, 640);

        public override double ScalingFactor => 3;
    }
}

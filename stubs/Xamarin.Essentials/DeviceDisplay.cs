// Stand-in for Xamarin.Essentials.DeviceDisplay (the served package throws on this host).
// The host draws text, not pixels: the display it stands for is given by the environment variable
// EVBEVO_DISPLAY as "width x height" in pixels, else a phone screen of 1080 x 1920.
using System;
using System.Globalization;

namespace Xamarin.Essentials
{
    public readonly struct DisplayInfo
    {
        public DisplayInfo(double width, double height)
        {
            Width = width;
            Height = height;
        }

        public double Width { get; }

        public double Height { get; }
    }

    public static class DeviceDisplay
    {
        public static bool KeepScreenOn { get; set; }

        public static DisplayInfo MainDisplayInfo
        {
            get
            {
                double width = 1080, height = 1920;
                var value = Environment.GetEnvironmentVariable("EVBEVO_DISPLAY");
                if (!string.IsNullOrWhiteSpace(value))
                {
                    var parts = value.ToLowerInvariant().Split('x');
                    width = double.Parse(parts[0].Trim(), CultureInfo.InvariantCulture);
                    height = double.Parse(parts[1].Trim(), CultureInfo.InvariantCulture);
                }
                return new DisplayInfo(width, height);
            }
        }
    }
}

// Stand-in for Xamarin.Essentials.DeviceInfo (the served package throws on this host).
// The device is the machine the host runs on: its maker and model as the firmware names them
// (/sys/class/dmi/id on Linux), the operating system's version.
using System;
using System.IO;

namespace Xamarin.Essentials
{
    public static class DeviceInfo
    {
        static string ReadDmi(string name)
        {
            var path = Path.Combine("/sys/class/dmi/id", name);
            var value = File.Exists(path) ? File.ReadAllText(path).Trim() : string.Empty;
            return value.Length > 0 ? value : "Unknown";
        }

        public static string Manufacturer => ReadDmi("sys_vendor");

        public static string Model => ReadDmi("product_name");

        public static string VersionString => Environment.OSVersion.Version.ToString();
    }
}

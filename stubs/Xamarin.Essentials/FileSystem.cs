// Stand-in for Xamarin.Essentials (the served package throws on this host): the app's data folder.
// The folder comes from the environment variable EVBEVO_DATA (the host sets it from its arguments);
// without it, a folder "EvbeVo" under the user's local application data.
using System;
using System.IO;

namespace Xamarin.Essentials
{
    public static class FileSystem
    {
        public static string AppDataDirectory
        {
            get
            {
                var dir = Environment.GetEnvironmentVariable("EVBEVO_DATA");
                if (string.IsNullOrEmpty(dir))
                    dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "EvbeVo");
                Directory.CreateDirectory(dir);
                return Path.GetFullPath(dir);
            }
        }

        public static string CacheDirectory
        {
            get
            {
                var dir = Path.Combine(AppDataDirectory, "cache");
                Directory.CreateDirectory(dir);
                return dir;
            }
        }
    }
}

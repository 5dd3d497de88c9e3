// Stand-in for Xamarin.Essentials.Launcher and Map (the served package throws on this host).
// The host has no other apps to open: what would be opened is written, one line each with the time,
// into opened.txt in the app's data folder.
using System;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    static class Opened
    {
        static readonly object mLock = new object();

        public static void Write(string what)
        {
            lock (mLock)
                File.AppendAllText(Path.Combine(FileSystem.AppDataDirectory, "opened.txt"), $"{DateTime.Now:yyyy-MM-dd HH:mm:ss} {what}{Environment.NewLine}");
        }
    }

    public static class Launcher
    {
        public static Task OpenAsync(string uri) => OpenAsync(new Uri(uri));

        public static Task OpenAsync(Uri uri)
        {
            Opened.Write(uri.ToString());
            return Task.CompletedTask;
        }
    }

    public static class Map
    {
        public static Task OpenAsync(double latitude, double longitude)
        {
            Opened.Write(string.Format(CultureInfo.InvariantCulture, "geo:{0},{1}", latitude, longitude));
            return Task.CompletedTask;
        }
    }
}

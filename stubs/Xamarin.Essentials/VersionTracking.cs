// Stand-in for Xamarin.Essentials.VersionTracking (the served package throws on this host).
// The app's version is that of the program that runs it (the host's entry assembly).
using System.Reflection;

namespace Xamarin.Essentials
{
    public static class VersionTracking
    {
        static System.Version Version => (Assembly.GetEntryAssembly() ?? typeof(VersionTracking).Assembly).GetName().Version;

        public static string CurrentVersion => Version.ToString(3);

        public static string CurrentBuild => Version.Revision.ToString();
    }
}

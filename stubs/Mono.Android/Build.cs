// Stand-in for Mono.Android (the Android platform assembly; no registry serves the Android workload
// here): Android.OS.Build.VERSION.SdkInt and the BuildVersionCodes it is compared with. The host
// stand-in plays the device and sets the API level it stands for; until it does, the level is
// that of Android 12 (S).
namespace Android.OS
{
    public enum BuildVersionCodes
    {
        S = 31,
    }

    public static class Build
    {
        public static class VERSION
        {
            public static BuildVersionCodes SdkInt { get; set; } = BuildVersionCodes.S;
        }
    }
}

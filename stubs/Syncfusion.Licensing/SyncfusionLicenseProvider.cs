// Stand-in for Syncfusion.Licensing: the stand-in controls have nothing licensed to unlock, so
// registering a key only records it; no key is checked or made here.
namespace Syncfusion.Licensing
{
    public static class SyncfusionLicenseProvider
    {
        private static string mLicenseKey;

        public static void RegisterLicense(string licenseKey)
        {
            mLicenseKey = licenseKey;
        }
    }
}

using Xamarin.Essentials;

namespace EvbeVo.v2.Client.ViewModels.Misc
{
    /// <summary>
    /// Permissions Xamarin.Essentials does not name.
    /// </summary>
    public static class PermissionsExentions
    {
        /// <summary>
        /// Bluetooth scan and connect, asked for on Android 12 and later for the Bluetooth scanner.
        /// </summary>
        public class BLEPermission : Permissions.BasePlatformPermission
        {
        }
    }
}

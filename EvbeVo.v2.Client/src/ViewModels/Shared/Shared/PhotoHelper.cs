/*
 * Takes a new photo with the device camera, or picks an existing one from the library when
 * pickPhoto is set, using the Media plugin and Xamarin.Essentials permissions. The method returns
 * the resulting file path.
 */
using System;
using System.Threading.Tasks;
using EvbeVo.v2.Shared.Common;
using Xamarin.Essentials;

namespace EvbeVo.v2.Client.ViewModels.Shared.Shared
{
    public static class PhotoHelper
    {
        
        /// <summary>
        /// Returns the photo path, or an empty string when no file comes back, for example when the
        /// user cancels. Throws TornevelManualException when the camera is unavailable or camera
        /// permission is not granted, and this check runs even when only picking.
        /// </summary>
        public static async Task<string> TakePhotoForMap(string directory, string fileName, bool pickPhoto=false)
        {
            // The plugin must be initialised before any of its Is... flags are read below.
            await Plugin.Media.CrossMedia.Current.Initialize();

            // The check for camera and take-photo support comes first. The camera permission is
            // requested only when its current status is not Granted, and the request result
            // decides whether the method throws.
            if (!Plugin.Media.CrossMedia.Current.IsCameraAvailable || !Plugin.Media.CrossMedia.Current.IsTakePhotoSupported || (await Permissions.CheckStatusAsync<Permissions.Camera>() != PermissionStatus.Granted && await Permissions.RequestAsync<Permissions.Camera>() != PermissionStatus.Granted))
            {
                throw new TornevelManualException("no camera!");
            }

            Plugin.Media.Abstractions.MediaFile file = null;
            if (pickPhoto == true)
            {
                if (Plugin.Media.CrossMedia.Current.IsPickPhotoSupported)
                {
                    // For a pick, all four statuses are read first, and only the permissions that
                    // are not granted are then requested. The answers to these requests are not
                    // checked, so the pick below runs whatever the user chooses.
                    var PhotoLIbraryBaseStatus = await Permissions.CheckStatusAsync<Permissions.Camera>();
                    var PhotoLIbraryStatus = await Permissions.CheckStatusAsync<Permissions.Media>();
                    var PhotoLIbraryReadStatus = await Permissions.CheckStatusAsync<Permissions.StorageRead>();
                    var PhotoLIbraryWriteStatus = await Permissions.CheckStatusAsync<Permissions.StorageWrite>();

                    if (PhotoLIbraryBaseStatus != PermissionStatus.Granted)
                    {
                        await Permissions.RequestAsync<Permissions.Camera>();
                    }

                    if (PhotoLIbraryStatus != PermissionStatus.Granted)
                    {
                        await Permissions.RequestAsync<Permissions.Media>();
                    }

                    if (PhotoLIbraryReadStatus != PermissionStatus.Granted)
                    {
                        await Permissions.RequestAsync<Permissions.StorageRead>();
                    }

                    if (PhotoLIbraryWriteStatus != PermissionStatus.Granted)
                    {
                        await Permissions.RequestAsync<Permissions.StorageWrite>();
                    }
                }

                // When picking is unsupported, file stays null and the method ends with an empty
                // string.
                if (Plugin.Media.CrossMedia.Current.IsPickPhotoSupported)
                {
                    // directory and fileName are not used when picking, so the returned path is
                    // the location of the picked file.
                    file = await Plugin.Media.CrossMedia.Current.PickPhotoAsync(new Plugin.Media.Abstractions.PickMediaOptions { CompressionQuality = 30 });

                }
                
            }
            else
            {
                // fileName is stored with ".jpg" appended, so "map1" becomes "map1.jpg" inside
                // directory.
                file = await Plugin.Media.CrossMedia.Current.TakePhotoAsync(new Plugin.Media.Abstractions.StoreCameraMediaOptions
                {
                    CompressionQuality = 30,
                    Directory = directory,
                    Name = $"{fileName}.jpg"
                });
            }

            // Covers both a null file, for example after a cancel, and a file whose Path is null.
            if (file?.Path == null)
            {

                return string.Empty;
            }

            return file.Path;
        }
    }
}

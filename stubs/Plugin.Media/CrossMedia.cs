// Stand-in for Plugin.Media (Xam.Plugin.Media, camera and photo library; not served by any registry
// here). The host has no camera: the picture it "takes" or "picks" is the image file named by the
// environment variable EVBEVO_CAMERA_IMAGE, copied as the camera would store it. Without one named,
// taking or picking gives null, as when the user cancels. The image is copied as it is (no
// recompression at the requested quality).
using System;
using System.IO;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;
using Xamarin.Essentials;

namespace Plugin.Media
{
    public static class CrossMedia
    {
        static readonly Lazy<IMedia> mImplementation = new Lazy<IMedia>(() => new HostMedia());

        public static IMedia Current => mImplementation.Value;
    }

    class HostMedia : IMedia
    {
        static string CameraImage
        {
            get
            {
                var path = Environment.GetEnvironmentVariable("EVBEVO_CAMERA_IMAGE");
                return string.IsNullOrWhiteSpace(path) ? null : path;
            }
        }

        public Task<bool> Initialize() => Task.FromResult(true);

        public bool IsCameraAvailable => true;

        public bool IsTakePhotoSupported => true;

        public bool IsPickPhotoSupported => true;

        /// <summary>Stores the picture under Pictures/Directory/Name in the app's data folder, as Android keeps the app's own pictures.</summary>
        public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options)
        {
            var source = CameraImage;
            if (source == null)
                return Task.FromResult<MediaFile>(null);

            var folder = Path.Combine(FileSystem.AppDataDirectory, "Pictures", options.Directory ?? string.Empty);
            return Task.FromResult(new MediaFile(CopyTo(source, folder, options.Name)));
        }

        /// <summary>A picked picture is handed over as a copy in the cache folder, so the caller may change it.</summary>
        public Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null)
        {
            var source = CameraImage;
            if (source == null)
                return Task.FromResult<MediaFile>(null);

            return Task.FromResult(new MediaFile(CopyTo(source, FileSystem.CacheDirectory, Path.GetFileName(source))));
        }

        /// <summary>Copies to folder/name; an existing file is kept and the copy gets name_1, name_2, … as the camera does.</summary>
        static string CopyTo(string source, string folder, string name)
        {
            Directory.CreateDirectory(folder);
            var baseName = Path.GetFileNameWithoutExtension(name);
            var extension = Path.GetExtension(name);
            var target = Path.Combine(folder, name);
            for (var i = 1; File.Exists(target); i++)
                target = Path.Combine(folder, $"{baseName}_{i}{extension}");
            File.Copy(source, target);
            return target;
        }
    }
}

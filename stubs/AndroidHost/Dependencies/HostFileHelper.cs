// Stand-in for the Android head's FileHelper (IFileHelper): the app's files live in the data folder
// (Xamarin.Essentials FileSystem.AppDataDirectory, set by --data / EVBEVO_DATA).
using System;
using System.IO;
using System.Threading.Tasks;
using EvbeVo.v2.Client.BusinessLogic.Interfaces;
using Xamarin.Essentials;

namespace AndroidHost.Dependencies
{
    public class HostFileHelper : IFileHelper
    {
        public Task<string> GetLocalFilePath(string filename)
            => Task.FromResult(Path.Combine(FileSystem.AppDataDirectory, filename));

        public string GetDirectory(string folder)
        {
            var path = Path.Combine(FileSystem.AppDataDirectory, folder);
            Directory.CreateDirectory(path);
            return path;
        }

        public void Delete(string path)
        {
            File.Delete(path);
        }

        public Task WriteAllText(string path, string text)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
            return Task.FromResult<bool>(true);
        }

        public void WriteBytes(string path, byte[] bytes)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, bytes);
        }

        public Task<string> ReadAllText(string path)
        {
            return Task.FromResult(File.ReadAllText(path));
        }

        public bool Exists(string path)
        {
            return File.Exists(path);
        }

        public void Copy(string fromFilePath, string toFilePath)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(toFilePath));
            File.Copy(fromFilePath, toFilePath, true);
        }
    }
}

using System.Threading.Tasks;

namespace EvbeVo.v2.Client.BusinessLogic.Interfaces
{
    /// <summary>
    /// Platform file access (DependencyService): where the app keeps its files, and reading and
    /// writing them.
    /// </summary>
    public interface IFileHelper
    {
        Task<string> GetLocalFilePath(string filename);

        /// <summary>
        /// Full path of a folder below the app's data folder.
        /// </summary>
        string GetDirectory(string folder);

        bool Exists(string path);

        void WriteBytes(string path, byte[] bytes);

        void Copy(string fromFilePath, string toFilePath);

        void Delete(string path);

        Task<string> ReadAllText(string path);

        Task WriteAllText(string path, string text);
    }
}

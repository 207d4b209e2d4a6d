/*
 * The file operations the licensing service uses, behind an interface so they can be replaced.
 */
using System.IO;

namespace Unity.Licensing.Infrastructure.FileSystem
{
    public interface IFileSystem
    {
        bool FileExists(string path);

        void DeleteFile(string path);

        /// <summary>
        /// Makes the folder that holds the given file path, when it is missing.
        /// </summary>
        void EnsureDirectory(string filePath);
    }

    public class FileSystem : IFileSystem
    {
        public bool FileExists(string path) => File.Exists(path);

        public void DeleteFile(string path) => File.Delete(path);

        public void EnsureDirectory(string filePath)
        {
            var directory = Path.GetDirectoryName(Path.GetFullPath(filePath));
            if (!string.IsNullOrEmpty(directory))
            {
                Directory.CreateDirectory(directory);
            }
        }
    }
}

/*
 * Wraps directory operations: checking existence, creating a directory and getting its
 * DirectoryInfo, and deleting, recursively when asked.
 */
using System.IO;

namespace Updater.Common.Adapter
{
    public interface IDirectory
    {
        bool Exists(string path);
        DirectoryInfo CreateDirectory(string path);
        void Delete(string path, bool recursive);
    }
}

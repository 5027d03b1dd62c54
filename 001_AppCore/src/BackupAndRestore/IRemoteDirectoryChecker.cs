/*
 * Asynchronously reports whether a directory exists at an API path.
 */
using System.Threading.Tasks;

namespace App.Core.BackupAndRestore
{
    public interface IRemoteDirectoryChecker
    {
        Task<bool> DirectoryExists(string apiPath);
    }
}

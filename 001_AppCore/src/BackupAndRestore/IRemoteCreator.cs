/*
 * Creates remote files from backup items, with cancellation support, and creates remote
 * directories from local paths.
 */
using System.Threading;
using System.Threading.Tasks;

namespace App.Core.BackupAndRestore
{
    public interface IRemoteCreator
    {
        Task CreateFile(BackupItem item, CancellationToken ct);

        Task CreateDir(string localPath);
    }
}

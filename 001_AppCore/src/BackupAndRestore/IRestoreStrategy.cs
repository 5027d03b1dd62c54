/*
 * Restores one item under a base path, with cancellation support.
 */
using System.Threading;
using System.Threading.Tasks;

namespace App.Core.BackupAndRestore
{
    public interface IRestoreStrategy
    {
        Task Restore(CancellationToken ct, RestoreItem restoreItem, string restoreBasePath);
    }
}

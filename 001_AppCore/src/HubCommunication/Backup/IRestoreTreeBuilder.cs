/*
 * Asynchronously builds a BackupTreeNode list for one backup and accepts a CancellationToken for
 * the work.
 */
using App.Core.BackupAndRestore;
using Hub.Common.MessageData;

namespace App.Core.HubCommunication.Backup
{
    public interface IRestoreTreeBuilder
    {
        Task<List<BackupTreeNode>> BuildTree(Core.BackupAndRestore.Backup backup, CancellationToken cancellationToken);
    }
}

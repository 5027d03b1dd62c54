/*
 * Executes backup items one at a time. A deletion is prepared for each item and committed by a
 * separate call.
 */
using System.Threading;
using System.Threading.Tasks;

namespace App.Core.BackupAndRestore;

public interface IBackupItemExecutor
{
    Task Execute(CancellationToken ct, BackupItem backupItem);
    Task CommitDeletes();
    void PrepareDeletion(BackupItem backupItem);
}

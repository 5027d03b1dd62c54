/*
 * Runs a backup over a list of backup items, and can be cancelled by token.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace App.Core.BackupAndRestore
{
    public interface IBackupExecutor
    {
        Task Execute(List<BackupItem> backupItems, CancellationToken ct);
    }
}

/*
 * Runs the backup work as one task that can be cancelled by token.
 */
using System.Threading;
using System.Threading.Tasks;

namespace App.Core.BackupAndRestore;

public interface IBackupWorker
{
    Task Execute(CancellationToken ct);
}

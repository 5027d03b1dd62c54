/*
 * Builds a list of backup items describing the remote state, with cancellation support.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace App.Core.BackupAndRestore
{
    public interface IRemoteSnapshotCreator
    {
        Task<List<BackupItem>> Create(CancellationToken ct);
    }
}

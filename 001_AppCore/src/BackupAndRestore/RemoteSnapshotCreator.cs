/*
 * Loads the remote file list and returns its items as a new list. If loading reports that the
 * remote file is missing, a default is committed instead and the items are read afterward.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Common.Exceptions;

namespace App.Core.BackupAndRestore;

using System.Linq;

public class RemoteSnapshotCreator : IRemoteSnapshotCreator
{
    private readonly IRemoteFilesJson _remoteFilesJson;

    public RemoteSnapshotCreator(IRemoteFilesJson remoteFilesJson)
    {
        _remoteFilesJson = remoteFilesJson;
    }

    public async Task<List<BackupItem>> Create(CancellationToken ct)
    {
        await EnsureRemoteJsonExists(ct);
        return _remoteFilesJson.GetItems().ToList();
    }

    private async Task EnsureRemoteJsonExists(CancellationToken ct)
    {
        try
        {
            await _remoteFilesJson.Load(ct);
        }
        catch (RemoteFileNotFoundException)
        {
            // Only the not-found case is handled; other exceptions from Load propagate to the
            // caller.
            await _remoteFilesJson.CommitDefault();
        }
    }
}

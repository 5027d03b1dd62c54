/*
 * Creates a new, not yet started SyncProcess for the given start info.
 */
namespace App.Core.SyncProcessManagement;

public class SyncProcessFactory : ISyncProcessFactory
{
    public ISyncProcess CreateSyncProcess(SyncProcessStartInfo syncProcessStartInfo)
    {
        var syncProcess = new SyncProcess(syncProcessStartInfo);
        return syncProcess;
    }
}

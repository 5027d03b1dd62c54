/*
 * Creates a sync process from its start info.
 */
namespace App.Core.SyncProcessManagement;

public interface ISyncProcessFactory
{
    ISyncProcess CreateSyncProcess(SyncProcessStartInfo syncProcessStartInfo);
}

/*
 * Starts and stops the sync process through parameterless calls.
 */
namespace App.Core.SyncProcessManagement;

public interface ISyncProcessManager
{
    void StartSyncProcess();
    void StopSyncProcess();
}

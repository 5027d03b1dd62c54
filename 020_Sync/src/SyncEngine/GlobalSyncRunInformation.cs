/*
 * Holds a settable flag telling whether a sync run is in progress.
 */
namespace Sync.SyncEngine;

public class GlobalSyncRunInformation : IGlobalSyncRunInformation, IGlobalSyncRunInformationReadOnly
{
    public bool IsRunning { get; set; }
}

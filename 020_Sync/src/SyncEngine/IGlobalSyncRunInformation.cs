/*
 * Exposes a sync-running flag read-only, with a derived interface adding a setter via new.
 */
using Sync.Services.SyncWorkerService;

namespace Sync.SyncEngine;

public interface IGlobalSyncRunInformation: IGlobalSyncRunInformationReadOnly
{
    new bool IsRunning { get; set; }
}


/// <summary>
/// PUBLIC Readonly interface
/// </summary>
public interface IGlobalSyncRunInformationReadOnly
{
    bool IsRunning { get;}
}

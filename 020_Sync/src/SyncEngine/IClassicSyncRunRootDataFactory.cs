using Common.DB.Models;
using Core.Sync;

namespace Sync.SyncEngine;

/// <summary>
/// Builds the root data a classic sync run needs after the data store reload.
/// </summary>
public interface IClassicSyncRunRootDataFactory
{
    /// <summary>
    /// Create SyncRunRootData for Classic Sync Run (<see cref="ISyncRunner.Run"/>) Reload after Sync Data Store is Loaded.
    /// </summary>
    SyncRunRootData CreateForSyncDataStoreReload();
}

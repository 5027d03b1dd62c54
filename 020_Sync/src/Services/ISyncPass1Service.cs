using Common.DB.Models;
using Sync.Synchronization.SyncEngine;
namespace Sync.Services;

/// <summary>
/// Runs the first sync pass over the tree under the given API root.
/// </summary>
public interface ISyncPass1Service
{
    /// <summary>
    /// Method to do syncPass1
    /// </summary>
    /// <param name="ct"></param>
    /// <param name="syncSession"></param>
    /// <param name="apiRoot"></param>
    Task DoPass(CancellationToken ct, ISyncSession syncSession, ApiMember apiRoot);
}

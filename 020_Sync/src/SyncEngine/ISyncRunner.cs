using System.Threading;
using System.Threading.Tasks;
using Core.Sync;
using Sync.Synchronization.SyncEngine;

namespace Sync.SyncEngine
{
    /// <summary>
    /// Runs a SyncRun
    /// </summary>
    public interface ISyncRunner
    {
        /// <summary>
        /// Sync Run in Classic Sync
        /// </summary>
        /// <returns></returns>
        Task Run(ISyncSession syncSession, bool userAclChanged, SyncRunRootData rootData, CancellationToken ct);
    }
}

using Sync.Infrastructure;
using Sync.Synchronization.SyncEngine;
using Common.Infrastructure;

namespace Sync.SyncEngine
{
    /// <summary>
    /// Decides whether the sync restarts after a session.
    /// </summary>
    public interface ISyncRestarter
    {
        /// <summary>
        /// Determines if a the sync should be restarted
        /// </summary>
        /// <returns></returns>
        bool ShouldRestartSync(ISyncSession syncSession, bool syncStartRequested);
    }
}

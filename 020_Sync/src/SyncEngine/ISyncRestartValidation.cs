using Common.Infrastructure;
using Sync.Infrastructure;

namespace Sync.SyncEngine
{
    /// <summary>
    /// Checks if after a sync run a restart has to be triggered
    /// </summary>
    public interface ISyncRestartValidation
    {
        /// <summary>
        /// Check if a restart is required after a sync session has finished
        /// Note: do not restart when suspended state
        /// </summary>
        /// <returns></returns>
        bool IsRestartRequired(bool syncSessionPidRebuild, bool syncStartRequested);

        /// <summary>
        /// True when the error list does not block the sync.
        /// </summary>
        bool SyncIsNotBlockedByErrorList();

        /// <summary>
        /// True when a further sync run is allowed.
        /// </summary>
        bool FurtherSyncRunAllowed();
    }
}

using Common.Infrastructure;
using Sync.Synchronization.SyncEngine;
using System.Linq;

namespace Sync.SyncEngine
{
    /// <summary>
    /// Injectable independent from Synthetc Syncs SyncSession
    /// Used to set Basic Up Sync Data (Amount,count,time) afte rSync Data Store is loaded.
    /// With SynClient this is done in gloal Sync Run Root Data, so no injectable should be
    /// needed anymore. To not overload this task, the preparation in SyncPreparer to use
    /// Irgend Service in Synthetic Syncs is only done,when the parameter isInSynthetic in
    /// core SyncPreparer instance is true.
    /// </summary>
    [NoIocRegistrationRequired]
    public interface ISetTotalUpSyncData
    {
        /// <summary>
        /// Sets the total upload amount, count and time for the session.
        /// </summary>
        void SetTotalUpSyncData(ISyncSession syncSession);
    }
}

using Common.DB.Models;
using Core.Sync;
using System.Threading;

namespace Sync.SyncEngine
{
    /// <summary>
    /// Prepares a sync run from the root data.
    /// </summary>
    public interface ISyncPreparer
    {
        /// <summary>
        /// Can be cancelled through the token.
        /// </summary>
        void Prepare(SyncRunRootData rootData, CancellationToken ct);

        /// <summary>
        /// Checks Root Chas or Mhas changed
        /// Used in Classic Sync as pre SyncRun Job
        /// </summary>
        /// <param name="apiRoot"></param>
        /// <returns></returns>
        bool IsRootChashOrMhashChanged(ApiMember apiRoot);

    }
}

/*
 * Per-session state: a settable PidRebuild flag and a read-only SyncTransferInfo.
 */
using Common.Infrastructure;
using Core.Sync;

namespace Sync.Synchronization.SyncEngine
{
    [NoIocRegistrationRequired]
    public interface ISyncSession
    {
        bool PidRebuild { get; set; }

        SyncTransferInfo SyncTransferInfo { get; }
    }
}

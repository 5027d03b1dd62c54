/*
 * Names the points at which memory is measured, and IMemoryLogger uses them as dictionary keys.
 * Values run from 0 for SyncStart to 10 for SyncEnded.
 */
namespace Core.Logging
{
    public enum MemoryMeasurePoint
    {
        SyncStart,
        ReloadMemberGraph,
        PresyncChangeset,
        PresyncPreparationData,
        PresyncMembersToSync,
        PresyncPrepareSync,
        SyncPass1PassChildItems,
        SyncPass1Finalize,
        SyncPass2,
        SyncPass2Finalize,
        SyncEnded
    }
}

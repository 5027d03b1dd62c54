/*
 * Bundles the API, local, cloud and parent local member for one item in a sync pass, with its
 * syncable state and operation result. The constructor creates both of those, and ApiMember starts
 * as an empty instance, so all three start non-null. ParentLocalMemberId is null whenever no
 * parent is set.
 */
using System.Diagnostics;
using Common.DB.Models;

namespace Sync.Synchronization
{
    [DebuggerDisplay("Name={ApiMember.LocalName}")]
    public class SyncPassWorkItem
    {
        public SyncPassWorkItem()
        {
            SyncableState = new SyncableState();
            SyncOperationResult = new SyncOperationResult();
        }

        public ApiMember ApiMember { get; set; } = new();

        public SyncableState? SyncableState { get; set; }

        public LocalMember? LocalMember { get; set; }

        public CloudMember? CloudMember { get; set; }

        public bool DeleteMemberLocallyAfterRecursion { get; set; }

        public SyncOperationResult SyncOperationResult { get; init; }

        public LocalMember? ParentLocalMember { get; set; }

        public long? ParentLocalMemberId => ParentLocalMember?.Id;
    }
}

/*
 * Read-only view of a cloud member: parent id, pending transfer state, and flags for pending
 * deletion and pending rename or move.
 */
using Common.DB.Models.BaseModels;
using Common.Enumerations;

namespace Common.DB.Models
{
    public interface IReadonlyCloudMember : IReadonlyBaseMember
    {
        // ID of parent. Specifies hierarchy.
        string ParentPid { get; }

        PendingTransferState PendingTransferState { get; }

        bool DeletionPending { get; }

        bool L2RRenameMovePending { get; }
    }
}

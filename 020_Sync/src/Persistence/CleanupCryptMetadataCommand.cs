/*
 * Removes up to two local members, named by KeyId and OverflowId, from both the in-memory member
 * graph and the local member repository, and then removes the cloud member paired with each one
 * through its Pid. Each id is handled on its own. A member missing from the graph makes its
 * cleanup return without any change.
 */
using Common.DB.Models;

namespace Sync.Persistence;

public class CleanupCryptMetadataCommand : ISyncDataCommand
{
    public long? KeyId
    {
        get;
        set;
    }

    public long? OverflowId
    {
        get;
        set;
    }

    public void Execute(IUnitOfWork unitOfWork)
    {
        // The two ids are checked separately, so either, both or neither may be set; with both
        // null nothing happens.
        if (KeyId != null)
        {
            CleanupByLocalMemberId(KeyId.Value, unitOfWork);
        }

        if (OverflowId != null)
        {
            CleanupByLocalMemberId(OverflowId.Value, unitOfWork);
        }
    }

    private static void CleanupByLocalMemberId(long localMemberId, IUnitOfWork unitOfWork)
    {
        if (!TryGetLocalMember(localMemberId, unitOfWork, out var localKey))
        {
            return; // already deleted (or at least deleting)
        }
         
        // The graph entry is removed before the repository row. The localKey object stays in hand,
        // so its Pid can still be read below.
        unitOfWork.MemberGraph.Delete(localKey);
        unitOfWork.LocalMemberRepository.DeleteById(localKey.Id);
        
        // The cloud lookup uses the Pid of the local member just removed. A local member without a
        // Pid ends the cleanup here.
        if (!TryGetCloudMember(localKey, unitOfWork, out var cloudKey))
        {
            return; // already deleted (or at least deleting)
        }

        unitOfWork.MemberGraph.Delete(cloudKey);
        unitOfWork.CloudMemberRepository.DeleteByPid(cloudKey.Pid);
    }

    private static bool TryGetLocalMember(long localMemberId, IUnitOfWork unitOfWork, out LocalMember localMember)
    {
        if (!unitOfWork.MemberGraph.ContainsLocalMemberById(localMemberId))
        {
            localMember = null;
            return false;
        }

        localMember = unitOfWork.MemberGraph.GetLocalMemberById(localMemberId);
        return true;
    }

    private static bool TryGetCloudMember(LocalMember localKey, IUnitOfWork unitOfWork, out CloudMember cloudMember)
    {
        // The null check comes first and short-circuits, so ContainsCloudMemberByPid is never
        // called with a null Pid.
        if (localKey.Pid == null || !unitOfWork.MemberGraph.ContainsCloudMemberByPid(localKey.Pid))
        {
            cloudMember = null;
            return false;
        }

        cloudMember = unitOfWork.MemberGraph.GetCloudMemberByPid(localKey.Pid);
        return true;
    }
}

/*
 * Takes a folder that is missing on disk out of the local member table. It deletes the folder's
 * descendants and marks every ancestor with a Mixed subscription. It then clears the folder's
 * Luid, sets its subscription to Unchecked and saves it.
 */
using Common.DB.Models;
using Common.Enumerations;
using Sync.Persistence;

namespace Sync.InvalidLocalInfrastructureHandling;

public class AdjustLocalMemberTableForMissingFolder : IAdjustLocalMemberTableForMissingFolder
{
    private readonly ISyncDataStore _syncDataStore;

    public AdjustLocalMemberTableForMissingFolder(ISyncDataStore syncDataStore)
    {
        _syncDataStore = syncDataStore;
    }

    public void Adjust(LocalMember localMember)
    {
        _syncDataStore.DeleteChildrenRecursively(localMember);
        SetParentSubscriptionMixed(localMember);
        // MissingFolderValidation and MissingUsersfolderDetection need a non-null Luid, so after
        // this the member is no longer reported as missing.
        localMember.Luid = null;
        localMember.SubscriptionType = SubscriptionType.Unchecked;
        _syncDataStore.Update(localMember);
    }

    /// <summary>
    /// Walks upward until GetParentOf returns null and saves each ancestor before moving on; for
    /// root/A/B, adjusting B marks A and then root as Mixed.
    /// </summary>
    private void SetParentSubscriptionMixed(IReadonlyLocalMember localMember)
    {
        var parent = (LocalMember)_syncDataStore.GetParentOf(localMember);
        if (parent == null)
        {
            return;
        }

        parent.SubscriptionType = SubscriptionType.Mixed;
        _syncDataStore.Update(parent);
        SetParentSubscriptionMixed(parent);
    }
}

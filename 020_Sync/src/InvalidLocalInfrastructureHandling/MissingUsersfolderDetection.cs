/*
 * Reports the root's "users" child when it has a Luid but its path is absent on disk. Unlike the
 * team folder and alias detections, it requires neither a Pid nor read and write permission. When
 * there is no local root, the result is an empty list.
 */
using System.Collections.Generic;
using System.Linq;
using Common.DB.Models;
using Sync.Persistence;

namespace Sync.InvalidLocalInfrastructureHandling;

public class MissingUsersfolderDetection : IMissingUsersfolderDetection, IMissingFolderHandlingStrategy
{
    private readonly ISyncDataStore _syncDataStore;
    private readonly IMissingFolderValidation _validation;

    public MissingUsersfolderDetection(IMissingFolderValidation validation, ISyncDataStore syncDataStore)
    {
        _validation = validation;
        _syncDataStore = syncDataStore;
    }

    public List<IReadonlyLocalMember> GetDeletedMember()
    {
        return GetDeletedUsersMember();
    }

    private List<IReadonlyLocalMember> GetDeletedUsersMember()
    {
        var localRoot = _syncDataStore.GetLocalRoot();
        if (localRoot == null)
        {
            return new List<IReadonlyLocalMember>();
        }

        // The filters run in order, so the disk check happens only for a child named "users" that
        // has a Luid.
        return _syncDataStore.GetLocalChildrenById(localRoot.Id).Where(IsUsersfolderMember).Where(ShouldExistLocally)
            .Where(m => _validation.IsPathLocallyMissing(m)).ToList();
    }

    private static bool ShouldExistLocally(IReadonlyLocalMember child)
    {
        return child.Luid != null;
    }

    private static bool IsUsersfolderMember(IReadonlyLocalMember child)
    {
        // An exact, ordinal comparison, so a child named "Users" does not match.
        return child.Name == "users";
    }
}

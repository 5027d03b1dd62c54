/*
 * Reports root-level folders other than ".appdata" and "users" that MissingFolderValidation finds
 * unexpectedly missing. When there is no local root, the result is an empty list.
 */
using System.Collections.Generic;
using System.Linq;
using Common.DB.Models;
using Sync.Persistence;

namespace Sync.InvalidLocalInfrastructureHandling;

public class MissingTeamfolderDetection : IMissingTeamfolderDetection, IMissingFolderHandlingStrategy
{
    /// <summary>
    /// Matched by exact, case-sensitive name, so a child named "Users" is not excluded.
    /// </summary>
    private static readonly List<string> BlacklistRootChildren = new()
    {
        ".appdata", "users"
    };

    private readonly ISyncDataStore _syncDataStore;
    private readonly IMissingFolderValidation _validation;

    public MissingTeamfolderDetection(IMissingFolderValidation validation, ISyncDataStore syncDataStore)
    {
        _validation = validation;
        _syncDataStore = syncDataStore;
    }

    public List<IReadonlyLocalMember> GetDeletedMember()
    {
        return GetDeletedTeamfolderMember();
    }

    private IEnumerable<IReadonlyLocalMember> GetRootChildrenNotBlacklisted()
    {
        var localRoot = _syncDataStore.GetLocalRoot();
        if (localRoot == null)
        {
            return new List<IReadonlyLocalMember>();
        }

        // This query is deferred; ToList in GetDeletedTeamfolderMember materializes it, so
        // validation runs once per child.
        return _syncDataStore.GetLocalChildrenById(localRoot.Id).Where(IsNotBlacklisted);
    }

    private static bool IsNotBlacklisted(IReadonlyLocalMember child)
    {
        return !BlacklistRootChildren.Contains(child.Name);
    }

    private List<IReadonlyLocalMember> GetDeletedTeamfolderMember()
    {
        return GetRootChildrenNotBlacklisted().Where(m => _validation.IsFolderUnexpectedlyMissing(m)).ToList();
    }
}

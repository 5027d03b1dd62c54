/*
 * Looks for the current user's own folder under the users folder when it is unexpectedly missing
 * on disk. It finds the local root, then the root's users child, then that child's entries whose
 * name equals the current user's alias. An entry is kept only when MissingFolderValidation reports
 * it unexpectedly missing. A missing root or users folder gives an empty list.
 */
using System.Collections.Generic;
using System.Linq;
using Common.DB.Models;
using Core.Utils;
using Sync.Persistence;
using Common.UserManagement;

namespace Sync.InvalidLocalInfrastructureHandling;

public class MissingAliasDetection : IMissingAliasDetection, IMissingFolderHandlingStrategy
{
    private readonly ISyncDataStore _syncDataStore;
    private readonly IUserCache _userCache;
    private readonly IMissingFolderValidation _validation;

    public MissingAliasDetection(IMissingFolderValidation validation, IUserCache userCache, ISyncDataStore syncDataStore)
    {
        _validation = validation;
        _userCache = userCache;
        _syncDataStore = syncDataStore;
    }

    public List<IReadonlyLocalMember> GetDeletedMember()
    {
        return GetDeletedAliasMember();
    }

    private List<IReadonlyLocalMember> GetDeletedAliasMember()
    {
        var usersMember = GetUserMember();
        if (usersMember == null)
        {
            return new List<IReadonlyLocalMember>();
        }

        // Both conditions must hold; the name check runs first, so disk validation runs only for
        // alias matches.
        return _syncDataStore.GetLocalChildrenById(usersMember.Id)
            .Where(child => IsCurrentAliasMember(child) && _validation.IsFolderUnexpectedlyMissing(child)).ToList();
    }

    private IReadonlyLocalMember GetUserMember()
    {
        var localRoot = _syncDataStore.GetLocalRoot();
        if (localRoot == null)
        {
            return null;
        }

        // If several root children qualify, only the first is used.
        return _syncDataStore.GetLocalChildrenById(localRoot.Id).FirstOrDefault(child => child.IsUsersFolder());
    }

    private bool IsCurrentAliasMember(IReadonlyLocalMember child)
    {
        // String == is ordinal and case-sensitive, and the current user is fetched again for each
        // child.
        return child.Name == _userCache.GetCurrentUser().Alias;
    }
}

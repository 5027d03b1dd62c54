/*
 * Builds a SyncFolderApiPath for a local member and its root folder path, adding the current
 * user's API sync root and a member walker and path builder resolved from the IoC container on
 * each call.
 */
using Common.DB.Models;
using Common.IoC;
using Common.UserManagement;
using Sync.Crypt;
using Sync.MemberTraversal;
using Sync.Persistence;

namespace Sync.SyncEngine;
public class ApiPathFactory : IApiPathFactory
{
    private readonly IUserCache _userCache;

    public ApiPathFactory(IUserCache userCache)
    {
        _userCache = userCache;
    }

    public IApiPath CreateApiPath(LocalMemberWithRootPath localMemberWithRootPath)
    {
        // When user comes back null, ApiRootPath becomes null through the null-conditional access.
        _userCache.TryGetCurrentUser(out InMemoryUser user);

        return new SyncFolderApiPath
        {
            LocalMember = localMemberWithRootPath.LocalMember,
            MemberWalker = IoCContainer.Resolve<IMemberWalker<LocalMember>>(),
            RootFolderPath = localMemberWithRootPath.RootPath,
            ApiRootPath = user?.CurrentApiSyncRootPath,
            ApiPathBuilder = IoCContainer.Resolve<IApiPathBuilder>()
        };
    }
}

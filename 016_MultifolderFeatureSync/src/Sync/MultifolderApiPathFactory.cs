/*
 * Chooses the API path type for a local root. When the root equals the current user's
 * SyncFolderPath, it builds a SyncFolderApiPath rooted at the user's CurrentApiSyncRootPath.
 * Otherwise it builds a MultifolderApiPath rooted at the user's Home. The member walker and the
 * path builder are resolved from the IoC container on every call.
 */
using Common.IoC;
using Common.UserManagement;
using Sync;
using Sync.Crypt;
using Sync.SyncEngine;

namespace MultifolderFeature.Sync.Sync
{
    public class MultifolderApiPathFactory : IApiPathFactory
    {
        private readonly IUserCache _userCache;

        public MultifolderApiPathFactory(IUserCache userCache)
        {
            _userCache = userCache;
        }

        public IApiPath CreateApiPath(global::Sync.Persistence.LocalMemberWithRootPath localMemberWithRootPath)
        {
            _userCache.TryGetCurrentUser(out var currentInMemoryUser);
            // The result of TryGetCurrentUser is ignored; a missing user gives a null API root
            // path. The root is matched by exact string equality.
            if (currentInMemoryUser?.SyncFolderPath == localMemberWithRootPath.RootPath)
            {
                // This branch is for the main sync folder, whose local root is kept as given.
                return new SyncFolderApiPath
                {
                    LocalMember = localMemberWithRootPath.LocalMember,
                    MemberWalker = IoCContainer.Resolve<global::Sync.MemberTraversal.IMemberWalker<global::Common.DB.Models.LocalMember>>(),
                    RootFolderPath = localMemberWithRootPath.RootPath,
                    ApiRootPath = currentInMemoryUser?.CurrentApiSyncRootPath,
                    ApiPathBuilder = IoCContainer.Resolve<IApiPathBuilder>()
                };
            }
            else
            {
                // This branch is for a multifolder. Its RootFolderPath setter keeps only the
                // parent of the given root path.
                return new MultifolderApiPath
                {
                    LocalMember = localMemberWithRootPath.LocalMember,
                    MemberWalker = IoCContainer.Resolve<global::Sync.MemberTraversal.IMemberWalker<global::Common.DB.Models.LocalMember>>(),
                    RootFolderPath = localMemberWithRootPath.RootPath,
                    ApiRootPath = currentInMemoryUser?.Home,
                    ApiPathBuilder = IoCContainer.Resolve<IApiPathBuilder>()
                };
            }
        }
    }
}

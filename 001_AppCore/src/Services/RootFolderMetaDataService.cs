/*
 * Resolves three kinds of root information: the dir info for path "/" from the dir-info provider,
 * server metadata for the current user's Home id through an access-token API call, and the main
 * local root member from the sync database. GetMainRoot takes the sync database's root candidates,
 * drops those whose Luid belongs to a multifolder and keeps the first one left.
 */
using App.Core.Models;

using Common.DB.Models;
using Common.Logging;
using Common.UserManagement;

using Core.API;
using Core.DB;
using Core.Extensions;
using Core.MultifolderInterfaces;

using System.Linq;
using System.Threading.Tasks;

namespace App.Core.Services
{
    public class RootFolderMetaDataService : IRootFolderMetaDataService, IAliasRoot
    {
        private readonly IUserCache _userCache;
        private readonly IApiService _apiService;
        private readonly ISyncDirInfoProvider _dirInfoProvider;
        private readonly ISyncDbContext _syncDbContext;
        private readonly IMultifolderFeatureContext _multifolderFeatureContext;

        public RootFolderMetaDataService(
            IUserCache userCache,
            IApiService apiService,
            ISyncDirInfoProvider dirInfoProvider,
            ISyncDbContext syncDbContext,
            IMultifolderFeatureContext multifolderFeatureContext)
        {
            _userCache = userCache;
            _apiService = apiService;
            _dirInfoProvider = dirInfoProvider;
            _syncDbContext = syncDbContext;
            _multifolderFeatureContext = multifolderFeatureContext;
        }

        public async Task<GetDirInfoResponse> GetRootDirInfo()
        {
            var result = await _dirInfoProvider.GetDirInfoByPath("/", true);
            return result;
        }

        public async Task<GetMetadataResponse> GetAliasFolder()
        {
            // Requires a current user in the cache; its Home value becomes the parent id of the
            // request.
            var parentId = _userCache.GetCurrentUser().Home;
            var result = await _apiService.ExecuteWithAccessTokenAsync(new GetMetadata(string.Empty, parentId));
            return result;
        }

        public LocalMember GetMainRoot()
        {
            var roots = _syncDbContext.GetRootCandidates();
            var multifolderRoots = _multifolderFeatureContext.GetMultifolderLuids().ToHashSet();

            // The result depends on candidate order and is null when there are no candidates or
            // all are multifolders; the HashSet makes each lookup constant-time.
            var mainRoot = roots.FirstOrDefault(lm => !multifolderRoots.Contains(lm.Luid));
            return mainRoot;
        }
    }
}

/*
 * Fetches the modification times of a member's remote parents with GetMetadata requests that carry
 * an access token. Move and rename calls pass these as previous parent mtimes. For the
 * destination, the source value is reused when the destination parent is the member's current
 * parent, which saves a request.
 */
using Common.DB.Models;
using Common.DB.Models.BaseModels;
using Core.API;
using System.Threading.Tasks;

namespace Sync.SyncTemplates.Plain
{
    public class RemoteParentMtimeProvider : IRemoteParentMtimeProvider
    {
        private readonly IApiService _apiService;

        public RemoteParentMtimeProvider(IApiService apiService)
        {
            _apiService = apiService;
        }

        public async Task<long> GetPrevousSrcParentMtime(ApiMember apiMember)
        {
            var srcParentMetadata = await _apiService.ExecuteWithAccessTokenAsync(new GetMetadata(apiMember.ParentPid, ""));

            return srcParentMetadata.ModificationTime;
        }

        public async Task<long> GetPreviousRemoteDstParentMtime(ApiMember apiMember, LocalMember newLocalMemberParent, long previousRemoteSrcParentMtime)
        {
            // When the pids are equal (a rename inside the same folder), the already-fetched
            // source mtime is returned.
            if (apiMember.ParentPid == newLocalMemberParent.Pid)
            {
                return previousRemoteSrcParentMtime;
            }

            var dstParentMetadata = await _apiService.ExecuteWithAccessTokenAsync(new GetMetadata(newLocalMemberParent.Pid, ""));

            return dstParentMetadata.ModificationTime;
        }
    }
}

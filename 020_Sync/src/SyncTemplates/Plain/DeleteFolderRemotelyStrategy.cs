/*
 * Deletes a folder on the server by its pid. Delete first fetches the parent's metadata, maps it
 * to an ApiMember and takes its Unix modification time. It then sends that time with the
 * delete-directory request, so one metadata call always comes before the delete.
 */
using System.Threading.Tasks;
using AutoMapper;
using Common.DB.Models;
using Common.Logging;
using Core.API;
using Core.Utils;

namespace Sync.SyncTemplates.Plain
{
    public class DeleteFolderRemotelyStrategy : IDeleteRemotelyStrategy
    {
        private readonly IApiService _apiService;
        private readonly ILogger _logger;
        private readonly IMapper _mapper;

        public DeleteFolderRemotelyStrategy(IApiService apiService, IMapper mapper, ILogger logger)
        {
            _apiService = apiService;
            _mapper = mapper;
            _logger = logger;
        }

        public async Task Delete(ApiMember apiMember)
        {
            _logger.Info($"L2RDelete plain or crypt folder or container'{apiMember.Name}', Pid: '{apiMember.Pid}'");
            // The parent time is read before the delete, so the request carries the parent's
            // current time.
            long parentMtime = await GetParentMtime(apiMember);
            await DeleteDirByPid(apiMember.Pid, parentMtime);
        }

        private async Task DeleteDirByPid(string pid, long parentMtime)
        {
            await _apiService.ExecuteWithAccessTokenAsync(new DeleteDirectoryByPid(pid, true, parentMtime));
        }

        private async Task<GetMetadataResponse> GetMetadata(string pid)
        {
            return await _apiService.ExecuteWithAccessTokenAsync(new GetMetadata(pid));
        }

        private async Task<ApiMember> GetParent(ApiMember apiMember)
        {
            GetMetadataResponse response = await GetMetadata(apiMember.ParentPid);
            return _mapper.Map<GetMetadataResponse, ApiMember>(response);
        }

        /// <summary>
        /// UnixMtime turns the mapped parent's modification time into the long that the delete
        /// request takes.
        /// </summary>
        private async Task<long> GetParentMtime(ApiMember apiMember)
        { return (await GetParent(apiMember)).UnixMtime(); }
    }
}

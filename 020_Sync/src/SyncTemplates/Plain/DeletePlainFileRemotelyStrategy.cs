/*
 * Deletes a plain file on the server by its pid. Delete fetches the parent's metadata, maps it to
 * an ApiMember and converts its modification time to Unix time. It then sends that time with the
 * delete-file request, so the two remote calls always run in that order.
 */
using System.Threading.Tasks;
using AutoMapper;
using Common.DB.Models;
using Common.Logging;
using Core.API;
using Core.Utils;

namespace Sync.SyncTemplates.Plain
{
    public class DeletePlainFileRemotelyStrategy : IDeleteRemotelyStrategy
    {
        private readonly IApiService _apiService;
        private readonly ILogger _logger;
        private readonly IMapper _mapper;

        public DeletePlainFileRemotelyStrategy(IApiService apiService, IMapper mapper, ILogger logger)
        {
            _apiService = apiService;
            _mapper = mapper;
            _logger = logger;
        }

        public async Task Delete(ApiMember apiMember)
        {
            _logger.Info($"L2RDelete plain file '{apiMember.Name}', Pid: '{apiMember.Pid}'");
            // The parent time must be read before the delete, because the delete request takes it
            // as an argument.
            long parentMtime = await GetParentMtime(apiMember);
            await DeleteFileByPid(apiMember.Pid, parentMtime);
        }

        private async Task DeleteFileByPid(string pid, long parentMtime)
        {
            await _apiService.ExecuteWithAccessTokenAsync(new DeleteFileByPid(pid, parentMtime));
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
        /// UnixMtime turns the mapped parent's time into the long value that DeleteFileByPid passes
        /// on.
        /// </summary>
        private async Task<long> GetParentMtime(ApiMember apiMember)
        { return (await GetParent(apiMember)).UnixMtime(); }
    }
}

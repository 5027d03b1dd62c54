/*
 * Creates a folder on the server for a local folder and records the new pair in the sync data
 * store. Create sends a create-directory request under the given parent pid, using the local name
 * and modification time. It maps the returned directory info to an ApiMember and then to a
 * CloudMember, and copies the new remote id onto the local member. It then stores the local and
 * cloud members together. The result hands both the ApiMember and the CloudMember back to the
 * caller.
 */
using System;
using System.Threading.Tasks;
using AutoMapper;
using Common.DB.Models;
using Common.Logging;
using Core.API;
using Sync.Persistence;
using Sync.SyncEngine;

namespace Sync.SyncTemplates.Plain
{
    public class CreatePlainFolderRemotely : ICreateFolderRemotelyStrategy
    {
        private readonly IApiService _apiService;
        private readonly ILogger _logger;
        private readonly IMapper _mapper;
        private readonly IMemberHashesInvalidator _memberHashesInvalidator;
        private readonly ISyncDataStore _syncDataStore;

        public CreatePlainFolderRemotely(
            IApiService apiService,
            IMapper mapper,
            IMemberHashesInvalidator memberHashesInvalidator,
            ILogger logger,
            ISyncDataStore syncDataStore)
        {
            _apiService = apiService;
            _mapper = mapper;
            _memberHashesInvalidator = memberHashesInvalidator;
            _logger = logger;
            this._syncDataStore = syncDataStore;
        }

        public async Task<HandleFileFolderResult> Create(string parentPid, LocalMember localMember)
        {
            _logger.Info($"L2RCreate plain folder '{localMember.Name}', Luid: '{localMember.Luid}'");
            // The same local modification time fills both time arguments of the create request.
            DateTime mtime = localMember.ModificationTime;
            GetDirInfoResponse response =
                await _apiService.ExecuteWithAccessTokenAsync(
                    new CreateDirByPidAndPath(parentPid, localMember.Name, mtime, mtime));
            ApiMember apiMember = _mapper.Map<ApiMember>(response);
            CloudMember cloudMember = CreateCloudMemberForFolder(apiMember);
            // This must run before L2RCreatePlainElement, so that the stored local member already
            // carries the id the server returned.
            SetPid(localMember, response);
            _syncDataStore.L2RCreatePlainElement(localMember, cloudMember);
            return new HandleFileFolderResult { ApiMember = apiMember, CloudMember = cloudMember };
        }
        
        private static void SetPid(LocalMember localMember, GetDirInfoResponse response) { localMember.Pid = response.Id; }

        private CloudMember CreateCloudMemberForFolder(ApiMember apiMember)
        {
            // The cloud member passes through the hashes invalidator before Create stores it and
            // returns it.
            CloudMember cloudMember = _mapper.Map<CloudMember>(apiMember);
            _memberHashesInvalidator.InvalidateBeforeAddingChildren(cloudMember);
            return cloudMember;
        }
    }
}

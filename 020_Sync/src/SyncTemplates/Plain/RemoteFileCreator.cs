/*
 * Posts a new file into a remote folder together with its first chunk and returns the created
 * member mapped to ApiMember. If the post fails with InsufficientStorageException, it lists the
 * parent folder instead. When a member with the same name is found there, that member is returned
 * as the result; otherwise the exception is rethrown.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using AutoMapper;
using Common.DB.Models;
using Core.API;
using Core.Services;
using Sync.Services;

namespace Sync.SyncTemplates.Plain
{
    public class RemoteFileCreator : IRemoteFileCreator
    {
        readonly IApiService _apiService;
        readonly ISyncDirInfoProvider _dirInfoProvider;
        readonly IMapper _mapper;
        readonly ISyncUploadProgress _syncUploadProgress;
        readonly IUploadRequestSizeService _uploadRequestSizeService;

        public RemoteFileCreator
        (
            IApiService apiService,
            ISyncDirInfoProvider dirInfoProvider,
            IMapper mapper,
            ISyncUploadProgress syncUploadProgress,
            IUploadRequestSizeService uploadRequestSizeService
        )
        {
            _apiService = apiService;
            _dirInfoProvider = dirInfoProvider;
            _mapper = mapper;
            _syncUploadProgress = syncUploadProgress;
            _uploadRequestSizeService = uploadRequestSizeService;
        }

        public async Task<ApiMember> CreateFile(string parentPid, string name, long mtime, byte[] firstChunk)
        {
            try
            {
                // Name and first chunk go in one request, and the mtime is passed in both time
                // slots of the request.
                var apiId = await _apiService.ExecuteWithAccessTokenAsync(new PostFileByDirectoryId(parentPid, name, mtime, mtime, firstChunk));
                // Bytes count toward the upload size and progress only on this success path, not
                // when the file is recovered from the folder listing.
                FinalizeUploadedChunk(firstChunk);
                return _mapper.Map<ApiMember>(apiId);
            }
            catch (InsufficientStorageException)
            {
                var potentiallyCreatedMember = await FindFileOnApi(parentPid, name);
                if (FileWasCreatedOnApi(potentiallyCreatedMember))
                {
                    return _mapper.Map<ApiMember>(potentiallyCreatedMember);
                }

                throw;
            }
        }

        void FinalizeUploadedChunk(byte[] firstChunk)
        {
            // A null chunk means no bytes were sent, so nothing is counted.
            if (firstChunk == null)
            {
                return;
            }

            _uploadRequestSizeService.UpdateUploadedBytes(firstChunk.Length);
            _syncUploadProgress.Report(firstChunk.Length);
        }

        static bool FileWasCreatedOnApi(DirMember dirMember)
        {
            return dirMember != null;
        }

        async Task<DirMember> FindFileOnApi(string parentPid, string name)
        {
            var potentiallyCreatedDirInfo = await _dirInfoProvider.GetDirInfoByPid(parentPid, false);
            // Names must match exactly; SingleOrDefault returns null when nothing matches and
            // throws when more than one member does.
            return potentiallyCreatedDirInfo.Members.SingleOrDefault(m => m.Name == name);
        }
    }
}

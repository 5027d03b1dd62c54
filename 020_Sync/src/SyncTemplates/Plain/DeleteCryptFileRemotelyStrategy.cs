/*
 * Deletes an encrypted file on the server together with its key file, and with its overflow file
 * when the analyzer requires one. All of these paths go in a single delete-by-path request. The
 * parent folder's modification time is read before the deletion and written back afterwards with a
 * patch request. The three remote calls therefore run in a fixed order: read the parent, delete,
 * patch the parent.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Common.DB.Models;
using Common.Logging;
using Core.API;
using Core.Crypt;
using Sync.Crypt;

namespace Sync.SyncTemplates.Plain
{
    public class DeleteCryptFileRemotelyStrategy: IDeleteRemotelyStrategy
    {
        private readonly IApiService _apiService;
        private readonly ICryptMemberAnalyzer _cryptMemberAnalyzer;
        private readonly ILogger _logger;
        private readonly IMetadataApiPathProvider _metadataApiPathProvider;

        public DeleteCryptFileRemotelyStrategy(IApiService apiService,
            IMetadataApiPathProvider metadataApiPathProvider,
            ICryptMemberAnalyzer cryptMemberAnalyzer, ILogger logger)
        {
            _apiService = apiService;
            _metadataApiPathProvider = metadataApiPathProvider;
            _cryptMemberAnalyzer = cryptMemberAnalyzer;
            _logger = logger;
        }

        public async Task Delete(ApiMember apiMember)
        {
            _logger.Info($"L2RDelete crypt file '{apiMember.Name}', Pid: '{apiMember.Pid}'");
            // The parent time is read before the delete, so PatchParentMtime writes back the value
            // the parent had before anything was removed.
            long parentMtimeBefore = await GetParentMtime(apiMember);
            await DeleteFileAndMetadata(apiMember);
            await PatchParentMtime(apiMember, parentMtimeBefore);
        }

        private async Task<long> GetParentMtime(ApiMember apiMember)
        {
            var response =
                await _apiService.ExecuteWithAccessTokenAsync(new GetMetadata(apiMember.ParentPid));
            return response.ModificationTime;
        }

        private async Task DeleteFileAndMetadata(ApiMember apiMember)
        {
            string filePath = apiMember.Path;
            string keyfileApiPath = _metadataApiPathProvider.GetKeyFilePath(apiMember);

            // The file and its key file are always in the list. With an overflow file the request
            // carries three paths, otherwise two.
            var pathsToDelete = new List<string>() { filePath, keyfileApiPath };

            AddOverflowTo(pathsToDelete, apiMember);

            await _apiService.ExecuteWithAccessTokenAsync(new FilesystemDeleteByPath(pathsToDelete.ToArray()));
        }

        private void AddOverflowTo(List<string> pathsToDelete, ApiMember apiMember)
        {
            // The overflow path is looked up only when the analyzer reports that this member needs
            // one.
            if (_cryptMemberAnalyzer.RequiresOverflow(apiMember))
            {
                string overflowApiPath = _metadataApiPathProvider.GetOverflowFilePath(apiMember);
                pathsToDelete.Add(overflowApiPath);
            }
        }

        private async Task PatchParentMtime(ApiMember apiMember, long parentMtimeBefore)
        {
            // Writes the saved pre-deletion time back onto the parent folder by its pid.
            await _apiService.ExecuteWithAccessTokenAsync(new PatchMetadata(apiMember.ParentPid, parentMtimeBefore));
        }
    }
}

/*
 * Two awaitable lookups, one returning GetDirInfoResponse and one returning GetMetadataResponse.
 */
using Core.API;

namespace App.Core.Services
{
    public interface IRootFolderMetaDataService
    {
        Task<GetDirInfoResponse> GetRootDirInfo();

        Task<GetMetadataResponse> GetAliasFolder();
    }
}

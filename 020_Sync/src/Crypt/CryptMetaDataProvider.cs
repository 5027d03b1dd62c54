/*
 * Fetches cloud metadata for a member's key file or overflow file. It first asks the path provider
 * for that file's API path, then sends a GetMetadata request through the API service, which
 * attaches the access token. The response is returned as is, and it may be null.
 */
using Common.DB.Models;
using Core.API;

namespace Sync.Crypt;

public class CryptMetaDataProvider : ICryptMetaDataProvider
{
    private readonly IApiService _apiService;
    private readonly IMetadataApiPathProvider _metadataApiPathProvider;

    public CryptMetaDataProvider(IMetadataApiPathProvider metadataApiPathProvider, IApiService apiService)
    {
        _metadataApiPathProvider = metadataApiPathProvider;
        _apiService = apiService;
    }

    public async Task<GetMetadataResponse?> GetKeyFileMetaData(ApiMember apiMember)
    {
        var keyfilePath = _metadataApiPathProvider.GetKeyFilePath(apiMember);

        return await GetMetaDataByPath(keyfilePath);
    }

    public async Task<GetMetadataResponse?> GetOverflowFileMetaData(ApiMember apiMember)
    {
        var overflowFilePath = _metadataApiPathProvider.GetOverflowFilePath(apiMember);

        return await GetMetaDataByPath(overflowFilePath);
    }

    /// <summary>
    /// Serves both key and overflow lookups despite the parameter name. GetMetadata is sent with
    /// null as its first argument and the path as its second.
    /// </summary>
    private async Task<GetMetadataResponse?> GetMetaDataByPath(string overflowFilePath)
    {
        var overflowFileMemberResponse =
            await _apiService.ExecuteWithAccessTokenAsync(new GetMetadata(null, overflowFilePath));
        return overflowFileMemberResponse;
    }
}

/*
 * Fetches a directory listing by pid or by path and joins all of its pages into one response. Both
 * public methods pass a per-offset page fetch into GetDirInfoDepaginated. That method keeps asking
 * for pages while the last page came back full, and each page request goes through the API service
 * with its token and retry handling.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Core.BackupAndRestore;

namespace Core.API;

public class DirInfoProvider : ISyncDirInfoProvider, IDirInfoProvider, IBackupDirInfoProvider
{
    private readonly IBaseApiService _apiService;
    private readonly IApiServiceConfig _apiServiceConfig;

    public DirInfoProvider(IBaseApiService apiService, IApiServiceConfig apiServiceConfig)
    {
        _apiService = apiService;
        _apiServiceConfig = apiServiceConfig;
    }

    public Task<GetDirInfoResponse> GetDirInfoByPid(string pid, bool foldersOnly = false)
    {
        return GetDirInfoDepaginated(offset => GetDirInfoPageByPid(pid, offset, foldersOnly));
    }

    public Task<GetDirInfoResponse> GetDirInfoByPath(string path, bool foldersOnly = false)
    {
        return GetDirInfoDepaginated(offset => GetDirInfoPageByPath(path, offset, foldersOnly));
    }

    private delegate Task<GetDirInfoResponse> GetDirInfo(uint offset);

    /// <summary>
    /// The loop continues while a page holds exactly GetDirInfoMaxPageSize members (5000 by
    /// default). For example, 12000 members come as pages of 5000, 5000 and 2000, and the short
    /// page ends the loop. With exactly 10000 members a third, empty page is needed to stop.
    /// </summary>
    private async Task<GetDirInfoResponse> GetDirInfoDepaginated(GetDirInfo getDirInfo)
    {
        uint offset = 0;
        var response = await getDirInfo(offset);
        var members = response.Members;
        // Ids from the first page are recorded, but all members of that page are kept, even
        // repeated ones.
        var uniquePids = members.Select(m => m.Id).ToHashSet();
        var dirMembers = members.ToList();
        while (members.Length == _apiServiceConfig.GetDirInfoMaxPageSize)
        {
            offset += _apiServiceConfig.GetDirInfoMaxPageSize;
            members = (await getDirInfo(offset)).Members;
            // HashSet.Add returns false for a seen Id, so a member that shifts onto the next page
            // between requests is not added twice.
            dirMembers.AddRange(members.Where(t => uniquePids.Add(t.Id)));
        }

        // The first page's response object is reused, so any fields other than Members come from
        // that first request.
        response.Members = dirMembers.ToArray();
        return response;
    }

    private Task<GetDirInfoResponse> GetDirInfoPageByPid(string pid, uint offset, bool foldersOnly)
    {
        return _apiService.ExecuteWithAccessTokenAsync(CreateGetDirInfoByPid(pid, offset, foldersOnly));
    }

    private Task<GetDirInfoResponse> GetDirInfoPageByPath(string path, uint offset, bool foldersOnly)
    {
        return _apiService.ExecuteWithAccessTokenAsync(CreateGetDirInfoByPath(path, offset, foldersOnly));
    }

    private static GetDirInfoByPid CreateGetDirInfoByPid(string pid, uint offset, bool foldersOnly)
    {
        return new GetDirInfoByPid(pid, offset, foldersOnly);
    }

    private static GetDirInfoByPath CreateGetDirInfoByPath(string path, uint offset, bool foldersOnly)
    {
        return new GetDirInfoByPath(path, offset, foldersOnly);
    }
}

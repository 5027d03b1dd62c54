/*
 * Keeps a local set of shares, which can be found by path or pid and removed by share id or pid.
 * Shares are created, updated or removed through API calls built from BaseMethod requests. The
 * default TTL and maximum download count are nullable longs, and the remaining download count for
 * a share is read from the API.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Common;
using Common.DB;
using Common.DB.Models;
using Common.Infrastructure;
using Common.Logging;
using Common.UserManagement;
using Core.API;
using Crypt;

namespace App.Core.Services;

public interface IShareService
{
    IEnumerable<Models.Share> Get();
    void Set(List<Models.Share> shares);
    Models.Share GetByPath(string path);
    Models.Share GetByPid(string pid);
    void RemoveByShareId(string shareId);
    void RemoveByPId(string pId);
    void Update(Models.Share share);
    long? DefaultTTL { get; }
    long? DefaultMaxDownloads { get; }
    bool DefaultWritable { get; }
    Task<Models.Share> CreateOrUpdateShareLinkOnApi(BaseMethod<GetSharelinkResponse> shareMethod);
    Task<Models.Share> CreateOrUpdateShareOnApi(BaseMethod<GetShareResponse> shareMethod);
    Task RemoveAsync(string path);
    Task<long?> GetRemainingDownloadCountFromApi(string shareId);
}

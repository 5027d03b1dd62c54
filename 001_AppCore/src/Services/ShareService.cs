/*
 * Keeps an in-memory list of shares and talks to the API to create, update and delete them. Every
 * read or change of the list happens under _syncRoot, and reads hand back copies or single items
 * rather than the list itself. Create and update calls run an API method with the access token,
 * URL-decode the returned name and path, map the response to a Share, replace any cached share
 * with the same ShareId, and return a clone. Path lookups first ask the sync process to translate
 * a local path into an API path, then match it against cached share paths.
 */
using App.Core.HubCommunication;
using App.Core.IPC;
using App.Core.Models;
using Common.Adapter;
using Common.Logging;
using Common.Services.ShareService;
using Core.API;
using Core.IPC;
using Core.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Hub.Common.MessageData;

namespace App.Core.Services
{
    public class ShareService : IShareService
    {
        private readonly ILogger _logger;
        private readonly IShareServiceConfiguration _shareServiceConfiguration;
        private readonly IApiService _apiService;
        private readonly IShellItemService _shellItemService;
        private readonly IDirectory _directory;
        private readonly IAppToSyncCommunicator _appToSyncCommunicator;
        private readonly AutoMapper.IMapper _mapper;

        /// <summary>
        /// Guards _shares; Set swaps the whole list under it, so every access must take this lock.
        /// </summary>
        private readonly object _syncRoot = new object();
        private List<Share> _shares = new List<Share>();

        public ShareService(
            ILogger logger,
            IShareServiceConfiguration shareServiceConfiguration,
            IApiService apiService,
            IShellItemService shellItemService,
            IDirectory directory,
            IAppToSyncCommunicator appToSyncCommunicator,
            AutoMapper.IMapper mapper)
        {
            _logger = logger;
            _shareServiceConfiguration = shareServiceConfiguration;
            _apiService = apiService;
            _shellItemService = shellItemService;
            _directory = directory;
            _appToSyncCommunicator = appToSyncCommunicator;
            _mapper = mapper;
        }

        /// <summary>
        /// Returns a copy of the list, so callers can enumerate it outside the lock.
        /// </summary>
        public IEnumerable<Share> Get()
        {
            lock (_syncRoot)
            {
                return _shares.ToList();
            }
        }

        public void Set(List<Share> shares)
        {
            lock (_syncRoot)
            {
                // Stores the caller's list itself, not a copy.
                _shares = shares;
            }
        }

        public Share GetByPath(string path)
        {
            lock (_syncRoot)
            {
                // An empty cache returns null before the sync process is asked to map the path.
                if (!_shares.Any())
                {
                    return null;
                }

                try
                {
                    // Translates the local path to its API form through the sync process; a failed
                    // or blank mapping is logged and gives null, and a thrown exception is logged
                    // as a warning and also gives null.
                    var mappingResult = _appToSyncCommunicator.L2RPathMapping(path);

                    if (mappingResult.Succeeded && !string.IsNullOrWhiteSpace(mappingResult.ApiPath))
                    {
                        return _shares.FirstOrDefault(x => SharePathsEqual(x.Path, mappingResult.ApiPath));
                    }
                    else
                    {
                        _logger.Info($"Could not get share by path {path}: " + mappingResult.ErrorMessage);
                        return null;
                    }
                }
                catch (Exception e)
                {
                    _logger.Warn("Failed to GetByPath by path: {0}", path, e);
                }

                return null;
            }
        }

        /// <summary>
        /// Compares both paths case-insensitively after stripping a leading "root" folder from
        /// each.
        /// </summary>
        private bool SharePathsEqual(string localPath, string serverPath)
        {
            return StripRootFolder(localPath).ToLower().Equals(StripRootFolder(serverPath).ToLower());
        }

        /// <summary>
        /// Only a path starting with "root/" is changed, and the slash is kept: "root/Docs/a.txt"
        /// becomes "/Docs/a.txt", while "Docs/a.txt" and "root" stay as they are.
        /// </summary>
        private static string StripRootFolder(string path)
        {
            const string rootFolder = "root";

            if (!path.StartsWith(rootFolder + "/"))
            {
                return path;
            }
            return path.Substring(rootFolder.Length);
        }

        public Share GetByPid(string pid)
        {
            lock (_syncRoot)
            {
                try
                {
                    return _shares.FirstOrDefault(s => s.Pid == pid);
                }
                catch (Exception e)
                {
                    _logger.Warn("Failed to GetByPid: {0}", pid, e);
                }

                return null;
            }
        }

        public void RemoveByShareId(string shareId)
        {
            lock (_syncRoot)
            {
                _shares.RemoveAll(x => x.ShareId == shareId);
            }
        }

        public void RemoveByPId(string pId)
        {
            lock (_syncRoot)
            {
                _shares.RemoveAll(x => x.Pid == pId);
            }
        }

        /// <summary>
        /// Removes every cached share with this ShareId before adding, so afterwards exactly one
        /// entry has it.
        /// </summary>
        public void Update(Share share)
        {
            lock (_syncRoot)
            {
                _shares.RemoveAll(x => x.ShareId == share.ShareId);
                _shares.Add(share);
            }
        }

        public long? DefaultTTL => _shareServiceConfiguration.DefaultTTL;

        public long? DefaultMaxDownloads => _shareServiceConfiguration.DefaultMaxDownloads;

        public bool DefaultWritable => _shareServiceConfiguration.DefaultWritable;

        /// <summary>
        /// The cache is updated only after the API call and mapping succeed.
        /// </summary>
        public async Task<Share> CreateOrUpdateShareLinkOnApi(BaseMethod<GetSharelinkResponse> shareMethod)
        {
            var share = _mapper.Map<GetSharelinkResponse, Share>(await CreateOrUpdateShareLink(shareMethod));

            return UpdateOrCreateShare(share);
        }

        /// <summary>
        /// InsufficientStorageException and WebException from the API arrive as ShareException;
        /// other exceptions pass through unchanged.
        /// </summary>
        private async Task<GetSharelinkResponse> CreateOrUpdateShareLink(BaseMethod<GetSharelinkResponse> shareMethod)
        {
            try
            {
                var result = await _apiService.ExecuteWithAccessTokenAsync(shareMethod);
                result.Name = System.Web.HttpUtility.UrlDecode(result.Name);
                result.Path = System.Web.HttpUtility.UrlDecode(result.Path);
                return result;
            }
            catch (InsufficientStorageException e)
            {
                throw new ShareException(e);
            }
            catch (WebException e)
            {
                throw new ShareException(e);
            }
        }

        public async Task<Share> CreateOrUpdateShareOnApi(BaseMethod<GetShareResponse> shareMethod)
        {
            var share = _mapper.Map<GetShareResponse, Share>(await CreateOrUpdateShare(shareMethod));

            return UpdateOrCreateShare(share);
        }

        private async Task<GetShareResponse> CreateOrUpdateShare(BaseMethod<GetShareResponse> shareMethod)
        {
            try
            {
                var result = await _apiService.ExecuteWithAccessTokenAsync(shareMethod);

                // A response without a name is replaced by a fresh GetShare lookup by its Pid,
                // whose name and path are decoded the same way; errors from that lookup are
                // wrapped like the first call's.
                if (string.IsNullOrEmpty(result.Name))
                {
                    return await GetShareByPid(result.Pid);
                }
                result.Name = System.Web.HttpUtility.UrlDecode(result.Name);
                result.Path = System.Web.HttpUtility.UrlDecode(result.Path);
                return result;
            }
            catch (InsufficientStorageException e)
            {
                throw new ShareException(e);
            }
            catch (WebException e)
            {
                throw new ShareException(e);
            }
        }

        private async Task<GetShareResponse> GetShareByPid(string pid)
        {
            var result = await _apiService.ExecuteWithAccessTokenAsync(new GetShare(pid));
            result.Name = System.Web.HttpUtility.UrlDecode(result.Name);
            result.Path = System.Web.HttpUtility.UrlDecode(result.Path);
            return result;
        }

        public async Task RemoveAsync(string path)
        {
            var normalizedPath = path;
            var share = GetByPath(normalizedPath);

            // GetByPath also returns null when the path can't be mapped, so both cases raise
            // NoSuchShareException.
            if (share == null)
            {
                throw new NoSuchShareException("Share is null");
            }

            // An existing directory is treated as a folder share and deleted with DeleteShare;
            // anything else is handled as a file share link with DeleteSharelink. The bool passed
            // to RefreshOverlayIcons follows the same split.
            if (_directory.Exists(normalizedPath))
            {
                // The API delete runs before the cache entry is removed, so a failing call leaves
                // the share cached.
                await _apiService.ExecuteWithAccessTokenAsync(new DeleteShare(share.ShareId));
                RemoveByShareId(share.ShareId);
                _shellItemService.RefreshOverlayIcons(normalizedPath, true);
                _logger.Info("DeleteFolderShareSuccess | " + normalizedPath);
                return;
            }

            await _apiService.ExecuteWithAccessTokenAsync(new DeleteSharelink(share.ShareId));
            RemoveByShareId(share.ShareId);
            _shellItemService.RefreshOverlayIcons(normalizedPath, false);
            _logger.Info("DeleteFileShareLinkSuccess | " + normalizedPath);
        }

        public async Task<long?> GetRemainingDownloadCountFromApi(string shareId)
        {
            var share = await _apiService.ExecuteWithAccessTokenAsync(new GetSharelink(shareId));
            // Fetches the share link fresh from the API rather than the cache; e.g. MaxDownloads
            // 10 and SuccessfulDownloads 3 give 7.
            return share.MaxDownloads - share.SuccessfulDownloads;
        }

        /// <summary>
        /// Callers receive a clone, not the instance now held in the cache.
        /// </summary>
        private Share UpdateOrCreateShare(Share share)
        {
            Update(share);
            return (Share)share.Clone();
        }
    }
}

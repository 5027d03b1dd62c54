/*
 * Keeps the sync errors of the current run in one shared list, with at most one entry per error
 * and local path, and answers questions about them. Each Add method derives a local path, a remote
 * (API) path and a name from the object it receives, then calls AddErrorInternal, which drops
 * duplicates and logs each new entry. Adding, clearing and the queries all take the same lock. An
 * error counts as fatal when ShouldNotifyAboutError accepts it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Common.Adapter;
using Common.DB.Models;
using Common.Logging;
using Common.Enumerations;
using Common.Enumerations.Helper;
using Core.Sync;
using MultifolderFeature.Common.Model;
using Sync.Services;
using Sync.Synchronization;
using Sync.Synchronization.SyncEngine;

namespace Sync.SyncEngine
{
    public partial class SyncErrorController : ISyncErrorController
    {
        private readonly object _lock = new object();
        private readonly IL2RPathMapper _l2RPathMapper;
        private readonly ILocalPathService _localPathService;
        private readonly ILogger _logger;
        private readonly IPath _path;
        public SyncErrorController(ILocalPathService localPathService, IL2RPathMapper l2RPathMapper, ILogger logger, IPath path)
        {
            _localPathService = localPathService;
            _l2RPathMapper = l2RPathMapper;
            _logger = logger;
            _path = path;

            SyncErrors = new List<SyncErrorItem>();
        }

        /// <summary>
        /// The list is created once and ResetErrors clears it in place, so references taken from
        /// this property stay current.
        /// </summary>
        public List<SyncErrorItem> SyncErrors { get; }

        public void AddByLocalPath(OperationExecutionError error, string path)
        {
            AddErrorInternal(error, path);
        }

        public void AddByApiMember(OperationExecutionError error, ApiMember apiMember)
        {
            AddErrorInternal(error, apiMember.LocalPath, apiMember.Path, apiMember.Name);
        }

        public void AddByMultifolder(OperationExecutionError error, IMultifolder multifolder)
        {
            // The name is the last segment of the multifolder's local path, taken through IPath.
            var name = _path.GetFileName(multifolder.LocalPath);
            AddErrorInternal(error, multifolder.LocalPath, multifolder.RemotePath, name);
        }

        public void AddByLocalMember(OperationExecutionError error, IReadonlyLocalMember localMember)
        {
            var localPath = GetLocalPath(localMember);
            // If the local path cannot be mapped, the entry is still added, with an empty API
            // path.
            var apiPath = GetApiPath(localPath, localMember);
            AddErrorInternal(error, localPath, apiPath, localMember.Name);
        }

        public void AddByLocalMemberAndLocalPath(OperationExecutionError error, LocalMember localMember, string localPath)
        {
            // Uses the caller's local path instead of resolving one from the member.
            var apiPath = GetApiPath(localPath, localMember);
            AddErrorInternal(error, localPath, apiPath, localMember.Name);
        }

        public void AddError(OperationExecutionError error, SyncPassWorkItem item)
        {
            var localPath = GetLocalPath(item.LocalMember);

            // Passing the work item stores its ApiMember on the entry and adds its Pid to the log
            // line.
            AddErrorInternal(error, localPath, item.ApiMember.Path, item.ApiMember.Name, item);
        }

        public List<SyncErrorItem> GetErrorsToNotify()
        {
            lock (_lock)
            {
                return SyncErrors.Where(e => ShouldNotifyAboutError(e.Error)).ToList();
            }
        }

        public void ResetErrors()
        {
            lock (_lock)
            {
                SyncErrors.Clear();
            }
        }

        public bool HasFatalErrors()
        {
            lock (_lock)
            {
                return SyncErrors.Any(e => ShouldNotifyAboutError(e.Error));
            }
        }

        public bool HasFatalErrorsOnly()
        {
            // True only when at least one error is fatal and none is resolvable by the sync
            // worker.
            return HasFatalErrors() && !HasNonFatalErrors();
        }

        public bool HasNonFatalErrors()
        {
            lock (_lock)
            {
                return SyncErrors.Any(e => IsResolvableBySyncWorker(e.Error));
            }
        }

        public bool HasNoErrors()
        {
            lock (_lock)
            {
                return !SyncErrors.Any();
            }
        }

        public bool HasFatalErrorForMemberByFullLocalPath(string fullLocalPath)
        {
            lock (_lock)
            {
                // Entries with a blank local path can never match, even when their error is fatal.
                return SyncErrors.Any(e => ShouldNotifyAboutError(e.Error)
                                           && !string.IsNullOrWhiteSpace(e.LocalPath)
                                           && PathMatches(fullLocalPath, e));
            }
        }

        public bool HasFatalErrorForMemberByApiPath(string path)
        {
            lock (_lock)
            {
                // Exact, case-sensitive match on the API path; unlike the other checks, any error
                // at that path counts, fatal or not.
                return !string.IsNullOrEmpty(path)
                       && SyncErrors.Any(e => path.Equals(e.ApiPath));
            }
        }

        private string GetApiPath(string localPath, IReadonlyLocalMember localMember)
        {
            try
            {
                // A null or empty mapping becomes an empty string; a PathMappingException is
                // logged and also gives an empty string, while other exceptions propagate.
                var apiPath = _l2RPathMapper.Map(localPath, localMember);

                return string.IsNullOrEmpty(apiPath) ? string.Empty : apiPath;
            }
            catch (PathMappingException ex)
            {
                _logger.Warn("Failed to map path for SyncError", ex);
                return string.Empty;
            }
        }

        private string GetLocalPath(IReadonlyLocalMember localMember)
        {
            // Both a null member and a null path from the service give an empty string.
            return localMember != null ? _localPathService.GetLocalPath(localMember) ?? string.Empty : string.Empty;
        }

        /// <param name="item">Mode 2: - from SyncPass - w/ this param we can see more details via logs</param>
        private void AddErrorInternal(
            OperationExecutionError error, string localPath, string apiPath = null, string name = null,
            SyncPassWorkItem item = null)
        {
            lock (_lock)
            {
                // Duplicates are matched on error and exact local path only, so a second report
                // with another API path or name is dropped without logging.
                if (SyncErrors.Exists(e => e.Error == error
                                           && e.LocalPath == localPath))
                {
                    return;
                }

                SyncErrors.Add(new SyncErrorItem
                {
                    Error = error,
                    LocalPath = localPath,
                    ApiPath = apiPath,
                    Name = name,
                    ApiMember = item?.ApiMember
                });

                // With no work item, the pid part of the message is empty.
                _logger.Warn($"Sync error: {error}, localPath: {localPath}, apiPath: {apiPath}, name: {name}, pid: {item?.ApiMember.Pid}");
            }
        }

        private static bool ShouldNotifyAboutError(OperationExecutionError error)
        {
            return ViaErrorLogAndFlyout(error) || ViaFlyoutOnly(error);
        }

        private static bool ViaFlyoutOnly(OperationExecutionError error)
        {
            return error.In(OperationExecutionError.RootShareOrParentShareIsAccessible);
        }

        private static bool PathMatches(string fullLocalPath, SyncErrorItem errorItem)
        {
            // Both sides are lowercased, so the match ignores case.
            fullLocalPath = fullLocalPath.ToLower();
            var errorItemLocalPath = errorItem.LocalPath != null ? errorItem.LocalPath.ToLower() : string.Empty;
            var backSlashCorrectedPath = $"{fullLocalPath}{Path.DirectorySeparatorChar}"; // "a/b/c" -> "a/b/c/"

            // Example with '\' as separator: "C:\Sync\Docs" matches an error at
            // "c:\sync\docs\a.txt" through Contains, but not one at "c:\sync\docs2\a.txt".
            // Contains, rather than StartsWith, also matches the folder path anywhere inside a
            // longer path.
            return errorItemLocalPath.Contains(backSlashCorrectedPath) ||
                   errorItemLocalPath.Equals(fullLocalPath);
        }
    }
}

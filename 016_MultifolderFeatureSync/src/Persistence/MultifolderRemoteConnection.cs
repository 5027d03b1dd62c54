/*
 * Decides whether a multifolder has lost its link to its remote folder, and removes a multifolder
 * from local sync. IsDisconnected reads the remote folder's id and compares it with the local root
 * pid held in that multifolder's own sync data store. When the two differ, a remote lookup of the
 * stored root's parent decides between a pid rebuild and a folder recreated remotely. A pid
 * rebuild is recorded on the session, so later checks in the same session return early. Web errors
 * and other failures map to fixed answers.
 */
using Common.Enumerations;
using Common.Logging;
using Core.API;
using Core.IPC;
using Core.Services;
using Core.Sync;
using MultifolderFeature.Common.Model;
using MultifolderFeature.Sync.Sync;
using Sync.IPC;
using Sync.Persistence;
using Sync.Synchronization.SyncEngine;
using Sync.SyncEngine;
using System;
using System.Net;
using System.Threading.Tasks;

namespace MultifolderFeature.Sync.Persistence;

public class MultifolderRemoteConnection : IMultifolderRemoteConnection
{
    private readonly ILogger _logger;
    private readonly ISyncDirInfoProvider _dirInfoProvider;
    private readonly IWebExceptionAnalyzer _webExceptionAnalyzer;
    private readonly ISyncDataStoreProvider _syncDataStoreProvider;
    private readonly IMultiSyncFolderWatcher _multiSyncFolderWatcher;
    private readonly ISyncToAppCommunicator _syncToAppCommunicator;
    private readonly ISyncErrorController _syncErrorController;
    private readonly IMultifolderMarkerRequest _multifolderMarkerRequest;
    private readonly global::Sync.Services.SyncWorkerService.IAliasChangedRequest _aliasChangedRequest;

    public MultifolderRemoteConnection(ISyncDataStoreProvider syncDataStoreProvider,
                                       IMultiSyncFolderWatcher multiSyncFolderWatcher,
                                       ISyncToAppCommunicator syncToAppCommunicator,
                                       ISyncDirInfoProvider dirInfoProvider,
                                       IWebExceptionAnalyzer webExceptionAnalyzer,
                                       ISyncErrorController syncErrorController,
                                       ILogger logger,
                                       IMultifolderMarkerRequest multifolderMarkerRequest,
                                       global::Sync.Services.SyncWorkerService.IAliasChangedRequest aliasChangedRequest)
    {
        _syncDataStoreProvider = syncDataStoreProvider;
        _multiSyncFolderWatcher = multiSyncFolderWatcher;
        _syncToAppCommunicator = syncToAppCommunicator;
        _dirInfoProvider = dirInfoProvider;
        _webExceptionAnalyzer = webExceptionAnalyzer;
        _syncErrorController = syncErrorController;
        _logger = logger;
        _multifolderMarkerRequest = multifolderMarkerRequest;
        _aliasChangedRequest = aliasChangedRequest;
    }

    /// <summary>
    /// Returns true only when the remote folder is gone with no alias change, or when its id
    /// differs from the stored local pid and the stored root's parent still resolves remotely. All
    /// other paths return false.
    /// </summary>
    public async Task<bool> IsDisconnected(IMultifolder multifolder, ISyncSession syncSession)
    {
        // Once a session is flagged for pid rebuild, every later check in that session skips the
        // remote lookup and reports connected.
        if (syncSession.PidRebuild)
        {
            return false;
        }
        
        try
        {
            _logger.Info("find multifolder remotely: " + multifolder.RemotePath);
            
            // The remote lookup runs before the app-start check, so a missing (404) or forbidden
            // (403) root is still handled during the first sync.
            var cloudRoot = await _dirInfoProvider.GetDirInfoByPath(multifolder.RemotePath, false);
            
            var remotePid = cloudRoot.Id;

            // An uninitialized store has no local pid to compare yet, so the folder counts as
            // connected.
            if (IsSyncOnAppStart())
            {
                return false;
            }

            // The local pid is read from the multifolder's own store, chosen by LocalMemberLuid.
            var localPid = _syncDataStoreProvider
                           .GetSyncDataStoreContainer()
                           .ExecuteOnMultifolderStore(multifolder.LocalMemberLuid,
                                                   sds => sds.GetLocalRoot().Pid);

            // Matching ids, for example remote "A" and local "A", mean an ordinary sync.
            if (IsRegularSync(remotePid, localPid))
            {
                return false;
            }

            // The ids differ. If the old root's parent still resolves remotely, the folder was
            // replaced, so it is reported as disconnected.
            if (!await IsPidRebuild(localPid))
            {
                _logger.Info("multifolder was recreated remotely");
                return true;
            }

            // The parent is gone, so the differing id is treated as a pid rebuild rather than a
            // disconnect.
            syncSession.PidRebuild = true;
            return false;
        }
        catch (WebException ex) when (_webExceptionAnalyzer.IsNotFound404(ex))
        {
            _logger.Info("Directory remotely missing: " + multifolder.RemotePath);
            // A missing remote root counts as disconnected unless the alias-changed request
            // reports true.
            var isAliased = await _aliasChangedRequest.Execute();
            _logger.Info($"Alias changed: {isAliased}");
            return !isAliased;
        }
        catch (WebException ex) when (_webExceptionAnalyzer.IsForbidden403(ex))
        {
            // The forbidden root is recorded as a RootDeleted error for this multifolder, but the
            // folder is not reported as disconnected.
            _syncErrorController.AddByMultifolder(OperationExecutionError.RootDeleted, multifolder);
            return false;
        }
        catch (System.Exception ex)
        {
            // Any other failure, including one from the store lookups, is logged and treated as
            // connected.
            _logger.Error(msg: "Folder exists remotely. But: " + ex.Message, ex: ex);
            return false;
        }
    }

    /// <summary>
    /// The multifolder's member graph is reloaded into the sync data store first. Its watcher is
    /// then stopped and the app lock released, and its store is dropped from the container last.
    /// </summary>
    public void Remove(IMultifolder multifolder)
    {
        LoadSdsForMultifolderRemoval(multifolder);

        _multiSyncFolderWatcher.StopSingle(multifolder.LocalPath);
        _syncToAppCommunicator.UnlockSingleMultifolder(multifolder.LocalPath);

        _syncDataStoreProvider.GetSyncDataStoreContainer().RemoveMultifolderSds(multifolder.LocalMemberLuid);
    }

    public async Task MarkAsMultifolder(string apiPath)
    {
        await _multifolderMarkerRequest.Mark(apiPath);
    }

    public async Task UnmarkAsMultifolder(string apiPath)
    {
        await _multifolderMarkerRequest.Unmark(apiPath);
    }
    
    /// <summary>
    /// Builds root data marked as a multifolder from the folder's luid and its remote and local
    /// paths, and hands it to the store to reload the member graph.
    /// </summary>
    private void LoadSdsForMultifolderRemoval(IMultifolder multifolder)
    {
        var syncRunRootData = new SyncRunRootData
        {
            IsMultifolder = true,
            Luid = multifolder.LocalMemberLuid,
            ApiRootPath = multifolder.RemotePath,
            LocalRootPath = multifolder.LocalPath
        };

        _syncDataStoreProvider.GetSyncDataStore().ReloadMemberGraph(syncRunRootData);
    }

    private bool IsSyncOnAppStart()
    {
        return !_syncDataStoreProvider.GetSyncDataStore().IsInitialized();
    }

    /// <summary>
    /// string.Equals here is an ordinal comparison, and two null ids count as equal.
    /// </summary>
    private static bool IsRegularSync(string remotePid, string localPid)
    {
        return string.Equals(remotePid, localPid);
    }

    /// <summary>
    /// Returns true only when looking up the parent of the stored root pid gives a 404. Other web
    /// errors propagate to the handlers in IsDisconnected.
    /// </summary>
    private async Task<bool> IsPidRebuild(string aliasPid)
    {
        var parentPid = _syncDataStoreProvider.GetSyncDataStore().FindCloudByPid(aliasPid).ParentPid;

        try
        {
            await _dirInfoProvider.GetDirInfoByPid(parentPid, false);
        }
        catch (WebException ex) when (_webExceptionAnalyzer.IsNotFound404(ex))
        {
            return true;
        }

        return false;
    }
}

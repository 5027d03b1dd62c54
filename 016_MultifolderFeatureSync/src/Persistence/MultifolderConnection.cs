/*
 * Reconciles every stored multifolder with its API folder and its local folder.
 * InitializeMultifolder creates a sync data store for each multifolder from its API root and
 * registers it as a checked subscription. Ensure runs once per sync session. For each multifolder
 * it first checks the local side, then the remote side, and it either disconnects the multifolder
 * or marks its remote path as a multifolder again. Multifolders disconnected during Ensure are
 * collected and reported to the app in one message after the loop.
 */
using AutoMapper;
using Common.DB.Models;
using Common.DB.Models.BaseModels;
using Common.Logging;
using Core.API;
using Core.IPC;
using Core.Services;
using MultifolderFeature.Common.DataAccess;
using MultifolderFeature.Common.Model;
using Sync.IPC;
using Sync.Synchronization.SyncEngine;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;

namespace MultifolderFeature.Sync.Persistence
{
    /// <summary>
    /// Combines the local and remote connection checks and reports removed multifolders through the
    /// sync-to-app communicator.
    /// </summary>
    public class MultifolderConnection : IMultifolderConnection
    {
        private readonly ILogger _logger;
        private readonly IMapper _mapper;
        private readonly IMultifolderReadonlyDataAccessFactory _multifolderDataAccess;
        private readonly ISyncDirInfoProvider _dirInfoProvider;
        private readonly IWebExceptionAnalyzer _webExceptionAnalyzer;
        private readonly ISyncDataStoreProvider _syncDataStoreProvider;
        private readonly IMultifolderSubscriptionContext _multifolderSubscriptionContext;
        private readonly ISyncToAppCommunicator _syncToAppCommunicator;
        private readonly IMultifolderRemoteConnection _multifolderRemoteConnection;
        private readonly IMultifolderLocalConnection _multifolderLocalConnection;
        private readonly IInternetConnectionService _internetConnectionService;

        public MultifolderConnection(ILogger logger, IMapper mapper, IMultifolderReadonlyDataAccessFactory multifolderDataAccess, ISyncDirInfoProvider dirInfoProvider, IWebExceptionAnalyzer webExceptionAnalyzer, ISyncDataStoreProvider syncDataStoreProvider, ISyncToAppCommunicator syncToAppCommunicator, IMultifolderSubscriptionContext multifolderSubscriptionContext, IMultifolderLocalConnection multifolderLocalConnection, IMultifolderRemoteConnection multifolderRemoteConnection, IInternetConnectionService internetConnectionService)
        {
            _logger = logger;
            _mapper = mapper;
            _multifolderDataAccess = multifolderDataAccess;
            _dirInfoProvider = dirInfoProvider;
            _webExceptionAnalyzer = webExceptionAnalyzer;
            _syncDataStoreProvider = syncDataStoreProvider;
            _syncToAppCommunicator = syncToAppCommunicator;
            _multifolderSubscriptionContext = multifolderSubscriptionContext;
            _multifolderLocalConnection = multifolderLocalConnection;
            _multifolderRemoteConnection = multifolderRemoteConnection;
            _internetConnectionService = internetConnectionService;
        }

        public async Task InitializeMultifolder()
        {
            // The multifolder list is read once, before any store is created.
            var multifolders = _multifolderDataAccess.AllMultifolders().Execute();

            foreach (var multifolder in multifolders)
            {
                try
                {
                    // A 404 from this call is handled per multifolder below. Any other
                    // WebException leaves the method and skips the multifolders after it.
                    var response =
                        await _dirInfoProvider.GetDirInfoByPath(multifolder.RemotePath, false);
                    var rootFromApi = _mapper.Map<ApiMember>(response);

                    //make sure to sync everything on first sync run. 
                    rootFromApi.Chash = null;
 
                    // The store is keyed by the multifolder's LocalMemberLuid and seeded with the
                    // API root, whose Chash was just cleared. The local member it returns is what
                    // gets subscribed.
                    var localMember = _syncDataStoreProvider.GetSyncDataStoreContainer()
                        .InitializeSds(multifolder.LocalMemberLuid, rootFromApi);

                    _multifolderSubscriptionContext.InsertCheckedSubscriptionFor(localMember);
                }
                catch (WebException e) when (_webExceptionAnalyzer.IsNotFound404(e))
                {
                    // On a 404 only the app is told to remove the folder. No store is created or
                    // subscribed for it.
                    _logger.Info("Removing multifolder " + multifolder.LocalPath  + ": Couldn't find multifolder on API during resync.");
                    _syncToAppCommunicator.RemoveSingleMultifolder(multifolder.LocalPath);
                }
            }
        }

        /// <summary>
        /// Each multifolder ends in exactly one of three outcomes: removed locally and unmarked
        /// remotely, removed remotely, or marked again as a multifolder.
        /// </summary>
        public async Task Ensure(ISyncSession syncSession)
        {
            // Removals are gathered here so the app gets a single notification at the end instead
            // of one per folder.
            var missingMultifoldersToNotifyApp = new List<IMultifolder>();
            var multifolders = _multifolderDataAccess.AllMultifolders().Execute();
            foreach (var multifolder in multifolders)
            {
                // The API availability check runs only when the local folder looks disconnected.
                // When the folder is missing locally but the API can't be reached, control falls
                // through to the remote check instead of removing the folder.
                if (_multifolderLocalConnection.IsDisconnected(multifolder) && await _internetConnectionService.IsApiAvailableDefaultProxy())
                {
                    _logger.Info("Multifolder " + multifolder.LocalPath +
                                 " is not found locally. Disconnecting.");
                    // The local state is removed first, the folder is queued for the app, and the
                    // remote mark is cleared last.
                    _multifolderLocalConnection.Remove(multifolder);
                    missingMultifoldersToNotifyApp.Add(multifolder);
                    await _multifolderRemoteConnection.UnmarkAsMultifolder(multifolder.RemotePath);
                }
                else if (await _multifolderRemoteConnection.IsDisconnected(multifolder, syncSession))
                {
                    _logger.Info("Multifolder " + multifolder.LocalPath +
                                 " is not connected to API. Disconnecting.");
                    _multifolderRemoteConnection.Remove(multifolder);
                    missingMultifoldersToNotifyApp.Add(multifolder);
                }
                else
                {
                    // A multifolder connected on both sides is marked again on every Ensure run.
                    await _multifolderRemoteConnection.MarkAsMultifolder(multifolder.RemotePath);
                }
            }

            // Two or more removals go out as one batch message, one removal uses the single-folder
            // message, and zero removals send nothing.
            if (missingMultifoldersToNotifyApp.Count > 1)
            {
                _syncToAppCommunicator.RemoveMultipleMultifolder(missingMultifoldersToNotifyApp.Select(m=>m.LocalPath).ToList());
            }
            else if (missingMultifoldersToNotifyApp.Count == 1)
            {
                _syncToAppCommunicator.RemoveSingleMultifolder(missingMultifoldersToNotifyApp.First().LocalPath);
            }
        }
    }
}

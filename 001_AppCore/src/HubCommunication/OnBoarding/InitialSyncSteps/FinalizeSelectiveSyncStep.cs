/*
 * Last step of a successful setup. It applies the user's selective-sync choice, finishes the
 * initial sync and releases the tree view snapshot taken at the start.
 */
using App.Core.HubCommunication.Synchronization;
using App.Core.SelectiveSync;
using App.Core.Services;
using Common.Logging;
using Core.MultifolderInterfaces;
using System;
using System.Threading.Tasks;

namespace App.Core.HubCommunication.OnBoarding.InitialSyncSteps
{
    public class FinalizeSelectiveSyncStep(
        IInitialSyncHandler initialSyncHandler,
        ISession session,
        ITreeViewCache treeViewCache,
        ISelectiveSyncStatusHelper selectiveSyncStatusHelper,
        IMultifolderFeatureContext multifolderFeatureContext,
        ILogger logger) : IInitialSyncStep
    {
        private readonly IInitialSyncHandler _initialSyncHandler = initialSyncHandler;
        private readonly ISession _session = session;
        private readonly ITreeViewCache _treeViewCache = treeViewCache;
        private readonly ISelectiveSyncStatusHelper _selectiveSyncStatusHelper = selectiveSyncStatusHelper;
        private readonly IMultifolderFeatureContext _multifolderFeatureContext = multifolderFeatureContext;
        private readonly ILogger _logger = logger;

        public async Task Execute(InitialSyncContext context)
        {
            _logger.Info("Try set subscriptions on selective sync finalization, with request on sync");
            // Runs outside the try block. An exception here propagates to the caller, and the
            // saved cache is not dropped.
            _selectiveSyncStatusHelper.SetSelectiveSyncStateWithSubscriptions(context.IsSelectiveSyncActive, context.FinalSelectiveSyncNodes);
            _logger.Info("Set subscriptions on selective sync finalization");

            try
            {
                // Multifolders are initialized only when at least one exists, and before
                // FinishInitialSync is called.
                if (_multifolderFeatureContext.HasAnyMultifolder())
                {
                    _multifolderFeatureContext.InitializeMultifolder();
                }

                _initialSyncHandler.FinishInitialSync();
            }
            catch (Exception ex)
            {
                // A failure in multifolder initialization or in finishing the sync is handed to
                // the session rather than rethrown, so execution still continues to the cache drop
                // below.
                await _session.HandleException(ex);
            }

            // Discards the snapshot that CommonValidateSyncFolderStep would otherwise restore
            // from, since setup has gone past validation.
            _treeViewCache.DropSavedCache();
        }
    }
}

/*
 * Answers the shell's question of which single overlay icon a path should show: failed, to-sync or
 * in-sync. Each query runs the same ranking and returns true only when its own priority is the one
 * chosen, so at most one query is true for a path. Exceptions are logged and treated as "don't
 * show". It also reports whether a path belongs to an encrypted element, looked up by its luid.
 */
using System;
using Common.Enumerations;
using Common.Logging;
using Core.Services;
using Sync.Persistence;
using Sync.Synchronization;

namespace Sync.Services
{
    public class OverlayIconStatusAnalyzer : IOverlayIconStatusAnalyzer
    {
        private readonly ILogger _logger;
        private readonly ILuidFactory _luidFactory;
        private readonly IMembersToSyncHandler _membersToSyncHandler;
        private readonly IOverlayIconPathValidation _overlayIconPathValidation;
        private readonly ISyncDataStore _syncDataStore;

        public OverlayIconStatusAnalyzer(ILogger logger, ILuidFactory luidFactory,
            IMembersToSyncHandler membersToSyncHandler, ISyncDataStore syncDataStore,
            IOverlayIconPathValidation overlayIconPathValidation)
        {
            _logger = logger;
            _luidFactory = luidFactory;
            _membersToSyncHandler = membersToSyncHandler;
            _syncDataStore = syncDataStore;
            _overlayIconPathValidation = overlayIconPathValidation;
        }

        public bool ShouldShowInSyncIcon(string fullPath)
        {
            try
            {
                return CheckIncludingPriority(fullPath, OverlayIconPriorites.InSync);
            }
            catch (Exception e)
            {
                // When the check throws, it is logged as a warning and the method falls through to
                // false, so no icon is shown.
                _logger.Warn("Failed to check CanShowInSyncIcon for {0}", fullPath, e);
            }

            return false;
        }

        public bool ShouldShowToSyncIcon(string fullPath)
        {
            try
            {
                return CheckIncludingPriority(fullPath, OverlayIconPriorites.ToSync);
            }
            catch (Exception e)
            {
                _logger.Warn("Failed to check ShouldShowToSyncIcon for {0}", fullPath, e);
            }

            return false;
        }

        public bool ShouldShowFailedIcon(string fullPath)
        {
            try
            {
                return CheckIncludingPriority(fullPath, OverlayIconPriorites.Failed);
            }
            catch (Exception e)
            {
                _logger.Warn("Failed to check CanShowFailedIcon for {0}", fullPath, e);
            }

            return false;
        }

        public bool IsCryptElement(string path)
        {
            var luid = _luidFactory.SafeGetLuidByPath(path);

            // Without a luid the path cannot be linked to any member, so it is not treated as
            // encrypted.
            if (string.IsNullOrEmpty(luid))
            {
                return false;
            }

            // Crypt members that are still waiting to sync are matched first. Only after that is
            // the persisted data store asked about the path.
            if (_membersToSyncHandler.ContainsCryptMemberByLuid(luid))
            {
                return true;
            }

            return _syncDataStore.IsCryptPath(luid, path);
        }

        private bool CheckIncludingPriority(string fullPath, OverlayIconPriorites priority)
        {
            if (!_overlayIconPathValidation.ShouldShowOverlayIcon(fullPath))
            {
                return false;
            }

            // Precedence is failed, then to-sync, then in-sync. A file that has a sync error and
            // is also queued gives true only for the Failed query; ToSync and InSync both return
            // false.
            if (_overlayIconPathValidation.SyncErrorForFileExists(fullPath))
            {
                return priority == OverlayIconPriorites.Failed;
            }

            if (_overlayIconPathValidation.IsToSync(fullPath))
            {
                return priority == OverlayIconPriorites.ToSync;
            }

            return priority == OverlayIconPriorites.InSync;
        }
    }
}

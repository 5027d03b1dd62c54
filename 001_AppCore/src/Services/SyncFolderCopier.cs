/*
 * Copies the sync folder to a new location and keeps the sync side's entry ids linked to the new
 * copies. During the copy, each file and folder copy event maps the sync data store id of the old
 * path's luid to the luid of the new path. After a successful copy the map is sent to the sync
 * side, the handlers are detached and the old folder is deleted; a failed copy detaches the
 * handlers and returns its state without deleting anything.
 */
using System;
using System.Collections.Generic;
using App.Core.IPC;
using Common.Enumerations;
using Common.Logging;
using Core.IPC;
using Core.Services;

namespace App.Core.Services
{
    public class SyncFolderCopier : ISyncFolderCopier
    {
        /// <summary>
        /// Key is the id the sync side returned for an old luid; value is the luid read for the new
        /// path.
        /// </summary>
        private readonly Dictionary<long, string> _idToNewLuid = new ();
        private readonly IIoService _ioService;
        private readonly ILuidFactory _luidFactory;
        private readonly IAppToSyncCommunicator _appToSyncCommunicator;
        private readonly ILogger _logger;

        public SyncFolderCopier(IIoService ioService, ILuidFactory luidFactory,
            IAppToSyncCommunicator appToSyncCommunicator, ILogger logger)
        {
            _ioService = ioService;
            _luidFactory = luidFactory;
            _appToSyncCommunicator = appToSyncCommunicator;
            _logger = logger;
        }

        public SyncFolderMoveState CopySyncFolderToDifferentDrive(string oldPath, string newPath)
        {
            StartListeningToCopyEvents();

            var copyResult = CopyEntries(oldPath, newPath);
            if (copyResult != SyncFolderMoveState.Success)
            {
                StopListeningToCopyEvents();
                return copyResult;
            }

            // The luid map is sent before the old folder is deleted.
            UpdateLuidsAfterCopy();
            StopListeningToCopyEvents();

            return DeleteOldFolder(oldPath);
        }

        private void UpdateLuidsAfterCopy()
        {
            _appToSyncCommunicator.UpdateLuidsAfterCopy(_idToNewLuid);
        }

        private void StopListeningToCopyEvents()
        {
            _ioService.FolderCopiedEvent -= IoServiceOnFolderCopiedEvent;
            _ioService.FileCopiedEvent -= IoServiceOnFileCopiedEvent;
        }

        /// <summary>
        /// Attached only for the span of CopySyncFolderToDifferentDrive; both of its return paths
        /// detach these two handlers.
        /// </summary>
        private void StartListeningToCopyEvents()
        {
            _ioService.FolderCopiedEvent += IoServiceOnFolderCopiedEvent;
            _ioService.FileCopiedEvent += IoServiceOnFileCopiedEvent;
        }

        private SyncFolderMoveState DeleteOldFolder(string oldPath)
        {
            try
            {
                // A failed delete is reported as FailedToDeleteOldFolder, which the caller still
                // treats as a completed move.
                _ioService.DeleteFolder(oldPath);
                return SyncFolderMoveState.Success;
            }
            catch (Exception)
            {
                _logger.Warn("delete old sync folder failed after syncfolder move ");
                return SyncFolderMoveState.FailedToDeleteOldFolder;
            }
        }

        private void IoServiceOnFileCopiedEvent(object sender, global::Core.Services.FileCopiedEventArgs e)
        {
            MapIdToNewLuidFor(e.OldPath, e.NewPath);
        }

        private void IoServiceOnFolderCopiedEvent(object sender, global::Core.Services.FolderCopiedEventArgs e)
        {
            MapIdToNewLuidFor(e.OldPath, e.NewPath);
        }

        /// <summary>
        /// Luids are read for both paths; a pair is recorded only when the sync side finds an id
        /// for the old luid, so entries it does not know are left out.
        /// </summary>
        private void MapIdToNewLuidFor(string oldPath, string newPath)
        {
            var oldLuid = _luidFactory.GetLuidByPath(oldPath);
            var newLuid = _luidFactory.GetLuidByPath(newPath);
            _logger.Info($"MapIdToNewLuidFor {oldPath}:{oldLuid} to {newPath}{newLuid}");
            SyncDataStoreIdRequestResponse responseSyncDataStoreId = _appToSyncCommunicator.FindLocalMemberIdByLuid(oldLuid);
            if (responseSyncDataStoreId.Succeeded)
            {
                _idToNewLuid.Add(responseSyncDataStoreId.Id, newLuid);
            }
        }

        /// <summary>
        /// CopyFolder returning true gives Success and false gives FailedToCopyOldFolder;
        /// UnauthorizedAccessException gives FolderNotWritable, and any other exception is logged
        /// and gives WarningNoHardDriveDetected.
        /// </summary>
        private SyncFolderMoveState CopyEntries(string oldSyncFolderPath, string newSyncFolderPath)
        {
            try
            {
                return _ioService.CopyFolder(oldSyncFolderPath, newSyncFolderPath)
                    ? SyncFolderMoveState.Success
                    : SyncFolderMoveState.FailedToCopyOldFolder;
            }
            catch (UnauthorizedAccessException)
            {
                return SyncFolderMoveState.FolderNotWritable;
            }
            catch(Exception exception)
            {
                _logger.Error("Failed to copy data folder from {0} to {1}", oldSyncFolderPath, newSyncFolderPath, null);
                _logger.Error(exception.Message, exception);
                return SyncFolderMoveState.WarningNoHardDriveDetected;
            }
        }
    }
}

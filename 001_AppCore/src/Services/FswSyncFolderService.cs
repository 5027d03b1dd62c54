/*
 * Checks, validates and moves the user's sync folder. At session start the current user's path is
 * tested in turn for emptiness, existence and write access. A move is first screened for an
 * unchanged path, for free space when the drive changes, and for nesting. It is then passed to a
 * shared step that runs the injected ISyncFolderValidator and stores the chosen path, or an empty
 * one on failure, through the user database service. Move performs a single directory move and
 * turns exceptions into move states. SyncFolderValidateResult carries the state, the chosen path
 * and a formatted space requirement back to callers.
 */
using System;
using System.IO;
using App.Core.Utils.HardDriveManager;
using Common;
using Common.Adapter;
using Common.Converters;
using Common.DB.Models;
using Common.Enumerations;
using Common.Enumerations.Helper;
using Common.Logging;
using Common.Services.AppService;
using Common.Services.OperationSystemService;
using Common.UserManagement;
using Core.Crypt;
using Core.DB;
using Core.Services;

namespace App.Core.Services
{
    public class FswSyncFolderService : ISyncFolderService
    {
        /// <summary>
        /// Logger and IoService are protected so derived services can use them, as
        /// TryDeleteOldFolder does.
        /// </summary>
        protected readonly ILogger Logger;
        private readonly ISafeIoService _safeIoService;
        protected readonly IIoService IoService;
        private readonly IUserCache _userCache;
        private readonly IPathComparisonService _pathComparisonService;
        private readonly IUserFromDatabaseService _userFromDatabaseService;
        private readonly IHardDriveManager _hardDriveManager;
        private readonly ISyncFolderValidator _syncFolderValidator;
        private readonly IByteConverter _byteConverter;
        private readonly IDirectory _directory;

        public FswSyncFolderService(ILogger logger,
            ISafeIoService safeIoService, IIoService ioService,
            IUserCache userCache, IPathComparisonService pathComparisonService,
            IUserFromDatabaseService userFromDatabaseService,
            IHardDriveManager hardDriveManager,
            ISyncFolderValidator syncFolderValidator,
            IByteConverter byteConverter, IDirectory directory)
        {
            Logger = logger;
            _safeIoService = safeIoService;
            IoService = ioService;
            _userCache = userCache;
            _pathComparisonService = pathComparisonService;
            _userFromDatabaseService = userFromDatabaseService;
            _hardDriveManager = hardDriveManager;
            _syncFolderValidator = syncFolderValidator;
            _byteConverter = byteConverter;
            _directory = directory;
        }

        /// <summary>
        /// Checks run in order and the first failure wins, so a missing folder reports NotFound
        /// and is never probed for write access; an empty or null path reports InvalidPath.
        /// </summary>
        public SyncFolderState ValidateSyncFolderOnInitializeSession()
        {
            var syncFolderPath = _userCache.GetCurrentUser().SyncFolderPath;

            if (string.IsNullOrEmpty(syncFolderPath))
            {
                return SyncFolderState.InvalidPath;
            }

            if (!SyncFolderExists(syncFolderPath))
            {
                return SyncFolderState.NotFound;
            }

            if (!SyncFolderIsWritable(syncFolderPath))
            {
                return SyncFolderState.NotWritable;
            }

            return SyncFolderState.Valid;
        }

        /// <summary>
        /// Only a single directory move is attempted here; any failure other than a missing source
        /// is reported as Failure with the exception message, and the caller decides
        /// what to do next.
        /// </summary>
        public TeamfolderChangeResult Move(string oldSyncFolderPath, string newSyncFolderPath)
        {
            try
            {
                // DirectoryNotFoundException is caught before the general Exception because C#
                // requires the more specific handler to come first.
                _directory.Move(oldSyncFolderPath, newSyncFolderPath);
                return new TeamfolderChangeResult {SyncFolderMoveState = SyncFolderMoveState.Success};
            }
            catch (DirectoryNotFoundException ex)
            {
                Logger.Error("{0} doesn't exist any more!", oldSyncFolderPath);
                return new TeamfolderChangeResult {SyncFolderMoveState = SyncFolderMoveState.OldDirectoryNotFound, ErrorMessage = ex.Message};
            }
            catch (Exception ex)
            {
                Logger.Warn("Could not move data folder, trying to copy..");
                return new TeamfolderChangeResult {SyncFolderMoveState = SyncFolderMoveState.Failure, ErrorMessage = ex.Message};
            }
        }

        public SyncFolderValidateResult ValidateSyncFolderMove(string oldFolderPath, string newSelectedPath)
        {
            var result = new SyncFolderValidateResult();

            // string.Equals is ordinal and case-sensitive, so paths differing only in letter case
            // go on to the full validation.
            if (oldFolderPath.Equals(newSelectedPath))
            {
                result.SelectedPath = oldFolderPath;
                result.State = SyncFolderValidateState.Ok;
                return result;
            }

            // Free space is compared only for a different drive, using the size of the current
            // user's sync folder. Example: a 12 GB folder and 8 GB free on the new drive gives
            // NotEnoughSpace, with the formatted 12 GB, and keeps the old path.
            if (!_pathComparisonService.IsSameHardDrive(newSelectedPath, _userCache.GetCurrentUser().SyncFolderPath))
            {
                var requiredDiskSpace = _safeIoService.GetFolderSize(_userCache.GetCurrentUser().SyncFolderPath);
                var freeDiskSpace = _hardDriveManager.GetFreeDiskSpace(newSelectedPath);
                if (requiredDiskSpace > freeDiskSpace)
                {
                    result.RequiredDiskSpace = _byteConverter.GetFormattedStringFromBytes(requiredDiskSpace);
                    result.SelectedPath = oldFolderPath;
                    result.State = SyncFolderValidateState.NotEnoughSpace;
                    return result;
                }
            }

            // The nesting check runs after the space check, so a cross-drive target short of space
            // reports NotEnoughSpace first.
            if (_pathComparisonService.IsSubPath(oldFolderPath, newSelectedPath))
            {
                result.SelectedPath = oldFolderPath;
                result.State = SyncFolderValidateState.IsInsideSyncFolder;
                return result;
            }

            // A required size of 0 lets the validator's free-space comparison pass for any
            // non-negative free space, since space for a move was handled above.
            return CommonSyncFolderValidation(newSelectedPath, string.Empty, requiredSizeForRemoteContent: 0);
        }

        public SyncFolderValidateResult ValidateSyncFolderOnInitialSync(string currentSyncFolderPath, long requiredSize)
        {
            // The current path is passed as both target and old path, so on a reinstall the
            // validator treats a non-empty folder that is already selected as the user's own.
            return CommonSyncFolderValidation(currentSyncFolderPath, currentSyncFolderPath, requiredSize);
        }

        private bool SyncFolderIsWritable(string syncFolderPath)
        {
            return _safeIoService.IsFolderWritable(syncFolderPath);
        }

        private bool SyncFolderExists(string syncFolderPath)
        {
            return _safeIoService.DirectoryExists(syncFolderPath);
        }

        /// <summary>
        /// Failures are logged and turned into FailedToDeleteOldFolder instead of being thrown.
        /// </summary>
        protected SyncFolderMoveState TryDeleteOldFolder(string oldSyncFolderPath)
        {
            try
            {
                IoService.DeleteFolder(oldSyncFolderPath);
                return SyncFolderMoveState.Success;
            }
            catch (Exception ex)
            {
                Logger.Error("Failed to delete old data folder (" + oldSyncFolderPath + ")", ex);
                return SyncFolderMoveState.FailedToDeleteOldFolder;
            }
        }

        /// <summary>
        /// A validator exception becomes Failure with an empty path. In that case the stored
        /// sync folder path is not reset.
        /// </summary>
        private SyncFolderValidateResult CommonSyncFolderValidation(string targetFolder, string oldFolderPath, long requiredSizeForRemoteContent)
        {
            SyncFolderValidateResult result;
            try
            {
                result = _syncFolderValidator.ValidateSyncFolder(targetFolder, oldFolderPath, requiredSizeForRemoteContent);
            }
            catch (Exception ex)
            {
                Logger.Error("CatchSyncFolderIsValidFailed: Cannot move syncFolder", ex);
                return new SyncFolderValidateResult
                {
                    State = SyncFolderValidateState.Failure,
                    SelectedPath = string.Empty
                };
            }

            // On failure the target becomes an empty string, which is both stored through
            // ResetExistingSyncFolderPath and returned as SelectedPath; on success the target
            // itself is stored.
            if (!result.IsSuccess)
            {
                Logger.Info("CatchSyncFolderIsValidFailed: Cannot move syncFolder because of {0}", result.State);
                targetFolder = string.Empty;
            }

            _userFromDatabaseService.ResetExistingSyncFolderPath(targetFolder);
            result.SelectedPath = targetFolder;
            return result;
        }
    }

    /// <summary>
    /// Outcome of a sync folder check: the path to keep using, the state and, for space failures,
    /// the formatted required size.
    /// </summary>
    public class SyncFolderValidateResult
    {
        public string SelectedPath { get; set; }

        public SyncFolderValidateState State { get; set; }

        public string RequiredDiskSpace { get; set; }

        /// <summary>
        /// A warning still counts as success, so callers proceed on ValidatedButWarning exactly as
        /// on Ok.
        /// </summary>
        public bool IsSuccess { get { return State.In(SyncFolderValidateState.Ok, SyncFolderValidateState.ValidatedButWarning); } }
    }
}

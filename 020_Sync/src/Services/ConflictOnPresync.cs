/*
 * Decides, before a subscription is applied to a folder, whether an existing local path blocks it.
 * Handled checks the path on disk. A path that exists only under a different letter case is
 * renamed to conflict. A team-folder conflict, a failed rename or an ignored local element ends in
 * FinalizeFailedSubscription. That helper clears the folder's Chash and stores the folder before
 * closing the subscription, so the folder stays marked as changed.
 */
using System.Collections.Generic;
using System.IO;
using Common.DB.Models;
using Common.Enumerations;
using Common.Logging;
using Sync.Persistence;
using Sync.SyncEngine;
using Sync.Synchronization.SyncEngine;

namespace Sync.Services
{
    public class ConflictOnPresync : IConflictOnPresync
    {
        private readonly IMasterConflictSolver _conflictSolver;
        private readonly IFileService _fileService;
        private readonly ILocalPathValidator _localPathValidator;
        private readonly ILogger _logger;
        private readonly IR2LConflictUtils _r2LConflictUtils;
        private readonly ISubscriptionService _subscriptionService;
        private readonly ISyncDataStore _syncDataStore;
        private readonly ISyncErrorController _syncErrorController;

        public ConflictOnPresync(ILogger logger, IFileService fileService, ILocalPathValidator localPathValidator,
            ISyncErrorController syncErrorController, ISyncDataStore syncDataStore, IMasterConflictSolver conflictSolver,
            IR2LConflictUtils r2LConflictUtils, ISubscriptionService subscriptionService)
        {
            _logger = logger;
            _fileService = fileService;
            _localPathValidator = localPathValidator;
            _syncErrorController = syncErrorController;
            _syncDataStore = syncDataStore;
            _conflictSolver = conflictSolver;
            _r2LConflictUtils = r2LConflictUtils;
            _subscriptionService = subscriptionService;
        }

        /// <summary>
        /// Returns true when applying the subscription must stop at this path, and false when the
        /// caller may go on. A path that is missing, or present with matching case and not ignored,
        /// gives false. So does a successful rename to conflict.
        /// </summary>
        public bool Handled(LocalMember currentFolder, string localPath, Subscription subscription)
        {
            // Nothing exists on disk at this path, so nothing can collide with it.
            if (!Directory.Exists(localPath) && !File.Exists(localPath))
            {
                return false;
            }

            // The path exists, as checked above, but not with the same letter case. For example,
            // "docs" is requested while "Docs" is on disk, as judged by ExistsCaseSensitive.
            if (IsLocalConflict(localPath))
            {
                string luid = _fileService.GetLuid(localPath);
                LocalMember conflictedMember = _syncDataStore.FindLocalByLuid(luid);
                // No stored member matches the entry's luid, so the path counts as handled without
                // an error or finalization.
                if (conflictedMember == null)
                {
                    return true;
                }
                try
                {
                    // Team-folder conflicts are not renamed; the subscription is finalized as
                    // failed instead.
                    if (_r2LConflictUtils.IsTeamFolderConflict(conflictedMember))
                    {
                        FinalizeFailedSubscription(currentFolder, subscription, IsPendingSubscription(subscription));
                        return true;
                    }
                    // When the rename succeeds, the method falls through to return false and the
                    // caller continues.
                    _conflictSolver.RenameToConflict(conflictedMember);
                }
                catch (ConflictSolvingException ex)
                {
                    // A failed rename is recorded as a RenameMoveException error against the
                    // conflicting member, and then the subscription is finalized as failed.
                    _logger.Info("Cannot proceed applying subscription: " + ex.Message);
                    _syncErrorController.AddByLocalMember(OperationExecutionError.RenameMoveException, conflictedMember);

                    FinalizeFailedSubscription(currentFolder, subscription, IsPendingSubscription(subscription));
                    return true;
                }
            }
            else if (_r2LConflictUtils.IsIgnoredLocalElement(localPath))
            {
                // The path matches in case but is a locally ignored entry. The error is recorded
                // against the current folder together with the path.
                _logger.Info($"Cannot proceed applying subscription: The path '{localPath}' exists and is an locally ignored element");
                _syncErrorController.AddByLocalMemberAndLocalPath(OperationExecutionError.WindowsNameConflictWithIgnoredLocalFileSystemEntry, currentFolder, localPath);
                FinalizeFailedSubscription(currentFolder, subscription, IsPendingSubscription(subscription));
                return true;
            }

            return false;
        }

        private bool IsLocalConflict(string localPath)
        {
            return !_localPathValidator.ExistsCaseSensitive(localPath);
        }

        private static bool IsPendingSubscription(Subscription subscription)
        {
            // A null subscription is never pending. A subscription is pending while NewSubType
            // differs from SubType.
            return subscription != null && subscription.NewSubType != subscription.SubType;
        }

        private void FinalizeFailedSubscription(LocalMember currentFolder, Subscription subscription, bool isPendingSub)
        {
            // Folders without a Pid are left untouched: no hash reset and no finalization.
            if (currentFolder.Pid == null)
            {
                return;
            }

            InvalidateChash(currentFolder);

            // The subscription is closed with an empty child list, whatever children the folder
            // has.
            _subscriptionService.FinalizeSubscriptionForCurrentFolder(currentFolder, new List<LocalMember>(), subscription, isPendingSub);
        }

        /// <summary>
        ///     Invalidate chash to trigger sync until correct solution of conflict
        /// </summary>
        private void InvalidateChash(LocalMember currentFolder)
        {
            currentFolder.Chash = null;
            _syncDataStore.Update(currentFolder);
        }
    }
}

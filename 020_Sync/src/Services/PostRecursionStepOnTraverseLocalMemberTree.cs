/*
 * Finishes one folder after its subfolders have been traversed. Execute processes the folder's
 * child files (subscription change, validation errors, missing hashes), then rebuilds the folder's
 * Chash from its children. After that it finalizes the folder's subscription, removes the folder
 * locally if it has become unchecked, and stores it. The folder's Chash is left null whenever a
 * child has no Chash or no api name, which keeps the folder marked for another pass. The
 * cancellation token is checked between children and before finalizing.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Common.Adapter;
using Common.DB.Models;
using Common.DB.Models.BaseModels;
using Common.Logging;
using Sync.MultifolderInterfaces;
using Common.Enumerations;
using Common.UserManagement;
using Core.Services;
using Core.Utils;
using Sync.Synchronization;
using Sync.SyncEngine;
using Sync.Persistence;

namespace Sync.Services
{
    public class PostRecursionStepOnTraverseLocalMemberTree : IPostRecursionStepOnTraverseLocalMemberTree
    {
        private readonly IFile _file;
        private readonly IFileSubscriptionChangeService _fileSubscriptionChangeService;
        private readonly IHashSyncService _hashSyncService;
        private readonly ILogger _logger;
        private readonly IMembersToSyncHandler _membersToSyncHandler;
        private readonly IMultifolderFeatureSyncContext _multifolderFeatureSyncContext;
        private readonly ISafeIoService _safeIoService;
        private readonly IShellItemService _shellItemService;
        private readonly ISubscriptionService _subscriptionService;
        private readonly ISyncDataStore _syncDataStore;
        private readonly ISyncErrorController _syncErrorController;
        private readonly IUserCache _userCache;
        private readonly IValidateMemberService _validateMemberService;

        public PostRecursionStepOnTraverseLocalMemberTree(ISubscriptionService subscriptionService,
            IMembersToSyncHandler membersToSyncHandler, ISyncDataStore syncDataStore,
            IValidateMemberService validateMemberService, IShellItemService shellItemService, IFile file,
            ISyncErrorController syncErrorController, ISafeIoService safeIoService,
            IFileSubscriptionChangeService fileSubscriptionChangeService, IHashSyncService hashSyncService, ILogger logger,
            IMultifolderFeatureSyncContext multifolderFeatureSyncContext, IUserCache userCache)
        {
            _subscriptionService = subscriptionService;
            _membersToSyncHandler = membersToSyncHandler;
            _syncDataStore = syncDataStore;
            _validateMemberService = validateMemberService;
            _shellItemService = shellItemService;
            _file = file;
            _syncErrorController = syncErrorController;
            _safeIoService = safeIoService;
            _fileSubscriptionChangeService = fileSubscriptionChangeService;
            _hashSyncService = hashSyncService;
            _logger = logger;
            _multifolderFeatureSyncContext = multifolderFeatureSyncContext;
            _userCache = userCache;
        }

        public void Execute(LocalMember currentFolder, string localPath, string safetyFolderPath,
            PreRecursionResult preRecursionResult, CancellationToken ct)
        {
            /* Hashes have to be updated before subscription is finalized. It is possible that while updating subscription this folder is the
             * target of some missing members from db. If hashes are not fully calculated(for example, if we have unsynced members) it will be recursive again.
             * This can happen only when user increases subscription of parent folder.*/

            if (preRecursionResult.CanBeSynced)
            {
                // Crypt key and overflow files are skipped. Each other file first takes its name
                // and name hashes from the database copy, so the path built next matches the
                // stored name.
                foreach (LocalMember localFile in preRecursionResult.Children.Where(x =>
                    x.IsFile && !x.IsAnyCryptKey() && !x.IsAnyOverflowFile()))
                {
                    ct.ThrowIfCancellationRequested();

                    UpdateLocalMemberMetadataIfItHasBeenRenamed(localFile);
                    string localFilePath = Combine(localPath, localFile.Name);
                    LocalUpdateForFile(currentFolder, localFilePath, safetyFolderPath, localFile);
                }
            }

            // Hashes are rebuilt when the folder can be synced, or when validation failed for a
            // reason other than Unreadable. With only Unreadable errors, or no errors while
            // CanBeSynced is false, the folder's Chash is left as it was.
            if (preRecursionResult.CanBeSynced || HasErrorWhichIsNotUnreadable(preRecursionResult.ValidationMemberResult))
            {
                UpdateHashesForFolder(ct, currentFolder, preRecursionResult.Children);
            }

            ct.ThrowIfCancellationRequested();

            // Folders without a Pid are not finalized.
            if (currentFolder.Pid != null)
            {
                FinalizeSubscriptionForCurrentFolder(currentFolder, preRecursionResult.Children, preRecursionResult.Subscription,
                    IsPendingSubscription(preRecursionResult.Subscription));
            }

            // This runs after finalizing and before the folder is stored, so a Luid cleared here
            // is what gets saved.
            HandleToUncheckedSubscription(currentFolder, localPath);

            _syncDataStore.Update(currentFolder);
        }

        private static bool IsPendingSubscription(Subscription subscription)
        {
            return subscription != null && subscription.NewSubType != subscription.SubType;
        }

        private static bool HasErrorWhichIsNotUnreadable(ValidationMemberResult isSyncable)
        {
            // An empty error list gives false.
            return isSyncable.ValidationErrors.Any(e => e != OperationExecutionError.Unreadable);
        }

        private static string Combine(string localPath, string localFolderName)
        {
            // No separator trimming happens here, so localPath is expected without a trailing
            // separator; LocalUpdateService ensures this for the root.
            return $"{localPath}{Path.DirectorySeparatorChar}{localFolderName}";
        }

        private void HandleToUncheckedSubscription(LocalMember currentFolder, string localPath)
        {
            // Only a non-root folder that still has a Luid and whose SubscriptionType is the
            // default value is removed.
            if (!IsUncheckedMember(currentFolder) || currentFolder.Luid == null || IsRoot(currentFolder))
            {
                return;
            }

            // Database children are removed first, then the folder on disk, then pending work for
            // its Luid. The Luid is cleared last, and Execute stores the folder afterwards.
            _syncDataStore.DeleteChildrenRecursively(currentFolder);
            _safeIoService.DeleteFolder(localPath, true);
            _membersToSyncHandler.RemoveByLuid(currentFolder.Luid);

            currentFolder.Luid = null;
        }

        private static bool IsUncheckedMember(IReadonlyLocalMember currentFolder)
        {
            return currentFolder.SubscriptionType == default;
        }

        private static bool IsRoot(IReadonlyLocalMember currentFolder)
        {
            return currentFolder.ParentId == null;
        }

        private void FinalizeSubscriptionForCurrentFolder(LocalMember currentFolder, List<LocalMember> localChildren, Subscription subscription, bool isPendingSub)
        {
            _subscriptionService.FinalizeSubscriptionForCurrentFolder(currentFolder, localChildren, subscription, isPendingSub);
        }

        /// <summary>
        /// The folder Chash is a running non-overflowing sum of each child's Chash and Mhash,
        /// starting from the empty hash; no children leaves the empty hash. The folder's Mhash and
        /// Nhash are refreshed first, so they are updated even when the Chash ends up null.
        /// </summary>
        public void UpdateHashesForFolder(CancellationToken ct, LocalMember folder, IEnumerable<LocalMember> children)
        {
            folder.Chash = _hashSyncService.GetEmptyHashString();
            UpdateMhashAndNhash(folder);

            IEnumerable<LocalMember> enumerable = children;
            // For the main root, the multifolder roots are counted as extra children.
            if (IsMainRootOrAlias(folder))
            {
                enumerable = _multifolderFeatureSyncContext.AddMultifolderLocalMemberRootsForMainRoot(enumerable);
            }

            foreach (LocalMember localMember in enumerable)
            {
                // One child without a Chash or without an api name makes the whole folder Chash
                // null and stops the loop, so a partial sum is never kept.
                if (localMember.Chash == null || !CanCalculateNhash(localMember))
                {
                    InvalidateChashToTriggerSyncUntilCanCalculateNhash(folder);
                    return;
                }

                ct.ThrowIfCancellationRequested();

                folder.Chash = _hashSyncService.AddHashesWithoutOverflow(folder.Chash,
                    _hashSyncService.AddHashesWithoutOverflow(localMember.Chash, localMember.Mhash)
                );
            }
        }

        private bool IsMainRootOrAlias(IReadonlyBaseMember folder)
        {
            // Outside main sync, no folder is treated as the main root.
            if (!_syncDataStore.IsMainSync)
            {
                return false;
            }

            // If the current user cannot be read, the parentless check below is used instead.
            if (_userCache.TryGetCurrentUser(out InMemoryUser user) && user.IsTeamFolderSyncEnabled)
            {
                // main root has to be alias of main account
                return user.Alias.Equals(folder.Name, System.StringComparison.OrdinalIgnoreCase);
            }
            else
            {
                // main root has to have no parent
                return !folder.HasParent;
            }
        }

        private static bool CanCalculateNhash(IReadonlyLocalMember localMember)
        {
            return !string.IsNullOrEmpty(localMember.ApiName());
        }

        private static void InvalidateChashToTriggerSyncUntilCanCalculateNhash(LocalMember member)
        {
            member.Chash = null;
        }

        private void UpdateMhashAndNhash(LocalMember folder)
        {
            // A folder without a parent keeps its Nhash unchanged; only its Mhash is recomputed.
            if (folder.HasParent)
            {
                folder.Nhash = _hashSyncService.GetNhashString(folder);
            }

            folder.Mhash = _hashSyncService.GetMhash(folder);
        }

        /// <summary>
        ///     Rename file if it has been already renamed in database before object versioning and update metadata in database
        /// </summary>
        /// <param name="localMember"></param>
        private void UpdateLocalMemberMetadataIfItHasBeenRenamed(LocalMember localMember)
        {
            LocalMember localMemberFromDb = _syncDataStore.FindLocalById(localMember.Id);
            // Only Name, EncryptedName, Nhash and Mhash are taken from the database copy. Chash
            // and the other fields of the in-memory child stay as they are.
            if (localMemberFromDb != null && localMemberFromDb.Name != localMember.Name)
            {
                localMember.Name = localMemberFromDb.Name;
                localMember.EncryptedName = localMemberFromDb.EncryptedName;
                localMember.Nhash = localMemberFromDb.Nhash;
                localMember.Mhash = localMemberFromDb.Mhash;
            }
        }

        public void LocalUpdateForFile(IReadonlyLocalMember currentFolder, string localFilePath, string safetyFolderPath, LocalMember localFile)
        {
            // When validation fails, one error per validation error is recorded and hashing is
            // skipped.
            ValidationMemberResult isFileSyncable = _validateMemberService.ValidateCanBeSynced(localFile, localFilePath);

            if (isFileSyncable.IsValid)
            {
                // False from the helper means a subscription change was applied to the file, so
                // open explorer views are refreshed.
                if (!HandleNotChangedSubscriptionForFile(currentFolder, localFilePath, safetyFolderPath, localFile))
                {
                    _shellItemService.RefreshExplorers();
                }
                // Hashes are filled only if the file is present on disk after any subscription
                // change.
                if (_file.Exists(localFilePath))
                {
                    UpdateHashesForFileAndPersistToDb(localFilePath, localFile);
                }
            }
            else
            {
                foreach (OperationExecutionError error in isFileSyncable.ValidationErrors)
                {
                    _syncErrorController.AddByLocalMemberAndLocalPath(error, localFile, localFilePath);
                }
            }
        }

        private bool HandleNotChangedSubscriptionForFile(IReadonlyLocalMember currentFolder, string localFilePath, string safetyFolderPath, LocalMember changedFile)
        {
            // True means no subscription change was applied. This happens when the file has the
            // folder's type, an invalid file name or a too-long path.
            if (changedFile.SubscriptionType == currentFolder.SubscriptionType)
            {
                return true;
            }

            if (!_safeIoService.ValidateFilename(changedFile.Name))
            {
                return true;
            }

            if (!_safeIoService.ValidatePathLength(localFilePath))
            {
                return true;
            }

            // The safety target is the file name under the safety folder, or null when no safety
            // folder is given.
            _fileSubscriptionChangeService.HandleSubscriptionTypeChangeOfFile(changedFile, currentFolder, localFilePath, 
                safetyFolderPath != null ? Path.Combine(safetyFolderPath, changedFile.Name) : null);
            return false;
        }

        /// <summary>
        /// Only blank hashes are computed, and the member is stored only if one of them changed.
        /// Nhash is set before Mhash. A failing Mhash is logged and left blank, so a later call
        /// computes it again, while Chash and Nhash errors propagate.
        /// </summary>
        private void UpdateHashesForFileAndPersistToDb(string filePath, LocalMember localMember)
        {
            bool updated = false;
            if (string.IsNullOrWhiteSpace(localMember.Chash))
            {
                localMember.Chash = _hashSyncService.GetFileChashString(filePath);
                updated = true;
            }
            if (string.IsNullOrWhiteSpace(localMember.Nhash))
            {
                localMember.Nhash = _hashSyncService.GetNhashString(localMember);
                updated = true;
            }
            if (string.IsNullOrWhiteSpace(localMember.Mhash))
            {
                try
                {
                    localMember.Mhash = _hashSyncService.GetMhash(localMember);
                    updated = true;
                }
                catch (System.Exception ex)
                {
                    _logger.Warn("Failed to calculate hashes for {0}", localMember.Name, ex);
                }
            }
            if (updated)
            {
                _syncDataStore.Update(localMember);
            }
        }
    }
}

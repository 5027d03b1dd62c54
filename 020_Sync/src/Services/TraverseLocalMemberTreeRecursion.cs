/*
 * Walks the child folders of one folder and hands each qualifying child to the supplied recursion
 * callback, moving the traversal one level down. Before the decision, each child's name and hash
 * fields are refreshed from the store if the stored name differs. A failure to apply a child's
 * subscription is logged, recorded as an error where relevant, and rolled back to the previous
 * subscription, and the loop goes on with the next sibling. Any other exception stops the loop and
 * propagates.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Common.DB.Models;
using Common.Logging;
using Sync.Exceptions;
using Sync.Persistence;
using Sync.SyncEngine;
using static Common.Enumerations.OperationExecutionError;
using static Common.Enumerations.SubscriptionType;

namespace Sync.Services
{
    public class TraverseLocalMemberTreeRecursion : ITraverseLocalMemberTreeRecursion
    {
        private readonly ILogger _logger;
        private readonly ISubscriptionService _subscriptionService;
        private readonly ISyncDataStore _syncDataStore;
        private readonly ISyncErrorController _syncErrorController;

        public TraverseLocalMemberTreeRecursion(ISyncDataStore syncDataStore,
            ISyncErrorController syncErrorController,
            ISubscriptionService subscriptionService, ILogger logger)
        {
            _syncErrorController = syncErrorController;
            _subscriptionService = subscriptionService;
            _logger = logger;
            _syncDataStore = syncDataStore;
        }

        public void Execute(Action<LocalMember, IReadonlyLocalMember, string, string, bool, CancellationToken>
                recursionMethod, LocalMember currentFolder, string localPath,
            string safetyFolderPath, bool createSafetyFolder, List<LocalMember> subfolder, CancellationToken ct)
        {
            // Every child receives the same safetyFolderPath and createSafetyFolder values that
            // were passed in, since the callback takes them by value.
            foreach (var childFolder in subfolder)
            {
                UpdateLocalMemberMetadataIfItHasBeenRenamed(childFolder);
                if (ChildFolderHasToBeUpdated(childFolder, currentFolder))
                {
                    try
                    {
                        recursionMethod(childFolder, currentFolder, Combine(localPath, childFolder.Name), safetyFolderPath,
                            createSafetyFolder, ct);
                    }
                    catch (ApplyingSubscriptionException)
                    {
                        _logger.Warn(
                            $"Failed to apply subscription {childFolder.SubscriptionType} for {childFolder.Name} ({childFolder.Id}/{childFolder.Pid})");
                        // Mixed folders are not recorded as errors, only other types are. The
                        // previous subscription is restored in both cases.
                        if (SubscriptionChangedByUser(childFolder))
                        {
                            _syncErrorController.AddByLocalMember(ApplySubscriptionError, childFolder);
                        }

                        _subscriptionService.RestorePreviousSubscription(childFolder);
                    }
                }
            }
        }

        private static bool SubscriptionChangedByUser(IReadonlyLocalMember childFolder) =>
            childFolder.SubscriptionType != Mixed;

        /// <summary>
        /// Example: 'C:\Sync' and 'Docs' give 'C:\Sync\Docs' on Windows.
        /// </summary>
        private static string Combine(string localPath, string localFolderName) =>
            $"{localPath}{Path.DirectorySeparatorChar}{localFolderName}";

        private void UpdateLocalMemberMetadataIfItHasBeenRenamed(LocalMember localMember)
        {
            var localMemberFromStore = _syncDataStore.FindLocalById(localMember.Id);

            // Only a differing name triggers the copy; Chash and the subscription are left as
            // loaded.
            if (localMemberFromStore != null && localMemberFromStore.Name != localMember.Name)
            {
                localMember.Name = localMemberFromStore.Name;
                localMember.EncryptedName = localMemberFromStore.EncryptedName;
                localMember.Nhash = localMemberFromStore.Nhash;
                localMember.Mhash = localMemberFromStore.Mhash;
            }
        }

        /// <summary>
        /// Example: under a Checked parent, an Unchecked child is visited even when both hashes are
        /// set. Under a Mixed parent, only an unset Chash or Mhash causes a visit.
        /// </summary>
        private static bool ChildFolderHasToBeUpdated(IReadonlyLocalMember childFolder,
            IReadonlyLocalMember currentFolder) =>
            childFolder.Chash == default || childFolder.Mhash == default ||
            ChildSubscriptionDiffersFromCheckedOrUncheckedParent(childFolder, currentFolder);

        private static bool ChildSubscriptionDiffersFromCheckedOrUncheckedParent(IReadonlyLocalMember childFolder, IReadonlyLocalMember currentFolder) =>
            currentFolder.SubscriptionType != Mixed &&
            childFolder.SubscriptionType != currentFolder.SubscriptionType;
    }
}

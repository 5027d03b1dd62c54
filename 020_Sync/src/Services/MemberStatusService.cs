/*
 * Answers yes/no questions about a member's sync state from its local record, its cloud record and
 * its subscription type. Only the unchecked-member check reads the data store, to load a parent
 * folder. Null local or cloud members are treated as absent, except in
 * FilesIdenticalByContentMetadata, which needs both arguments non-null.
 */
using Common.DB.Models;
using Common.DB.Models.BaseModels;
using Common.Enumerations;
using Sync.Persistence;

namespace Sync.Services
{
    public class MemberStatusService : IMemberStatusService
    {
        private readonly ISyncDataStore _syncDataStore;

        public MemberStatusService(ISyncDataStore syncDataStore)
        {
            _syncDataStore = syncDataStore;
        }

        public bool MemberIsNotDownloaded(LocalMember localMember) => localMember?.Luid == null;
        /// <summary>
        /// True when the member is missing locally, or has no Luid yet and is either a Checked file
        /// or a Checked/Mixed folder. The cloud side must also be neither pending deletion nor
        /// pending download. For example, a Checked file with a null Luid and no pending cloud
        /// state yields true.
        /// </summary>
        public bool MemberShouldBeDownloaded(LocalMember localMember, CloudMember cloudMember) =>
            CheckLuidAndSubType(localMember) && !IsDeletionOrDownloadPending(cloudMember);

        public bool FilesIdenticalByContentMetadata(BaseMember member1, BaseMember member2) => member1.IsFile &&
            member2.IsFile && member1.Chash == member2.Chash && member1.Size == member2.Size;

        public bool IsDeletionPending(CloudMember cloudMember) => cloudMember?.DeletionPending == true;

        private static bool CheckLuidAndSubType(LocalMember localMember)
        {
            // && binds tighter than ||, so this reads as: null member, or (no Luid and a
            // qualifying file or folder subscription).
            return localMember == null ||
                   localMember.Luid == null && (FileHasCheckedSubscription(localMember)
                                                || FolderHasCheckedOrMixedSubscription(localMember));
        }

        private bool IsDeletionOrDownloadPending(CloudMember cloudMember)
        {
            return cloudMember?.DeletionPending == true ||
                   cloudMember?.PendingTransferState == PendingTransferState.Download;
        }

        private static bool FolderHasCheckedOrMixedSubscription(LocalMember localMember) =>
            localMember.IsFolder &&
            (localMember.SubscriptionType == SubscriptionType.Checked ||
             localMember.SubscriptionType == SubscriptionType.Mixed);

        private static bool FileHasCheckedSubscription(LocalMember localMember) =>
            localMember.IsFile && localMember.SubscriptionType == SubscriptionType.Checked;

        public bool IsUncheckedMember(LocalMember localMemberByPid, long? parentLocalMemberId, bool isFolder,
            string localName)
        {
            // Members without a parent local id are never reported as unchecked.
            if (HasNoLocalParent(parentLocalMemberId)) return false;

            if (IsNewMemberOnApi(localMemberByPid))
                return IsNewFolderInUncheckedOrMixedFolder(parentLocalMemberId.Value, isFolder);

            return localMemberByPid.SubscriptionType == SubscriptionType.Unchecked;
        }

        /// <summary>
        /// Files never count here. A new folder counts as unchecked unless its parent record is
        /// Checked, so an Unchecked or Mixed parent yields true.
        /// </summary>
        private bool IsNewFolderInUncheckedOrMixedFolder(long parentId, bool isFolder)
        {
            if (!isFolder)
                return false;

            var parentDatabaseLocalMember = _syncDataStore.FindLocalById(parentId);

            if (parentDatabaseLocalMember.SubscriptionType == SubscriptionType.Checked)
                return false;

            return true;
        }

        private static bool HasNoLocalParent(long? parentLocalMemberId) => !parentLocalMemberId.HasValue;

        private static bool IsNewMemberOnApi(LocalMember localMember) => localMember == null;
    }
}

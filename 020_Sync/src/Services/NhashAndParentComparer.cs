/*
 * Compares Nhash values and parent Pids across the local record, the cloud record and the server's
 * ApiMember. From these it tells whether an item was renamed or moved locally, moved remotely, or
 * already matches. Cloud parents are looked up in the sync data store by ParentPid.
 */
using Common.DB.Models;
using Common.DB.Models.BaseModels;
using Sync.Persistence;

namespace Sync.Services
{
    public class NhashAndParentComparer : INhashAndParentComparer
    {
        private readonly ISyncDataStore _syncDataStore;

        public NhashAndParentComparer(ISyncDataStore syncDataStore)
        {
            _syncDataStore = syncDataStore;
        }

        public bool ChangedLocally(LocalMember localMemberParent, LocalMember localMember, CloudMember cloudMember)
        {
            // Reads as (parent known && parent Pid differs) || Nhash differs || L2R rename/move
            // pending; with a null parent only the last two count.
            var isLocallyChanged = MemberExists(localMemberParent) &&
                                   CloudMemberIsNoChildOfLocalMemberParent(localMemberParent, cloudMember) ||
                                   HaveDifferentNHash(localMember, cloudMember) ||
                                   L2RRenameMovePending(cloudMember);
            return isLocallyChanged;
        }

        public bool ChangedRemotely(ApiMember apiMember, CloudMember cloudMember)
        {
            // A blank ParentPid, or a parent not in the store, gives null and limits the check to
            // Nhash.
            var cloudMemberParent = FindParentCloudMember(cloudMember);

            var changedRemotely = MemberExists(cloudMemberParent) &&
                                  ApiMemberIsNoChildOfCloudMember(cloudMemberParent, apiMember) ||
                                  HaveDifferentNHash(cloudMember, apiMember);
            return changedRemotely;
        }

        public bool RemoteIsSameAsLocal(LocalMember localMemberParent, LocalMember localMember, ApiMember apiMember)
        {
            // Expects a non-null parent; true only when both the remote parent Pid and the local
            // name match the local side.
            return AreParentPidsEqual(localMemberParent, apiMember) && NamesAreEqual(localMember, apiMember);
        }

        private static bool NamesAreEqual(LocalMember localMember, ApiMember apiMember)
        {
            return localMember.Name == apiMember.LocalName;
        }

        private static bool AreParentPidsEqual(LocalMember localMemberParent, ApiMember apiMember)
        {
            return localMemberParent.Pid == apiMember.ParentPid;
        }

        private bool CloudMemberIsNoChildOfLocalMemberParent(LocalMember localMemberParent, CloudMember cloudMember)
        {
            // A difference between the local parent's Pid and the cloud record's parent Pid counts
            // as a local move.
            return localMemberParent.Pid != cloudMember.ParentPid;
        }

        private static bool ApiMemberIsNoChildOfCloudMember(CloudMember cloudMemberParent, ApiMember apiMember)
        {
            return cloudMemberParent.Pid != apiMember.ParentPid;
        }

        private static bool MemberExists(BaseMember memberParent)
        {
            return memberParent != null;
        }


        private CloudMember FindParentCloudMember(CloudMember cloudMember)
        {
            if (!ParentPidIsSet(cloudMember))
                return null;

            return _syncDataStore.FindCloudByPid(cloudMember.ParentPid);
        }

        private static bool ParentPidIsSet(CloudMember cloudMember)
        {
            return !string.IsNullOrWhiteSpace(cloudMember.ParentPid);
        }

        private static bool L2RRenameMovePending(CloudMember cloudMember)
        {
            return cloudMember.L2RRenameMovePending;
        }

        private static bool HaveDifferentNHash(BaseMember firstMember, BaseMember secondMember)
        {
            return firstMember.Nhash != secondMember.Nhash;
        }
    }
}

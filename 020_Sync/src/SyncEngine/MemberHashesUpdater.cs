/*
 * Coordinates hash upkeep for sync members. Local members in modified or pending trees are passed
 * to the hashes invalidator and then written back with UpdateAll. Cloud members marked modified
 * are handed to the cloud hashes calculator, and changed local folders are left to the local
 * update service.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using AutoMapper;
using Common.DB.Models;
using Sync.Services;
using Sync.Persistence;

namespace Sync.SyncEngine
{
    public class MemberHashesUpdater : IMemberHashesUpdater
    {
        private readonly ICloudMemberHashesCalculator _cloudMemberHashesCalculator;
        private readonly ILocalUpdateService _localUpdateService;
        private readonly IMapper _mapper;
        private readonly IMemberHashesInvalidator _memberHashesInvalidator;
        private readonly ISyncDataStore _syncDataStore;

        public MemberHashesUpdater(IMemberHashesInvalidator memberHashesInvalidator,
            ICloudMemberHashesCalculator cloudMemberHashesCalculator,
            ILocalUpdateService localUpdateService,
            ISyncDataStore syncDataStore,
            IMapper mapper)
        {
            _memberHashesInvalidator = memberHashesInvalidator;
            _cloudMemberHashesCalculator = cloudMemberHashesCalculator;
            _localUpdateService = localUpdateService;
            _syncDataStore = syncDataStore;
            _mapper = mapper;
        }

        public void InvalidateLocalMemberTreeForPendingL2RRenameMoves()
        {
            // Members returned by GetL2RPendingLocalMember are invalidated first. When there are
            // none, the method returns without running
            // InvalidateLocalMemberTreeToRootWhereChashIsNull.
            List<LocalMember> l2RPendingLocalMove = _syncDataStore.GetL2RPendingLocalMember();
            if (!l2RPendingLocalMove.Any())
                return;

            _memberHashesInvalidator.InvalidateTreeAfterModify(l2RPendingLocalMove);
            // Saving after the invalidation stores whatever the invalidator changed on these
            // objects.
            _syncDataStore.UpdateAll(l2RPendingLocalMove);

            InvalidateLocalMemberTreeToRootWhereChashIsNull();
        }

        /// <summary>
        /// The cloud members marked modified get their hashes calculated again.
        /// </summary>
        public void UpdateCloudMemberHashes()
        {
            _cloudMemberHashesCalculator.RecalculateCloudMemberHashes(_syncDataStore.GetModifiedCloudMembers());
        }

        public void UpdateLocalMemberHashes(CancellationToken ct)
        {
            // The invalidation runs and is saved before HandleChangedFolders is called. The token
            // ct reaches only the folder handling.
            InvalidateLocalMemberTreeToRootWhereChashIsNull();

            _localUpdateService.HandleChangedFolders(ct);
        }

        public void PrepareChashes()
        {
            _memberHashesInvalidator.InvalidateChashesForMembersWithPendingSubs();
        }

        public void InvalidateLocalMemberTreeToRootWhereChashIsNull()
        {
            List<LocalMember> modifiedTreeBranches = _syncDataStore.GetModifiedTreeBranches();
            List<LocalMember> membersToInvalidate = GetMembersToInvalidate(modifiedTreeBranches);

            _memberHashesInvalidator.InvalidateTreeAfterModify(membersToInvalidate);
            _syncDataStore.UpdateAll(membersToInvalidate);
        }

        private List<LocalMember> GetMembersToInvalidate(List<LocalMember> modifiedTreeBranches)
        {
            // ToList returns a new list holding the same members, so every modified branch is
            // invalidated.
            return modifiedTreeBranches.ToList();
        }
    }
}

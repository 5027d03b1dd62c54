/*
 * Decides how to reconcile a rename or move of one sync pass item from three comparer flags:
 * changed locally, changed remotely, and local already matching remote. Depending on the
 * combination it syncs only metadata, renames locally, renames on the server, or does nothing. The
 * branches are checked in a fixed order, so earlier ones take precedence.
 */
using Common.DB.Models;
using Core.Extensions;
using Sync.Synchronization;
using Sync.SyncTemplates;
using System.Threading.Tasks;

namespace Sync.Services
{
    public class NhashPidService : INhashPidService
    {
        private readonly INhashAndParentComparer _nhashAndParentComparer;
        private readonly IRenameMoveLocallyService _renameMoveLocallyService;
        private readonly IRenameMoveRemotelyService _renameMoveRemotelyService;
        private readonly ISyncStrategyFactory _syncStrategyFactory;

        public NhashPidService(IRenameMoveRemotelyService renameMoveRemotelyService,
            IRenameMoveLocallyService renameMoveLocallyService,
            INhashAndParentComparer nhashAndParentComparer, ISyncStrategyFactory syncStrategyFactory)
        {
            _renameMoveRemotelyService = renameMoveRemotelyService;
            _renameMoveLocallyService = renameMoveLocallyService;
            _nhashAndParentComparer = nhashAndParentComparer;
            _syncStrategyFactory = syncStrategyFactory;
        }

        public async Task<SyncOperationResult> HandleChangedParentPidAndNhash(SyncPassWorkItem item,
            LocalMember localMemberParent)
        {
            var changedLocally = _nhashAndParentComparer.ChangedLocally(localMemberParent, item.LocalMember,
                item.CloudMember);

            var changedRemotely = _nhashAndParentComparer.ChangedRemotely(item.ApiMember, item.CloudMember);
            var locallySameAsRemotely =
                _nhashAndParentComparer.RemoteIsSameAsLocal(localMemberParent, item.LocalMember, item.ApiMember);

            // All three flags true means both sides already agree; the pending local-to-remote
            // flag is cleared and only metadata is synced, unless this is a pending crypt folder
            // move.
            if (ShouldResetL2RRenameMovePendingFlag(changedRemotely, changedLocally, locallySameAsRemotely) &&
                !IsPendingL2RCryptFolderMove(item))
            {
                var strategy = _syncStrategyFactory.GetSyncMetadataStrategy(item.ApiMember);
                item.CloudMember.L2RRenameMovePending = false;
                await strategy.SyncMetadataForR2LRenameMove(item, localMemberParent.Id);
                return new SyncOperationResult();
            }

            // A pending crypt folder move in that state is still pushed to the server.
            if (ShouldResetL2RRenameMovePendingFlag(changedRemotely, changedLocally, locallySameAsRemotely) &&
                IsPendingL2RCryptFolderMove(item))
            {
                return await _renameMoveRemotelyService.RenameMove(item);
            }

            // Reached with any remote change, or with neither a local change nor a match; e.g.
            // remote true, local true, same false renames locally, so the remote side wins.
            if (ShouldRenameLocalDataOnly(changedRemotely, changedLocally, locallySameAsRemotely))
            {
                return await _renameMoveLocallyService.RenameMove(item);
            }

            // A local change that already matches remote needs no action.
            if (MoveSourceAndTargetAreTheSame(changedLocally, locallySameAsRemotely)) return new SyncOperationResult();

            // Remaining local changes go to the server.
            if (RenameOnApiOnly(changedLocally))
            {
                return await _renameMoveRemotelyService.RenameMove(item);
            }

            // Only reached when nothing changed and both sides already match.
            return new SyncOperationResult();
        }

        private static bool RenameOnApiOnly(bool changedLocally)
        {
            return changedLocally;
        }

        private static bool MoveSourceAndTargetAreTheSame(bool changedLocally, bool locallySameAsRemotely)
        {
            return changedLocally && locallySameAsRemotely;
        }

        private static bool ShouldRenameLocalDataOnly(bool changedRemotely, bool changedLocally,
            bool locallySameAsRemotely)
        {
            return changedRemotely || !(changedLocally || locallySameAsRemotely);
        }

        private static bool ShouldResetL2RRenameMovePendingFlag(bool changedRemotely, bool changedLocally,
            bool locallySameAsRemotely)
        {
            return changedRemotely && changedLocally && locallySameAsRemotely;
        }

        private static bool IsPendingL2RCryptFolderMove(SyncPassWorkItem item)
        {
            return item.CloudMember.L2RRenameMovePending
                   && item.CloudMember.IsFolder
                   && item.ApiMember.IsCryptMember();
        }
    }
}

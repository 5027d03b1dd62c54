/*
 * Receives hash-invalidation requests and passes most single-member cases unchanged to
 * IHashInvalidationRules, handling tree-wide and subscription-driven cases itself. After a
 * modification, GetCloudMembersWithOutdatedHashesInTreeAfterModify walks up from the modified
 * cloud members and returns the members reached, without the modified ones.
 * InvalidateTreeAfterModify then clears Chash and Mhash on such a list.
 * InvalidateChashesForMembersWithPendingSubs looks up the local member of each pending syncable
 * subscription, maps it to a LocalMember, clears its Chash and stores the result. Only this last
 * path writes to the data store; every other method only changes the objects it is given.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using AutoMapper;
using Common.DB.Models;
using Common.DB.Models.BaseModels;
using Sync.MemberTraversal;
using Sync.Persistence;
using Sync.Services;

namespace Sync.SyncEngine
{
    public class MemberHashesInvalidator : IMemberHashesInvalidator
    {
        private readonly IMemberCollectorFactory<CloudMember> _cloudMemberCollectorFactory;
        private readonly IMemberWalker<CloudMember> _cloudMemberWalker;
        private readonly IHashInvalidationRules _hashInvalidationRules;
        private readonly IMapper _mapper;
        private readonly ISubscriptionService _subscriptionService;
        private readonly ISyncDataStore _syncDataStore;

        public MemberHashesInvalidator(
            IMemberWalker<CloudMember> cloudMemberWalker,
            IMemberCollectorFactory<CloudMember> cloudMemberCollectorFactory,
            ISyncDataStore syncDataStore,
            IMapper mapper,
            ISubscriptionService subscriptionService,
            IHashInvalidationRules hashInvalidationRules)
        {
            _cloudMemberWalker = cloudMemberWalker;
            _cloudMemberCollectorFactory = cloudMemberCollectorFactory;
            _syncDataStore = syncDataStore;
            _mapper = mapper;
            _subscriptionService = subscriptionService;
            _hashInvalidationRules = hashInvalidationRules;
        }

        public void Renamed(BaseMember changedMember)
        {
            _hashInvalidationRules.Renamed(changedMember);
        }

        public void ChildRenamedOf(BaseMember parentOfChangedMember)
        {
            _hashInvalidationRules.ChildRenamedOf(parentOfChangedMember);
        }

        public void Moved(BaseMember movedMember)
        {
            _hashInvalidationRules.Moved(movedMember);
        }

        public void MtimeChanged(BaseMember changedMember)
        {
            _hashInvalidationRules.MtimeChanged(changedMember);
        }

        public void ChildContentChangedOf(BaseMember parentOfChangedMember)
        {
            _hashInvalidationRules.ChildContentChangedOf(parentOfChangedMember);
        }

        public void Modified(BaseMember changedMember)
        {
            _hashInvalidationRules.Modified(changedMember);
        }

        public void ChildCreatedIn(BaseMember parentOfNewElement)
        {
            _hashInvalidationRules.ChildCreatedIn(parentOfNewElement);
        }

        public void ChildDeletedFrom(BaseMember parentOfDeletedElement)
        {
            _hashInvalidationRules.ChildDeletedFrom(parentOfDeletedElement);
        }

        public void InvalidateBeforeAddingChildren(BaseMember changedElement)
        {
            _hashInvalidationRules.InvalidateBeforeAddingChildren(changedElement);
        }

        public void InvalidateAllHashes(BaseMember member)
        {
            _hashInvalidationRules.InvalidateAllHashes(member);
        }

        public void ResetChashToPreventSyncLoop(BaseMember changedMember)
        {
            _hashInvalidationRules.ResetChashToPreventSyncLoop(changedMember);
        }

        public List<CloudMember> GetCloudMembersWithOutdatedHashesInTreeAfterModify(List<CloudMember> modifiedMembers)
        {
            // A new collector per call keeps members collected by an earlier walk out of this
            // result.
            var idCollector = _cloudMemberCollectorFactory.NewOnEnterMemberCollector();
            // Excluding the starting members means the result holds only the other members the
            // walk reaches.
            idCollector.ExcludedMembers = modifiedMembers;
            // CancellationToken.None means this walk cannot be cancelled once started.
            _cloudMemberWalker.WalkUp(modifiedMembers, CancellationToken.None, idCollector);
            // The collector stores members in a hash set, so the order of the returned list is not
            // defined.
            return idCollector.GetCollectedMembers().ToList();
        }

        public void InvalidateTreeAfterModify<TMember>(List<TMember> membersWithOutdatedHashes) where TMember : BaseMember
        {
            // Nhash is left as it is, and nothing is saved here; storing the changed members is up
            // to the caller.
            membersWithOutdatedHashes.ForEach(member => member.Chash = null);
            membersWithOutdatedHashes.ForEach(member => member.Mhash = null);
        }

        public void InvalidateBeforeDownload(LocalMember localMember)
        {
            _hashInvalidationRules.InvalidateBeforeDownload(localMember);
        }

        public void InvalidateChashesForMembersWithPendingSubs()
        {
            var pendingSubscriptions = _subscriptionService.GetPendingSyncableSubscriptions().ToList();
            // Returning early skips the lookups and the UpdateAll call when there is nothing to
            // invalidate.
            if (!pendingSubscriptions.Any()) return;
            var localMembers = GetPendingLocalMembers(pendingSubscriptions);
            InvalidateChashes(localMembers);
            // The mapped LocalMember objects, with Chash already cleared, are the ones written
            // back.
            _syncDataStore.UpdateAll(localMembers);
        }

        private List<LocalMember> GetPendingLocalMembers(IEnumerable<Subscription> pendingSubscriptions)
        {
            // A subscription whose local member is not found in the store (null) is dropped, so it
            // adds nothing to the update.
            return pendingSubscriptions
                .Select(subscription => FindLocalById(subscription.LocalMemberId))
                .Where(lm => lm != null)
                .Select(lm => lm)
                .Select(readonlyLocalMember => _mapper.Map<LocalMember>(readonlyLocalMember))
                .ToList();
        }

        private LocalMember FindLocalById(long localMemberId)
        {
            return _syncDataStore.FindLocalById(localMemberId);
        }

        private static void InvalidateChashes(List<LocalMember> localMembers)
        {
            foreach (var lm in localMembers)
            {
                lm.Chash = null;
            }
        }
    }
}

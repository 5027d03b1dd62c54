/*
 * Repairs subscription rows around a local member and its parent. It inserts a subscription for
 * each sibling that lacks one and forces the parent's subscription to Unchecked, either updating
 * the parent's existing row or inserting a new one. Whether a row exists is judged from the
 * caller's allSubs list, while the row to change is read from the repository.
 */
using System.Collections.Generic;
using System.Linq;
using Common.DB.Models;
using Common.DB.Models.BaseModels;
using Common.Enumerations;
using Core.DB;
using Sync.Persistence;

namespace Sync.InvalidLocalInfrastructureHandling
{
    public class SubscriptionTableAdjustment : ISubscriptionTableAdjustment
    {
        private readonly ISubscriptionRepository _subscriptionRepository;
        private readonly ISyncDataStore _syncDataStore;

        public SubscriptionTableAdjustment(ISyncDataStore syncDataStore, ISubscriptionRepository subscriptionRepository)
        {
            _syncDataStore = syncDataStore;
            _subscriptionRepository = subscriptionRepository;
        }

        /// <summary>
        /// Siblings already in allSubs are left untouched, and rows inserted here are not added to
        /// allSubs.
        /// </summary>
        public void AddSiblingSubscriptionsToTable(LocalMember localMember, IReadonlyLocalMember localMemberParent, List<Subscription> allSubs)
        {
            foreach (IReadonlyLocalMember child in FindSiblingsToLocalMember(localMember, localMemberParent))
            {
                if (!SubscriptionExists(allSubs, child))
                {
                    Subscription sub = CreateSubscription(child);
                    _subscriptionRepository.Insert(sub);
                }
            }
        }

        public void AdjustParentSubscription(List<Subscription> allSubs, IReadonlyLocalMember localMemberParent)
        {
            // Found in allSubs, the parent's row is fetched by local member id; both types become
            // Unchecked in either branch, overriding the parent's own SubscriptionType for a new
            // row.
            if(SubscriptionExists(allSubs, localMemberParent))
            {
                Subscription parentSub = _subscriptionRepository.GetByLocalMemberId(localMemberParent.Id);
                parentSub.SubType = SubscriptionType.Unchecked;
                parentSub.NewSubType = SubscriptionType.Unchecked;
                _subscriptionRepository.Update(parentSub);
            }
            else
            {
                Subscription parentSub = CreateSubscription(localMemberParent);
                parentSub.SubType = SubscriptionType.Unchecked;
                parentSub.NewSubType = SubscriptionType.Unchecked;
                _subscriptionRepository.Insert(parentSub);
            }
        }

        private IEnumerable<IReadonlyLocalMember> FindSiblingsToLocalMember(BaseModel localMember, IReadonlyBaseMember localMemberParent)
        {
            IEnumerable<IReadonlyLocalMember> children = _syncDataStore.GetLocalChildrenById(localMemberParent.Id);
            // Only the member itself is excluded, by id, so a parent with no other children yields
            // nothing to insert.
            return children.Where(c => c.Id != localMember.Id);
        }

        private static bool SubscriptionExists(List<Subscription> allSubs, IReadonlyLocalMember child)
        {
            // Each call scans every subscription in allSubs.
            return allSubs.Select(s => s.LocalMemberId).Contains(child.Id);
        }

        /// <summary>
        /// SubType and NewSubType both start as the member's SubscriptionType, so a new row begins
        /// with the two equal.
        /// </summary>
        private static Subscription CreateSubscription(IReadonlyLocalMember localMemberParent)
        {
            return new Subscription()
            {
                LocalMemberId = localMemberParent.Id,
                SubType = localMemberParent.SubscriptionType,
                NewSubType = localMemberParent.SubscriptionType,
                Pid = localMemberParent.Pid
            };
        }
    }
}

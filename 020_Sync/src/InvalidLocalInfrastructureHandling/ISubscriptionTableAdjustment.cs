/*
 * Declares two edits on a caller-supplied Subscription list: adding a local member's sibling
 * subscriptions under its parent, and adjusting the parent's subscription.
 */
using System.Collections.Generic;
using Common.DB.Models;

namespace Sync.InvalidLocalInfrastructureHandling;

public interface ISubscriptionTableAdjustment
{
    void AddSiblingSubscriptionsToTable(LocalMember localMember, IReadonlyLocalMember localMemberParent,
        List<Subscription> allSubs);

    void AdjustParentSubscription(List<Subscription> allSubs, IReadonlyLocalMember localMemberParent);
}

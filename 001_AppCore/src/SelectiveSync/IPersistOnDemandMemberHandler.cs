/*
 * Takes a SubscriptionInfo list and returns a SubscriptionInfo list.
 */
using Core.Models;

namespace App.Core.SelectiveSync
{
    public interface IPersistOnDemandMemberHandler
    {
        List<SubscriptionInfo> PersistOnDemandMemberSplit(List<SubscriptionInfo> updatedSubscriptions);
    }
}

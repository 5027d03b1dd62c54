/*
 * Contract for removing the subscriptions tied to a pid string and for inserting a checked
 * subscription for a read-only local member.
 */
namespace MultifolderFeature.Sync
{
    public interface IMultifolderSubscriptionContext
    {
        public void RemoveSubscriptionsOfLocalMembersToBeDeleted(string pid);
        public void InsertCheckedSubscriptionFor(global::Common.DB.Models.IReadonlyLocalMember member);
    }
}

/*
 * Persists subscriptions with CRUD and pid lookups, finds one by local member id, and removes the
 * subscriptions of child or deleted local members.
 */
using Common.DB.Models;
using System.Collections.Generic;

namespace Core.DB
{
    public interface ISubscriptionRepository : IRepository<Subscription>, IPidRepository<Subscription>
    {
        void InitializeDatabase();
        Subscription GetByLocalMemberId(long id);
        void RemoveChildrenSubs(List<long> localChildIds);
        void RemoveSubscriptionsOfDeletedLocalMembers();
    }
}

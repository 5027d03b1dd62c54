/*
 * Persists on-demand members for subscriptions that have no local record yet, which is marked by a
 * LocalMemberId of 0. For each such subscription, the factory picks a strategy from its
 * OnDemandApiMember. The strategy persists the subscription and returns the new local Id. That Id
 * is written into the ParentSubscriptionInfo of every subscription whose parent has the same Pid.
 */
using System.Collections.Generic;
using System.Linq;
using Core.Models;
using Sync.Crypt;
using Sync.SyncTemplates;

namespace Sync.Persistence;

public class PersistOnDemandMemberCommand : ISyncDataCommand
{
    public ISyncStrategyFactory SyncStrategyFactory { get; set; }

    public List<SubscriptionInfo> SubscriptionInfos { get; set; }

    public void Execute(IUnitOfWork unitOfWork)
    {
        // Where is evaluated lazily, so each entry's LocalMemberId is checked only when the loop
        // reaches it, after earlier iterations have run.
        IEnumerable<SubscriptionInfo> foldersOfDepthOne = SubscriptionInfos.Where(sub => sub.LocalMemberId == default);

        foreach (SubscriptionInfo subscriptionInfo in foldersOfDepthOne)
        {
            long localMemberId = PersistOnDemandMember(subscriptionInfo, unitOfWork);
            UpdateParentSubscriptionInfo(subscriptionInfo, localMemberId);
        }
    }

    private void UpdateParentSubscriptionInfo(SubscriptionInfo subscriptionInfo, long localMemberId)
    {
        foreach (SubscriptionInfo sub in SubscriptionInfos.Where(sub => sub.ParentSubscriptionInfo?.Pid == subscriptionInfo.Pid))
        {
            sub.ParentSubscriptionInfo.LocalMemberId = localMemberId;
        }
    }

    private long PersistOnDemandMember(SubscriptionInfo subscriptionInfo, IUnitOfWork unitOfWork)
    {
        IPersistMemberStrategy persistMemberStrategy = SyncStrategyFactory.GetPersistMemberStrategy(subscriptionInfo.OnDemandApiMember);
        long localMemberId = persistMemberStrategy.Persist(subscriptionInfo, unitOfWork);

        return localMemberId;
    }
}

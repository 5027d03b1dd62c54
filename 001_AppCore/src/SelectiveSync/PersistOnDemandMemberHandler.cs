/*
 * Sends updated subscriptions to the sync side in batches of at most 2000 and joins the
 * subscriptions returned for each batch into one list, in batch order.
 */
using App.Core.IPC;
using Common.Extensions;
using Core.Models;
using System.Collections.Generic;
using static Common.Extensions.ListExtensions;

namespace App.Core.SelectiveSync;

public class PersistOnDemandMemberHandler(IAppToSyncCommunicator appToSyncCommunicator) : IPersistOnDemandMemberHandler
{
    private const int PayloadTooLargeLimitSize = 2000;

    public List<SubscriptionInfo> PersistOnDemandMemberSplit(List<SubscriptionInfo> updatedSubscriptions)
    {
        var subscriptionChunks = updatedSubscriptions.ToChunks(PayloadTooLargeLimitSize);

        var allSubscriptions = new List<SubscriptionInfo>();
        foreach (var chunk in subscriptionChunks)
        {
            // Each batch is a separate blocking call; if one throws, the results gathered so far
            // are lost and later batches are not sent.
            allSubscriptions.AddRange(appToSyncCommunicator.PersistOnDemandMember(chunk));
        }

        return allSubscriptions;
    }
}

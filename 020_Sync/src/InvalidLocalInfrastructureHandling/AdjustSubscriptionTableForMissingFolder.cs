/*
 * Updates the subscription table for a folder that is missing on disk, in two ordered steps.
 * UnusedSubscriptionHandling first deletes subscriptions whose local member no longer exists, plus
 * the subscription of the missing folder itself. When MissingFolderUnsubscribeCommand runs the
 * local member table step first, the deleted entries include the folder's descendants.
 * ParentBranchSubscriptionHandling then climbs from the folder's parent to the top. At each level,
 * ISubscriptionTableAdjustment adjusts the ancestor's subscription and adds subscriptions for its
 * siblings.
 */
using System.Collections.Generic;
using System.Linq;
using Common.DB.Models;
using Common.DB.Models.BaseModels;
using Core.DB;
using Sync.Persistence;

namespace Sync.InvalidLocalInfrastructureHandling;

public class AdjustSubscriptionTableForMissingFolder : IAdjustSubscriptionTableForMissingFolder
{
    private readonly ParentBranchSubscriptionHandling _parentBranchSubscriptionHandling;
    private readonly UnusedSubscriptionHandling _unusedSubscriptionHandling;

    public AdjustSubscriptionTableForMissingFolder(ISyncDataStore syncDataStore,
        ISubscriptionRepository subscriptionRepository, ISubscriptionTableAdjustment subscriptionTableAdjustment)
    {
        // Both helpers are built here rather than injected, and they share the same repository and
        // data store.
        _unusedSubscriptionHandling = new UnusedSubscriptionHandling(subscriptionRepository, syncDataStore);
        _parentBranchSubscriptionHandling =
            new ParentBranchSubscriptionHandling(syncDataStore, subscriptionRepository, subscriptionTableAdjustment);
    }

    public void Adjust(LocalMember localMember)
    {
        _unusedSubscriptionHandling.RemoveSubscriptionsOfDeletedChildren(localMember);
        _parentBranchSubscriptionHandling.SetParentBranchMixed(localMember);
    }
}

internal class UnusedSubscriptionHandling
{
    private readonly ISubscriptionRepository _subscriptionRepository;
    private readonly ISyncDataStore _syncDataStore;

    public UnusedSubscriptionHandling(ISubscriptionRepository subscriptionRepository, ISyncDataStore syncDataStore)
    {
        _subscriptionRepository = subscriptionRepository;
        _syncDataStore = syncDataStore;
    }

    internal void RemoveSubscriptionsOfDeletedChildren(BaseModel localMember)
    {
        var allExistingSubscriptions = _subscriptionRepository.GetAll();

        // With no subscriptions there is nothing to prune, so RemoveChildrenSubs is not called.
        if (!allExistingSubscriptions.Any())
        {
            return;
        }

        var idsToRemove = new List<long>();

        // Each subscription is tested against both rules; the collected values are local member
        // IDs, which RemoveChildrenSubs receives in a single batch.
        foreach (var subscription in allExistingSubscriptions)
        {
            AddIdOfOrphanedSubscriptions(subscription.LocalMemberId, idsToRemove);
            AddIdOfMemberItself(localMember.Id, subscription.LocalMemberId, idsToRemove);
        }

        _subscriptionRepository.RemoveChildrenSubs(idsToRemove);
    }

    /// <summary>
    /// The parameter receives the subscription's LocalMemberId; a null lookup means that member row
    /// is gone, for example after DeleteChildrenRecursively.
    /// </summary>
    private void AddIdOfOrphanedSubscriptions(long subscriptionId, ICollection<long> idsToRemove)
    {
        var localMember = _syncDataStore.FindLocalById(subscriptionId);
        if (localMember == null)
        {
            idsToRemove.Add(subscriptionId);
        }
    }

    /// <summary>
    /// Example: when adjusting member 42, a subscription whose LocalMemberId is 42 adds 42 to the
    /// removal list.
    /// </summary>
    private static void AddIdOfMemberItself(long localMemberId, long subscriptionId, ICollection<long> idsToRemove)
    {
        if (subscriptionId == localMemberId)
        {
            idsToRemove.Add(localMemberId);
        }
    }
}

internal class ParentBranchSubscriptionHandling
{
    private readonly ISubscriptionRepository _subscriptionRepository;
    private readonly ISubscriptionTableAdjustment _subscriptionTableAdjustment;
    private readonly ISyncDataStore _syncDataStore;

    public ParentBranchSubscriptionHandling(ISyncDataStore syncDataStore, ISubscriptionRepository subscriptionRepository,
        ISubscriptionTableAdjustment subscriptionTableAdjustment)
    {
        _syncDataStore = syncDataStore;
        _subscriptionRepository = subscriptionRepository;
        _subscriptionTableAdjustment = subscriptionTableAdjustment;
    }

    internal void SetParentBranchMixed(LocalMember localMember)
    {
        // A null parent ends the upward recursion at the top of the tree.
        var parentLocalmember = _syncDataStore.GetParentOf(localMember);
        if (parentLocalmember == null)
        {
            return;
        }

        // The table is fetched again at each level, and the same list is passed to both adjustment
        // calls.
        var existingSubscriptions = _subscriptionRepository.GetAll();

        _subscriptionTableAdjustment.AdjustParentSubscription(existingSubscriptions, parentLocalmember);
        _subscriptionTableAdjustment.AddSiblingSubscriptionsToTable(localMember, parentLocalmember,
            existingSubscriptions);

        // The parent becomes the next level's child, so its own siblings get subscriptions too;
        // the cast requires GetParentOf to return a LocalMember.
        SetParentBranchMixed((LocalMember)parentLocalmember);
    }
}

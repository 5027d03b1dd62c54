/*
 * Removes subscription records for a member, found by pid, and for its subscribed descendants; the
 * multifolder sync context calls this before adding a multifolder store. A separate entry point
 * inserts a checked subscription for a member through an injected command.
 */
using Common.Enumerations;
using Common.DB.Models;
using Core.DB;
using MultifolderFeature.Sync.Persistence;
using Sync.Services;
using System.Collections.Generic;
using System.Linq;

namespace MultifolderFeature.Sync;

public class MultifolderSubscriptionContext : IMultifolderSubscriptionContext
{
    readonly ISubscriptionRepository _subscriptionRepository;
    readonly ISyncDataStoreProvider _syncDataStoreProvider;
    readonly IInsertCheckedSubscriptionCommand _insertCheckedSubscriptionCommand;

    public MultifolderSubscriptionContext(ISubscriptionRepository subscriptionRepository, ISyncDataStoreProvider syncDataStoreProvider, IInsertCheckedSubscriptionCommand insertCheckedSubscriptionCommand)
    {
        _subscriptionRepository = subscriptionRepository;
        _syncDataStoreProvider = syncDataStoreProvider;
        _insertCheckedSubscriptionCommand = insertCheckedSubscriptionCommand;
    }

    /// <summary>
    /// Makes no change when the pid has no subscription or the data store finds no local members
    /// for it. Otherwise it removes the member's own subscription first, then the subscriptions of
    /// its descendants whose type is not Unchecked.
    /// </summary>
    public void RemoveSubscriptionsOfLocalMembersToBeDeleted(string pid)
    {
        var subscription = _subscriptionRepository.GetByPid(pid);
        if (subscription is null)
        {
            return;
        }        

        var localMembers = _syncDataStoreProvider.GetSyncDataStore().FindLocalByPid(pid);
        if (localMembers is null)
        {
            return;
        }

        _subscriptionRepository.RemoveChildrenSubs(new List<long> { subscription.LocalMemberId });

        // Descendants are collected recursively from the found members, and only those whose
        // SubscriptionType is not Unchecked are kept.
        var containingSubscriptions = _syncDataStoreProvider.GetSyncDataStore().GetContainingChildrenRecursively(localMembers).Where(c => c.SubscriptionType != SubscriptionType.Unchecked).ToList();
        if (!containingSubscriptions.Any())
        {
            return;
        }

        // Descendants with no subscription record are dropped before their ids are taken. For
        // example, three kept descendants of which one has no record give two ids to remove.
        var memberIdsToSetNotSubscribed = containingSubscriptions.Select(c => _subscriptionRepository.GetByPid(c.Pid)).Where(c => c != null).Select(s => s.LocalMemberId).ToList();
        _subscriptionRepository.RemoveChildrenSubs(memberIdsToSetNotSubscribed);
    }

    public void InsertCheckedSubscriptionFor(IReadonlyLocalMember member)
    {
        _insertCheckedSubscriptionCommand.Handle(member);
    }
}

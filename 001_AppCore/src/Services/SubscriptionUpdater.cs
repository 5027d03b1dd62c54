/*
 * Turns the user's folder selection into pending subscription changes and saves them.
 * UpdateSubscriptions loads all stored subscriptions and indexes them by Pid in a field the
 * helpers read. It then runs the added, updated and removed passes in that order. Each pass
 * appends to shared insert and update lists, which are cleared at the start of every call. Nothing
 * is written when both lists are empty; otherwise updates are saved before inserts. A change is
 * recorded as NewSubType beside the current SubType rather than applied directly.
 */
using System.Collections.Generic;
using System.Linq;

using AutoMapper;

using App.Core.IPC;
using Common.DB.Models;
using Common.Enumerations;
using Core.DB;
using Core.Models;

namespace App.Core.Services;

public class SubscriptionUpdater : ISubscriptionUpdater
{
    private readonly ISubscriptionRepository _subscriptionRepository;
    private readonly IAppToSyncCommunicator _appToSyncCommunicator;
    private readonly IMapper _mapper;

    /// <summary>
    /// Filled by the Prepare passes and cleared by Reset, so their contents belong only to the
    /// current UpdateSubscriptions call.
    /// </summary>
    private readonly ICollection<Subscription> _subscriptionsToInsert;
    private readonly ICollection<Subscription> _subscriptionsToUpdate;

    /// <summary>
    /// Stored subscriptions keyed by Pid, rebuilt on each call. A new selection entry can use it to
    /// reuse the stored row for the same Pid.
    /// </summary>
    private Dictionary<string, Subscription> _existingSubsByPid;

    public SubscriptionUpdater(ISubscriptionRepository subscriptionRepository, IAppToSyncCommunicator appToSyncCommunicator,
        IMapper mapper)
    {
        _subscriptionRepository = subscriptionRepository;
        _appToSyncCommunicator = appToSyncCommunicator;
        _mapper = mapper;
        _subscriptionsToInsert = new List<Subscription>();
        _subscriptionsToUpdate = new List<Subscription>();
    }

    public bool UpdateSubscriptions(ICollection<SubscriptionInfo> selectedSubscriptionInfos)
    {
        Reset();

        var oldSubscriptions = _subscriptionRepository.GetAll();

        // ToDictionary throws if two stored subscriptions share a Pid or a Pid is null, and that
        // exception leaves this method.
        _existingSubsByPid = oldSubscriptions.ToDictionary(s => s.Pid, s => s);


        PrepareAddedSubscriptions(selectedSubscriptionInfos, oldSubscriptions);
        PrepareUpdatedSubscriptions(selectedSubscriptionInfos, oldSubscriptions);
        PrepareRemovedSubscriptions(selectedSubscriptionInfos, oldSubscriptions);


        // The removed pass adds only to the update list, so a pure deselection still reaches the
        // write and returns true.
        if (!_subscriptionsToUpdate.Any() && !_subscriptionsToInsert.Any())
        {
            return false;
        }

        _subscriptionRepository.UpdateAll(_subscriptionsToUpdate);
        _subscriptionRepository.InsertAllIfNotExists(_subscriptionsToInsert);
        return true;
    }

    private void Reset()
    {
        _subscriptionsToInsert.Clear();
        _subscriptionsToUpdate.Clear();
    }

    private void PrepareRemovedSubscriptions(ICollection<SubscriptionInfo> subscriptionInfos,
        ICollection<Subscription> oldSubscriptions)
    {
        // Every stored subscription whose local member is missing from the selection is marked to
        // become Unchecked. For example, with stored members 1, 2 and 3 and a selection of 1 and
        // 3, member 2 is queued.
        var selectedIds = subscriptionInfos.Select(x => x.LocalMemberId).ToList();

        foreach (var removedSubscription in oldSubscriptions.Where(x => !selectedIds.Contains(x.LocalMemberId)))
        {
            removedSubscription.NewSubType = SubscriptionType.Unchecked;
            _subscriptionsToUpdate.Add(removedSubscription);
        }
    }

    private void PrepareAddedSubscriptions(ICollection<SubscriptionInfo> newSubscriptionInfos,
        ICollection<Subscription> oldSubscriptions)
    {
        var existedIds = oldSubscriptions.Select(x => x.LocalMemberId);
        // Selection entries whose local member has no stored subscription are treated as new.
        var notSubscribedSubscriptionInfos = newSubscriptionInfos.Where(x => !existedIds.Contains(x.LocalMemberId))
            .ToList();

        var notSubscribedSubs = _mapper.Map<List<SubscriptionInfo>, List<Subscription>>(notSubscribedSubscriptionInfos);
        if (!notSubscribedSubs.Any())
        {
            return;
        }

        foreach (var sub in notSubscribedSubs)
        {
            // The chosen type becomes the pending NewSubType, and SubType records the current
            // state, as the sync engine reports it for the Pid: a synced folder unchecked without a
            // subscription of its own is Checked there, so its change is pending.
            sub.NewSubType = sub.SubType;
            sub.SubType = _appToSyncCommunicator.FindLocalMemberSubscriptionByPid(sub.Pid);
        }

        // The Mixed entries are copied to a list first. The children of each Mixed folder that are
        // left out of the selection are then queued.
        foreach (var sub in notSubscribedSubs.Where(n => n.NewSubType == SubscriptionType.Mixed).ToList())
        {
            GetNewNestedUncheckedSubsForMixedFolder(sub.LocalMemberId, newSubscriptionInfos);
        }

        foreach (var sub in notSubscribedSubs)
        {
            // A stored row with the same Pid but a different local member id is moved to the new
            // id and updated, instead of inserting a second row for that Pid.
            if (_existingSubsByPid.TryGetValue(sub.Pid, out var existingSub))
            {
                if (existingSub.LocalMemberId != sub.LocalMemberId)
                {
                    existingSub.LocalMemberId = sub.LocalMemberId;
                    existingSub.SubType = sub.SubType;
                    existingSub.NewSubType = sub.NewSubType;
                    _subscriptionsToUpdate.Add(existingSub);
                }
            }
            else
            {
                _subscriptionsToInsert.Add(sub);
            }
        }
    }

    private void PrepareUpdatedSubscriptions(ICollection<SubscriptionInfo> newSubscriptionInfos,
        ICollection<Subscription> oldSubscriptions)
    {
        var selectedIds = newSubscriptionInfos.Select(x => x.LocalMemberId);
        // Stored subscriptions that are still selected. Each one gets a pending change only when
        // the selected type differs from its current SubType.
        var updatedSubs = oldSubscriptions.Where(x => selectedIds.Contains(x.LocalMemberId)).ToList();
        foreach (var sub in updatedSubs)
        {
            // First cannot fail here, because each sub was kept only if its id appears in the
            // selection.
            var selectedSubInfo = newSubscriptionInfos.First(x => x.LocalMemberId == sub.LocalMemberId);
            if (selectedSubInfo.SubType != sub.SubType)
            {
                sub.NewSubType = selectedSubInfo.SubType;
                _subscriptionsToUpdate.Add(sub);
            }

            // Runs for every Mixed entry in updatedSubs, including entries whose NewSubType was
            // set earlier in this loop or came from the store.
            foreach (var newSub in updatedSubs.Where(n => n.NewSubType == SubscriptionType.Mixed))
            {
                GetNewNestedUncheckedSubsForMixedFolder(newSub.LocalMemberId, newSubscriptionInfos);
            }
        }
    }

    /// <summary>
    /// For a folder selected as Mixed, subscribed children with a Pid that were left out of the
    /// selection are queued to become Unchecked, keeping their current type in SubType.
    /// </summary>
    private void GetNewNestedUncheckedSubsForMixedFolder(long localMemberId,
        ICollection<SubscriptionInfo> newSubscriptionInfos)
    {
        // Children without a Pid are skipped, since the Pid keys the lookup below.
        var localChildren = _appToSyncCommunicator.GetLocalChildrenById(localMemberId).Members.Where(c => c.Pid != null);
        foreach (var child in localChildren)
        {
            // Only children that are currently subscribed and absent from the selection are
            // queued; selected children are left to the other passes.
            if (child.SubscriptionType != SubscriptionType.Unchecked && newSubscriptionInfos.All(ns => ns.LocalMemberId != child.Id))
            {
                // A stored row for the Pid is reused and updated; otherwise a new row is built
                // from the child's id, Pid and current type.
                if (_existingSubsByPid.TryGetValue(child.Pid, out var existingSub))
                {
                    existingSub.NewSubType = SubscriptionType.Unchecked;
                    existingSub.SubType = child.SubscriptionType;
                    _subscriptionsToUpdate.Add(existingSub);
                }
                else
                {
                    var unchekedSubscription = new Subscription
                    {
                        LocalMemberId = child.Id,
                        Pid = child.Pid,
                        NewSubType = SubscriptionType.Unchecked,
                        SubType = child.SubscriptionType
                    };
                    _subscriptionsToInsert.Add(unchekedSubscription);
                }
            }
        }
    }
}

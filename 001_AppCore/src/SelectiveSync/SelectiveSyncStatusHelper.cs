/*
 * Switches selective sync on or off for the current user and pushes the matching subscriptions.
 * The flag is written to the database and then to the user cache. When selective sync is off, the
 * single root node is forced to Checked first, so the extracted subscriptions cover everything.
 * The tree view cache is cleared after the subscription update.
 */
using System.Collections.Generic;
using System.Linq;
using App.Core.HubCommunication.Synchronization;
using App.Core.HubCommunication.Synchronization.SubscriptionExtractor;
using App.Core.Services;
using Common.Enumerations;
using Common.UserManagement;
using Core.Models;
using Core.Sync;
using Hub.Common.MessageData;

namespace App.Core.SelectiveSync
{
    public class SelectiveSyncStatusHelper : ISelectiveSyncStatusHelper
    {
        private readonly ITreeViewCache _treeViewCache;
        private readonly ISubscriptionExtractor _subscriptionExtractor;
        private readonly SubscriptionEnumStringMapper _subscriptionEnumStringMapper;
        private readonly IPersistOnDemandMemberHandler _persistOnDemandMemberHandler;
        private readonly ISubscriptionUpdater _subscriptionUpdater;
        private readonly IUserCache _userCache;
        private readonly IUserFromDatabaseService _userFromDatabaseService;

        public SelectiveSyncStatusHelper(ITreeViewCache treeViewCache,
            ISubscriptionExtractor subscriptionExtractor,
            IPersistOnDemandMemberHandler persistOnDemandMemberHandler,
            ISubscriptionUpdater subscriptionUpdater,
            IUserCache userCache,
            IUserFromDatabaseService userFromDatabaseService)
        {
            _treeViewCache = treeViewCache;
            _subscriptionExtractor = subscriptionExtractor;
            _persistOnDemandMemberHandler = persistOnDemandMemberHandler;
            _subscriptionUpdater = subscriptionUpdater;
            _userCache = userCache;
            _userFromDatabaseService = userFromDatabaseService;
            _subscriptionEnumStringMapper = new SubscriptionEnumStringMapper();
        }

        public void SetSelectiveSyncStateWithSubscriptions(bool isSelectiveSyncActive, IReadOnlyList<TreeViewNode> nodes)
        {
            // Without a current user nothing changes, not even the subscriptions.
            var isExecutedAnAccount = _userCache.TryGetCurrentUser(out var inMemoryUser);
            if (!isExecutedAnAccount) return;

            SetSelectiveSyncStatusInternal(isSelectiveSyncActive, inMemoryUser);

            if (!isSelectiveSyncActive)
                SubscribeRoot(nodes);

            UpdateSubscriptions(nodes);

            // Reached only if every step above succeeded; an exception earlier leaves the cache as
            // it was.
            _treeViewCache.Clear();
        }

        public void SetSelectiveSyncStateFromSync()
        {
            // Uses GetCurrentUser rather than the Try variant, so unlike the method above it has
            // no early return when no user is set.
            SetSelectiveSyncStatusInternal(true, _userCache.GetCurrentUser());
        }

        public List<TreeViewNode> FilterOutMultifolder(IEnumerable<TreeViewNode> nodes)
        {
            // Comparing with true keeps nodes whose isMultifolder is false or null.
            return nodes.Where(node => node.isMultifolder != true).ToList();
        }

        private void SetSelectiveSyncStatusInternal(bool isSelectiveSyncActivated, InMemoryUser inMemoryUser)
        {
            inMemoryUser.IsSelectiveSyncActive = isSelectiveSyncActivated;

            // Database first, cache second: the cached user reflects the new flag only once the
            // database update has returned.
            _userFromDatabaseService.UpdateDbUser(inMemoryUser);
            _userCache.SetCurrentUser(inMemoryUser);
        }

        private void SubscribeRoot(IReadOnlyList<TreeViewNode> nodes)
        {
            // Single throws unless exactly one node is passed, so turning selective sync off needs
            // a list that holds only the root.
            nodes.Single().checkState = _subscriptionEnumStringMapper.Map(SubscriptionType.Checked);
        }

	    private void UpdateSubscriptions(IReadOnlyList<TreeViewNode> nodes)
        {
            var subscriptions = _subscriptionExtractor.GetSelectedNodesIncludingTopUnchecked(nodes);
            // Subscriptions pass through the on-demand member handler, and only its result reaches
            // the updater.
            var subscriptionsNoMultifolder = _persistOnDemandMemberHandler.PersistOnDemandMemberSplit(subscriptions);
            
            _subscriptionUpdater.UpdateSubscriptions(subscriptionsNoMultifolder);
        }
    }
}

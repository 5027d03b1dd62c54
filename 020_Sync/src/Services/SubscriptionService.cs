/*
 * Manages subscription rows for local members; each row holds an applied SubType and a pending
 * NewSubType, and it counts as pending while the two differ. Plain read and update calls go
 * straight to the repository. The folder methods reconcile a folder's Checked, Unchecked or Mixed
 * type with its parent's type and with its child folders.
 * UpdateFolderSubscriptionTypeAccordingToParent changes only the in-memory LocalMember, while
 * FinalizeSubscriptionForCurrentFolder writes: it commits or deletes a pending row, prunes child
 * rows, and may promote a Mixed folder to Checked. The Restore methods drop a pending change by
 * copying SubType back into NewSubType.
 */
using System.Collections.Generic;
using System.Linq;
using Common.DB.Models;
using Common.Enumerations;
using Common.Infrastructure;
using Common.Logging;
using Core.DB;
using Sync.Exceptions;
using Sync.Persistence;

namespace Sync.Services
{
    public class SubscriptionService : ISubscriptionService
    {
        private readonly IInsertCheckedSubscriptionCommand _insertCheckedSubscriptionCommand;
        private readonly ILocalPathService _localPathService;
        private readonly ILogger _logger;
        private readonly ISubscriptionRepository _subscriptionRepository;
        private readonly ISyncDataStore _syncDataStore;
        private readonly IValidateMemberService _validateMemberService;

        public SubscriptionService(ILogger logger, ISubscriptionRepository subscriptionRepository,
            ISyncDataStore syncDataStore, IValidateMemberService validateMemberService,
            ILocalPathService localPathService, IInsertCheckedSubscriptionCommand insertCheckedSubscriptionCommand)
        {
            _subscriptionRepository = subscriptionRepository;
            _syncDataStore = syncDataStore;
            _validateMemberService = validateMemberService;
            _localPathService = localPathService;
            _insertCheckedSubscriptionCommand = insertCheckedSubscriptionCommand;
            _logger = logger;
        }

        public Subscription GetByLocalMemberId(long localMemberId)
        {
            return _subscriptionRepository.GetByLocalMemberId(localMemberId);
        }

        public Subscription GetByPid(string pid)
        {
            return _subscriptionRepository.GetByPid(pid);
        }

        /// <summary>
        /// Updates any subscription database entries that have incorrect Pids,
        /// using the Pid of the local member.
        /// </summary>
        /// <returns></returns>
        public bool UpdatePids()
        {
            _logger.Info("Subscriptions: UpdatePids");
            var wasUpdated = false;

            // Each row is checked against its local member. Rows whose member is missing are
            // skipped, and so are rows whose member has a null Pid. Every changed row is written
            // on its own, and the result is true if at least one row was written.
            foreach (var subscription in _subscriptionRepository.GetAll())
            {
                var localMember = _syncDataStore.FindLocalById(subscription.LocalMemberId);
                if (localMember != null)
                {
                    if (localMember.Pid != null && localMember.Pid != subscription.Pid)
                    {
                        subscription.Pid = localMember.Pid;
                        _subscriptionRepository.Update(subscription);
                        wasUpdated = true;
                    }
                }
            }

            return wasUpdated;
        }

        /// <summary>
        /// Removes any subscription entries with a LocalMemberId of a non-existent local member.
        /// </summary>
        public void DeleteSubscriptionsOfDeletedLocalMembers()
        {
            _subscriptionRepository.RemoveSubscriptionsOfDeletedLocalMembers();
        }

        /// <summary>
        /// Returns subscriptions that have been checked into and have NewSubType changes, which
        /// need to be applied next. 
        /// </summary>
        /// <returns></returns>
        public IEnumerable<Subscription> GetPendingSyncableSubscriptions()
        {
            // The Where filter is deferred, so it runs when the caller enumerates the result.
            // Example: a row with SubType Checked and NewSubType Unchecked is returned; a row with
            // both values Checked is not.
            return _subscriptionRepository.GetAll().Where(x => x.SubType != x.NewSubType);
        }

        public SubscriptionType GetSubscriptionTypeByParent(string localMemberPid, bool localMemberIsFolder,
            SubscriptionType parentLocalMemberSubType)
        {
            // Files need no repository lookup. Example: a file under a Mixed or Checked parent
            // gets Checked, and only a file under an Unchecked parent gets Unchecked.
            if (!localMemberIsFolder)
            {
                return parentLocalMemberSubType != SubscriptionType.Unchecked ? SubscriptionType.Checked : SubscriptionType.Unchecked;
            }

            // Folders are looked up by their own Pid.
            var currentSub = _subscriptionRepository.GetByPid(localMemberPid);

            SubscriptionType subscriptionType;
            if (currentSub == null)
            {
                _logger.Debug("CreationRemotely: No sub for {0}", localMemberPid);
                // A folder with no row inherits its parent's type, except that Mixed becomes
                // Unchecked. Example: parent Checked gives Checked, and parent Mixed gives
                // Unchecked.
                subscriptionType = parentLocalMemberSubType == SubscriptionType.Mixed
                    ? SubscriptionType.Unchecked
                    : parentLocalMemberSubType;
                _logger.Debug("CreationRemotely: SubscriptionType {0}", subscriptionType);
            }
            else
            {
                // An existing row wins over the parent, and its applied SubType is used rather
                // than the pending NewSubType.
                subscriptionType = currentSub.SubType;
                _logger.Debug("CreationRemotely: Exist sub for {0}", localMemberPid);
                _logger.Debug("CreationRemotely: SubscriptionType {0}", currentSub.SubType);
            }

            return subscriptionType;
        }

        public void CreateNewCheckedSubscriptionForCurrentMember(LocalMember currentMember)
        {
            // The cast selects the IReadonlyLocalMember overload; without it this call would pick
            // this same overload and recurse.
            CreateNewCheckedSubscriptionForCurrentMember((IReadonlyLocalMember)currentMember);
        }

        public void CreateNewCheckedSubscriptionForCurrentMember(IReadonlyLocalMember currentMember)
        {
            _insertCheckedSubscriptionCommand.Handle(currentMember);
        }

        public void Update(Subscription rootSubscription)
        {
            _subscriptionRepository.Update(rootSubscription);
        }

        public void UpdateFolderSubscriptionTypeAccordingToParent(LocalMember currentMember,
            SubscriptionType parentSubscriptionType, Subscription subscription)
        {
            // Only folders are adjusted here. Files return after logging a warning.
            if (currentMember.IsFile)
            {
                _logger.Warn("UpdateFolderSubscriptionTypeAccordingToParent entered with folder > exit");
                return;
            }

            _logger.Info("UpdateFolderSubscriptionTypeAccordingToParent {0} (Id: {1}, Pid {2})",
                currentMember.Name, currentMember.Id, currentMember.Pid);

            // Under a Mixed parent, a folder with a row takes the row's pending NewSubType. A
            // folder without a row keeps its type, and gets a new checked row only if it is
            // already Checked.
            if (ParentSubIsMixed(parentSubscriptionType))
            {
                if (HasExistingSub(subscription))
                {
                    currentMember.SubscriptionType = subscription.NewSubType;
                }
                else
                {
                    EnsureSubscriptionForCheckedChildFolders(currentMember);
                }
            }
            else if (FolderSubDiffersFromParentSub(currentMember, parentSubscriptionType))
            {
                // Under a Checked or Unchecked parent, the folder simply copies the parent's type;
                // no repository write happens for the member here.
                currentMember.SubscriptionType = parentSubscriptionType;
            }
        }

        public void FinalizeSubscriptionForCurrentFolder(LocalMember currentFolder,
            List<LocalMember> localChildren, Subscription subscription, bool isPendingSub)
        {
            var wasChecked = false;

            // A Mixed folder may be promoted to Checked, which also updates or creates its row. A
            // Checked or Unchecked folder covers its children, so the children's own rows are
            // removed.
            if (currentFolder.SubscriptionType == SubscriptionType.Mixed)
            {
                wasChecked = CheckMixedSubBecomesChecked(currentFolder, subscription);
            }
            else
            {
                _subscriptionRepository.RemoveChildrenSubs(localChildren.Select(lc => lc.Id).ToList());
            }

            // If promotion happened, SetSubscriptionToChecked or the insert command has already
            // written the row. Otherwise a pending row gets its NewSubType committed into SubType.
            // When isPendingSub is true, subscription is dereferenced, so it must not be null.
            if (isPendingSub && !wasChecked)
            {
                subscription.SubType = subscription.NewSubType;
                _subscriptionRepository.Update(subscription);
            }

            // A pending change to Unchecked ends with the row deleted, after the commit above.
            if (isPendingSub && subscription.NewSubType == SubscriptionType.Unchecked)
            {
                _subscriptionRepository.Delete(subscription);
            }
        }

        /// <summary>
        /// Handles the case when the local folder turns from Mixed to Checked(i.e. some of its
        /// children were checked in and we want to update our local one)
        /// </summary>
        /// <param name="currentMember"></param>
        /// <param name="subscription">Can be null</param>
        /// <returns></returns>
        public bool CheckMixedSubBecomesChecked(LocalMember currentMember, Subscription subscription)
        {
            // All children are fetched, but only folders take part in the check; files are ignored
            // except when child rows are removed at the end.
            var localChildren = _syncDataStore.GetLocalChildrenById(currentMember.Id);

            var validLocalChildren = new List<IReadonlyLocalMember>();

            foreach (var localChild in localChildren.Where(lc => lc.IsFolder))
            {
                // Unchecked child folders are kept without validation, and any one of them is
                // enough to block promotion.
                if (localChild.SubscriptionType == SubscriptionType.Unchecked)
                {
                    validLocalChildren.Add(localChild);
                }
                else
                {
                    // check if the member can be synced locally
                    var localPath = _localPathService.GetLocalPath(localChild);
                    // A Checked or Mixed child folder counts only if it can be synced at its local
                    // path; one that cannot is dropped and does not block promotion.
                    if (_validateMemberService.ValidateCanBeSynced(localChild, localPath).IsValid)
                    {
                        validLocalChildren.Add(localChild);
                    }
                }
            }
            
            // At least one valid child folder must exist and all of them must be Checked. Example:
            // A Checked and B Unchecked gives false; A Checked and B Checked but not syncable
            // gives true; no child folders gives false.
            var areAllValidLocalChildrenChecked = validLocalChildren.Any()
                                                  && !validLocalChildren.Any(lc =>
                                                      lc.SubscriptionType != SubscriptionType.Checked);

            if (!areAllValidLocalChildrenChecked)
            {
                // there are children still unchecked > do not change subscription type
                return false;
            }

            // The member's type changes in memory; the row is either created through the insert
            // command or set to Checked in both fields.
            currentMember.SubscriptionType = SubscriptionType.Checked;

            if (subscription == null)
            {
                CreateNewCheckedSubscriptionForCurrentMember(currentMember);
            }
            else
            {
                SetSubscriptionToChecked(subscription);
            }

            // children subscriptions are redundant and can be removed
            _subscriptionRepository.RemoveChildrenSubs(localChildren.Select(lc => lc.Id).ToList());

            return true;
        }

        public void RestorePreviousSubscription(IReadonlyLocalMember toResetLocalMember)
        {
            // A member without a row cannot be restored, so this throws.
            var toResetSubscription = _subscriptionRepository.GetByLocalMemberId(toResetLocalMember.Id);

            if (toResetSubscription == null)
            {
                throw new ApplyingSubscriptionException();
            }

            // Copying SubType over NewSubType discards the pending change. This row is written
            // before the parent check below, so it stays reset even if that check throws.
            toResetSubscription.NewSubType = toResetSubscription.SubType;
            _subscriptionRepository.Update(toResetSubscription);

            // The member must have a parent: ParentId.Value is read without a check.
            var parentMember = _syncDataStore.FindLocalById(toResetLocalMember.ParentId.Value);
            var parentSubscription = _subscriptionRepository.GetByLocalMemberId(parentMember.Id);
            if (parentSubscription == null)
            {
                return;
            }

            // The parent's row must not itself be pending once the child has been reset; otherwise
            // this throws.
            if (parentSubscription.SubType != parentSubscription.NewSubType)
            {
                // If this happens, we've made a grave error.
                throw new ApplyingSubscriptionException();
            }
        }

        public void RestoreRootSubscription(long rootId)
        {
            // A row for rootId is expected; the method discards its pending change the same way
            // RestorePreviousSubscription does.
            var rootSubscription = _subscriptionRepository.GetByLocalMemberId(rootId);
            rootSubscription.NewSubType = rootSubscription.SubType;
            _subscriptionRepository.Update(rootSubscription);
        }

        private void SetSubscriptionToChecked(Subscription subscription)
        {
            // Setting both fields to Checked leaves the row not pending.
            subscription.SubType = subscription.NewSubType = SubscriptionType.Checked;
            _subscriptionRepository.Update(subscription);
        }

        private static bool FolderSubDiffersFromParentSub(LocalMember currentMember,
            SubscriptionType parentSubscriptionType)
        {
            return currentMember.SubscriptionType != parentSubscriptionType;
        }

        private static bool HasExistingSub(Subscription subscription)
        {
            return subscription != null;
        }

        private static bool ParentSubIsMixed(SubscriptionType parentSubscriptionType)
        {
            return parentSubscriptionType == SubscriptionType.Mixed;
        }

        private void EnsureSubscriptionForCheckedChildFolders(LocalMember member)
        {
            // A new checked row is inserted only for a folder that is already Checked and has a
            // non-empty Pid; any other folder is left as it is.
            if (member.SubscriptionType == SubscriptionType.Checked && !string.IsNullOrEmpty(member.Pid))
            {
                CreateNewCheckedSubscriptionForCurrentMember(member);
            }
        }
    }
}

using Common.DB.Models;
using Common.Enumerations;

namespace Sync.Services;

/// <summary>
/// Keeps the folder subscription types of local members, and their pids, in step with the tree.
/// </summary>
public interface ISubscriptionService
{

    void DeleteSubscriptionsOfDeletedLocalMembers();

    IEnumerable<Subscription> GetPendingSyncableSubscriptions();

    Subscription GetByLocalMemberId(long localMemberId);

    Subscription GetByPid(string pid);

    /// <summary>
    /// The parent's subscription type and whether the member is a folder decide the type a child
    /// gets.
    /// </summary>
    SubscriptionType GetSubscriptionTypeByParent(string pid, bool isFolder, SubscriptionType subscriptionType);

    /// <summary>
    /// Returns a flag that tells whether any pid was updated.
    /// </summary>
    bool UpdatePids();

    void CreateNewCheckedSubscriptionForCurrentMember(LocalMember currentMember);

    void UpdateFolderSubscriptionTypeAccordingToParent(LocalMember currentMember, SubscriptionType parentSubscriptionType, Subscription subscription);

    /// <summary>
    /// Decides the folder's final subscription from its local children once they are processed.
    /// Pending subscriptions are passed in with a flag of their own.
    /// </summary>
    void FinalizeSubscriptionForCurrentFolder(LocalMember currentFolder, List<LocalMember> localChildren, Subscription subscription, bool isPendingSub);

    /// <summary>
    /// Returns true when a mixed subscription of the member has become checked.
    /// </summary>
    bool CheckMixedSubBecomesChecked(LocalMember currentMember, Subscription subscription);

    /// <summary>
    /// Will restore the subscription type for the member and its sub tree.
    /// The root subscription type will be one type higher as the subscription
    /// of the resetLocalMember (i.e. if it was the mirror subscription type, it will become the
    /// mixed subscription type)
    /// Will only restore the subtree without writing it to the database.
    /// </summary>
    /// <param name="toResetLocalMember"></param>
    void RestorePreviousSubscription(IReadonlyLocalMember toResetLocalMember);

    /// <summary>
    /// Will restore the subscription for the local member with given rootId and its sub tree.
    /// The root subscription will stay what it is, but all sub members just be rest to the
    /// SubscriptionType.CHECKED
    /// Will only restore the subtree without writing it to the database.
    /// </summary>
    /// <param name="rootId"></param>
    void RestoreRootSubscription(long rootId);

    /// <summary>
    /// Should be only used for new opened folder by account switching
    /// </summary>
    /// <param name="currentMember"></param>
    void CreateNewCheckedSubscriptionForCurrentMember(IReadonlyLocalMember currentMember);

    /// <summary>
    /// Writes the given root subscription back. The restore methods above leave this step to the
    /// caller.
    /// </summary>
    void Update(Subscription rootSubscription);
}

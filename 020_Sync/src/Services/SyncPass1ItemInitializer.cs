/*
 * Builds first-pass SyncPassWorkItem objects: one for a root API member and, for a parent work
 * item, a sequence of tasks that build its children. Each item comes from the stored cloud and
 * local records found by the API member's Pid, handed to the work item initializer together with
 * the API member. Children are fetched through the worker service, filtered, and added to the
 * session's download total before the tasks are produced. The returned sequence is deferred, so a
 * child's initialization starts only when the caller enumerates it.
 */
using Common.DB.Models;
using Core.Extensions;
using Core.Utils;
using Sync.MultifolderInterfaces;
using Sync.Persistence;
using Sync.Services.SyncWorkerService;
using Sync.Synchronization;
using Sync.Synchronization.SyncEngine;
using Sync.SyncEngine;

namespace Sync.Services;

public class SyncPass1ItemInitializer
{
    private readonly IMemberStatusService _memberStatusService;
    private readonly IMultifolderFeatureSyncContext _multifolderFeatureSyncContext;
    private readonly ISyncDataStore _syncDataStore;
    private readonly ISyncWorkerService _syncWorkerService;
    private readonly IWorkItemInitializer _workItemInitializer;

    public SyncPass1ItemInitializer(
        ISyncDataStore syncDataStore,
        IMemberStatusService memberStatusService,
        ISyncWorkerService syncWorkerService,
        IWorkItemInitializer workItemInitializer,
        IMultifolderFeatureSyncContext multifolderFeatureSyncContext)
    {
        _syncDataStore = syncDataStore;
        _memberStatusService = memberStatusService;
        _syncWorkerService = syncWorkerService;
        _workItemInitializer = workItemInitializer;
        _multifolderFeatureSyncContext = multifolderFeatureSyncContext;
    }

    /// <summary>
    /// The root has no local parent, so null is passed for it, and no sibling list is fetched, so
    /// an empty dictionary is passed in its place. Cancellation is checked once, after the store
    /// lookups and before initialization.
    /// </summary>
    public async Task<SyncPassWorkItem> InitializeRootItem(
        ApiMember apiRoot,
        CancellationToken cancellationToken,
        ISyncSession syncSession)
    {
        var cloudRoot = _syncDataStore.FindCloudByPid(apiRoot.Pid);
        var localRoot = _syncDataStore.FindLocalByPid(apiRoot.Pid);

        var apiMembersInBetweenRootItemNameLevel = new Dictionary<string, ApiMember>();

        cancellationToken.ThrowIfCancellationRequested();
        return await _workItemInitializer.InitWorkItem(apiRoot, cloudRoot, localRoot, null,
            apiMembersInBetweenRootItemNameLevel, syncSession);
    }

    public async Task<IEnumerable<Task<SyncPassWorkItem>>> InitializeChildItemTasks(SyncPassWorkItem item,
        ISyncSession syncSession)
    {
        var allChildApiMembers = await _syncWorkerService.GetChildApiMembers(item.ApiMember);
        var childApiMembers = ComputeRelevantChildApiMembers(allChildApiMembers, item);
        // The total is computed from the filtered set and grows on every call, so each parent's
        // children are counted once per call to this method.
        AddToTotalBytesToDownload(childApiMembers, syncSession);

        // Folders come first, then containers, then crypt folders, and the rest follow ApiMember's
        // default ordering. Each child receives the unfiltered dictionary, so siblings removed by
        // the filter stay visible to the initializer.
        return childApiMembers.OrderByDescending(m => m.Value.IsFolder)
            .ThenByDescending(m => m.Value.IsContainer())
            .ThenByDescending(m => m.Value.IsCryptFolder())
            .ThenBy(m => m.Value)
            .Select(childApiMember => InitChildSyncPassWorkItem(item, childApiMember.Value, allChildApiMembers, syncSession));
    }

    private async Task<SyncPassWorkItem> InitChildSyncPassWorkItem(SyncPassWorkItem item,
        ApiMember childApiMember, IDictionary<string, ApiMember> allChildApiMembers, ISyncSession syncSession)
    {
        var cloudChild = _syncDataStore.FindCloudByPid(childApiMember.Pid);
        var localChild = _syncDataStore.FindLocalByPid(childApiMember.Pid);
        // The parent item's LocalMember may be null, for example when the parent exists only on
        // the cloud side.
        var localParent = item.LocalMember;

        return await _workItemInitializer.InitWorkItem(childApiMember, cloudChild, localChild, localParent,
            allChildApiMembers, syncSession);
    }

    private IDictionary<string, ApiMember> ComputeRelevantChildApiMembers(
        IDictionary<string, ApiMember> allChildApiMembers, SyncPassWorkItem item)
    {
        // A child survives only if all four predicates return true.
        return allChildApiMembers.Where(childApiMember =>
                IsNotKeyFile(childApiMember) && IsNotMultifolder(childApiMember.Value) &&
                IsNotOverflowFile(childApiMember) && IsNotUnsyncedChildOfParentToDelete(item, childApiMember))
            .ToDictionary(m => m.Key, m => m.Value);
    }

    private bool IsNotMultifolder(ApiMember apiMember)
    {
        return !_multifolderFeatureSyncContext.ContainsApiPath(apiMember.Path);
    }

    private static bool IsNotOverflowFile(KeyValuePair<string, ApiMember> childApiMember)
    {
        return !childApiMember.Value.IsAnyOverflowFile();
    }

    private static bool IsNotKeyFile(KeyValuePair<string, ApiMember> childApiMember)
    {
        return !childApiMember.Value.IsAnyCryptKey();
    }

    /// <summary>
    /// A child is dropped only when it has neither a cloud nor a local record and the parent is
    /// flagged DeleteMemberLocallyAfterRecursion. A child with only a cloud record under such a
    /// parent is kept.
    /// </summary>
    private bool IsNotUnsyncedChildOfParentToDelete(SyncPassWorkItem item, KeyValuePair<string, ApiMember> childApiMember)
    {
        var cloudIsNull = _syncDataStore.FindCloudByPid(childApiMember.Value.Pid) is null;
        var localIsNull = _syncDataStore.FindLocalByPid(childApiMember.Value.Pid) is null;
        return !cloudIsNull || !localIsNull || !item.DeleteMemberLocallyAfterRecursion;
    }

    /// <summary>
    /// Folders add nothing. For files, records are looked up by the dictionary key, and Size is
    /// added when the member status service says the file should be downloaded. For example, two
    /// such files of 100 and 250 bytes raise TotalBytesToDownload by 350.
    /// </summary>
    private void AddToTotalBytesToDownload(IDictionary<string, ApiMember> apiMembers, ISyncSession syncSession)
    {
        foreach (var apiMember in apiMembers)
        {
            if (apiMember.Value.IsFolder)
            {
                continue;
            }

            var localMember = _syncDataStore.FindLocalByPid(apiMember.Key);
            var cloudMember = _syncDataStore.FindCloudByPid(apiMember.Key);
            if (_memberStatusService.MemberShouldBeDownloaded(localMember, cloudMember))
            {
                syncSession.SyncTransferInfo.TotalBytesToDownload += apiMember.Value.Size;
            }
        }
    }
}

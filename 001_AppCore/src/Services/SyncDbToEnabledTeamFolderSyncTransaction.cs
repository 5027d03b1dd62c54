/*
 * Rewrites the sync database from the plain layout, where the alias folder is the root, to the
 * team-folder layout. Execute fetches the root folder's listing, then in one RunInTransaction call
 * inserts a new local root and a new cloud root with their direct children, and hangs the old
 * alias root under the new users child in both tables. UpdateNewMember runs as a separate
 * transaction: it fills in the LUIDs of the new root and users folder from their paths and marks
 * both Unchecked. It expects the rows that Execute inserted and the current user's sync folder
 * path.
 */
#nullable enable
using Common.DB.Models;
using AutoMapper;
using Common.Enumerations;
using Core.API;
using Core.DB;
using Core.Services;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace App.Core.Services;

public class SyncDbToEnabledTeamFolderSyncTransaction : ISyncDbToEnabledTeamFolderSyncTransaction
{
    private readonly IRootFolderMetaDataService _rootFolderMetaDataService;
    private readonly ISyncDbContext _syncDbContext;
    private readonly ILuidFactory _luidFactory;
    private readonly Common.UserManagement.IUserCache _userCache;
    private readonly IMapper _mapper;
    private readonly IAliasRoot _aliasRoot;

    public Action? Action { get; private set; }

    public SyncDbToEnabledTeamFolderSyncTransaction(
        IRootFolderMetaDataService rootFolderMetaDataService,
        ISyncDbContext syncDbContext,
        ILuidFactory luidFactory,
        Common.UserManagement.IUserCache userCache,
        IMapper mapper,
        IAliasRoot aliasRoot)
    {
        _rootFolderMetaDataService = rootFolderMetaDataService;
        _syncDbContext = syncDbContext;
        _luidFactory = luidFactory;
        _userCache = userCache;
        _mapper = mapper;
        _aliasRoot = aliasRoot;
    }

    public async Task Execute()
    {
        // The listing is awaited before the transaction starts, so nothing is awaited inside it.
        var dirInfoResponse = await _rootFolderMetaDataService.GetRootDirInfo();
        Action = () => InternalAction(dirInfoResponse);
        _syncDbContext.RunInTransaction(Action);
    }

    public void UpdateNewMember()
    {
        _syncDbContext.RunInTransaction(UpdateNewMemberInTransaction);
    }

    private void UpdateNewMemberInTransaction()
    {
        string syncFolderPath = _userCache.GetCurrentUser()!.SyncFolderPath;

        LocalMember? newRoot = LocalRoot();
        UpdateRoot(newRoot!, syncFolderPath);
        UpdateUsersFolder(newRoot!, syncFolderPath);
    }

    private void UpdateRoot(LocalMember newRoot, string syncFolderPath)
    {
        // The LUID is taken from the folder at the sync folder path on disk.
        newRoot.Luid = _luidFactory.SafeGetLuidByPath(syncFolderPath);
        SetSubscriptionType(newRoot);

        _syncDbContext.Update(newRoot);
    }

    private void UpdateUsersFolder(LocalMember parentFolder, string syncFolderPath)
    {
        LocalMember? newUsersFolder = _syncDbContext.GetByParentAndName(parentFolder.Id, "users");
        SetSubscriptionType(newUsersFolder!);

        string userFolderPath = Path.Combine(syncFolderPath, "users");
        newUsersFolder!.Luid = _luidFactory.SafeGetLuidByPath(userFolderPath);
        _syncDbContext.Update(newUsersFolder);
    }

    private static void SetSubscriptionType(LocalMember lm)
        => lm.SubscriptionType = SubscriptionType.Unchecked;

    private void InternalAction(GetDirInfoResponse dirInfoResponse)
    {
        _syncDbContext.ResetSubscriptions();

        LocalMember oldRoot = LocalRoot()!;
        // The old cloud root is read before the new one is inserted; afterwards two rows would
        // have a null ParentPid and Single would throw.
        CloudMember oldCloudRoot = _syncDbContext.GetByParentPid(null).Single();

        LocalMember newRoot = _mapper.Map<LocalMember>(dirInfoResponse);

        //we have to make sure we have clean hashes before first sync
        InvalidateAllHashes(newRoot);

        _syncDbContext.Insert(newRoot);

        CloudMember newCloudRoot = _mapper.Map<CloudMember>(dirInfoResponse);
        // Clearing ParentPid makes the new cloud row a root next to the old one until the old one
        // is re-parented below.
        newCloudRoot.ParentPid = null;
        _syncDbContext.Insert(newCloudRoot);

        //map the children from the mapped root object
        var newRootChildren = AssignParentIdForChildrenAndInvalidateHashes(newRoot.Id, dirInfoResponse);
        var newCloudRootChildren = AssignParentPidForChildren(newRoot.Pid, dirInfoResponse);

        // Children are inserted before the re-parenting because the users child's Id and Pid are
        // read from these same lists.
        _syncDbContext.InsertAllIfNotExists(newRootChildren);
        _syncDbContext.InsertAllIfNotExists(newCloudRootChildren);

        // Single compares the name users exactly, case-sensitively, and throws if the listing has
        // none or several; the old alias root then becomes a child of users.
        oldRoot.ParentId = newRootChildren.Single(l => l.Name == "users")!.Id;
        _syncDbContext.Update(oldRoot);

        oldCloudRoot.ParentPid = newCloudRootChildren.Single(c => c.Name == "users")!.Pid;
        _syncDbContext.Update(oldCloudRoot);
        // Only the new local root gets the unchecked-to-checked subscription.
        _syncDbContext.CreateUncheckedToCheckedSubscriptionFor(newRoot);
    }

    private List<CloudMember> AssignParentPidForChildren(string? parentPid, GetDirInfoResponse dirInfoResponse)
    {
        List<CloudMember> response = _mapper.Map<List<CloudMember>>(dirInfoResponse.Members);
        response.ForEach(c => c.ParentPid = parentPid);
        return response;
    }

    private List<LocalMember> AssignParentIdForChildrenAndInvalidateHashes(long parentId, GetDirInfoResponse dirInfoResponse)
    {
        List<LocalMember> response = _mapper.Map<List<LocalMember>>(dirInfoResponse.Members);
        response.ForEach(l => { l.ParentId = parentId; InvalidateAllHashes(l); });
        return response;
    }

    private static void InvalidateAllHashes(LocalMember entry)
    {
        entry.Nhash = null;
        entry.Mhash = null;
        entry.Chash = null;
    }

    private LocalMember? LocalRoot() => _aliasRoot.GetMainRoot();
}

/*
 * Rewrites the sync database so that the current user's alias folder, not the team-folder root, is
 * the top entry in both the local and the cloud member tables. Execute stores the work as Action
 * and runs it through RunInTransaction: it resets subscriptions first, then converts local rows,
 * then cloud rows. The old team root is recognised by its empty name. Inside its users child, the
 * row matching the current user's alias is detached as the new root, and every other row under the
 * old root is deleted with its descendants. If no root is left, one is built from the alias
 * folder's metadata.
 */
#nullable enable
using Common.DB.Models;
using Common.DB.Models.BaseModels;
using AutoMapper;
using Core.API;
using Core.DB;
using System;
using System.Linq;

namespace App.Core.Services;

public class SyncDbToDisabledTeamFolderSyncTransaction : ISyncDbToDisabledTeamFolderSyncTransaction
{
    private readonly ISyncDbContext _syncDbContext;
    private IAliasRoot _aliasRoot;
    private readonly Common.UserManagement.IUserCache _userCache;
    private readonly IMapper _mapper;

    public Action Action { get; private set; }

    public SyncDbToDisabledTeamFolderSyncTransaction(
        ISyncDbContext syncDbContext,
        Common.UserManagement.IUserCache userCache,
        IMapper mapper,
        IAliasRoot aliasRoot)
    {
        _syncDbContext = syncDbContext;
        _userCache = userCache;
        _mapper = mapper;
        _aliasRoot = aliasRoot;
    }

    public void Execute(GetMetadataResponse aliasFolder)
    {
        Action = () => InternalAction(aliasFolder);
        // The whole conversion, for both tables, is the single Action passed to RunInTransaction.
        _syncDbContext.RunInTransaction(Action);
    }

    private void InternalAction(GetMetadataResponse aliasFolder)
    {
        _syncDbContext.ResetSubscriptions();
        ConvertToNonTeamFolderStructureForLocal(aliasFolder);
        ConvertToNonTeamFolderStructureForCloud(aliasFolder);
    }

    #region ThisPC Anpassung
    private void ConvertToNonTeamFolderStructureForLocal(GetMetadataResponse aliasFolder)
    {
        LocalMember? oldRoot = LocalRoot();
        // Only a root with an empty name is treated as the old team root; a named root is left
        // unchanged and reused below.
        if (oldRoot != null && oldRoot.Name.Length == 0)
        {
            // The root row is deleted first, and its children are then still fetched by its Id.
            _syncDbContext.Delete(oldRoot);

            foreach (LocalMember rootFolderChild in _syncDbContext.GetByParentId(oldRoot.Id))
            {
                if (IsUsersFolder(rootFolderChild))
                    DeleteFoldersExceptAliasFromLocal(rootFolderChild);
                else
                    DeleteRecursively(rootFolderChild);
            }
        }

        //Update rootFolder
        LocalMember? newRoot = EnsureAliasFolderForLocal(aliasFolder);
        // The subscription is created for the resulting root, whether it was reused or newly
        // inserted.
        _syncDbContext.CreateUncheckedToCheckedSubscriptionFor(newRoot);
    }

    /// <summary>
    /// The result is whatever LocalRoot now returns; only when that is null is a row mapped from
    /// the metadata and inserted.
    /// </summary>
    private LocalMember EnsureAliasFolderForLocal(GetMetadataResponse aliasFolder)
    {
        LocalMember? rootFolder = LocalRoot();
        if (rootFolder != null)
            return rootFolder;

        LocalMember localMember = _mapper.Map<LocalMember>(aliasFolder);
        _syncDbContext.Insert(localMember);
        return localMember;
    }

    /// <summary>
    /// The match ignores case, so a folder named Users or USERS is also taken as the users folder.
    /// </summary>
    private static bool IsUsersFolder(BaseMember rootFolderChild) => string.Equals("users", rootFolderChild.Name, StringComparison.OrdinalIgnoreCase);

    private void DeleteFoldersExceptAliasFromLocal(LocalMember userFolder)
    {
        foreach (LocalMember cloudUserFolderChild in _syncDbContext.GetByParentId(userFolder.Id))
        {
            if (IsAliasFolder(cloudUserFolderChild))
                MakeNewRoot(cloudUserFolderChild);
            else
                DeleteRecursively(cloudUserFolderChild);
        }

        _syncDbContext.Delete(userFolder);
    }

    /// <summary>
    /// Compares against the current user's alias, ignoring case; the null-forgiving operator
    /// assumes a current user is set.
    /// </summary>
    private bool IsAliasFolder(BaseMember cloudUserFolderChild)
        => string.Equals(_userCache.GetCurrentUser()!.Alias, cloudUserFolderChild.Name, StringComparison.OrdinalIgnoreCase);

    private void MakeNewRoot(LocalMember userFolderChild)
    {
        // A null ParentId turns the alias row into a root while it keeps its Id and its children.
        userFolderChild.ParentId = null;
        _syncDbContext.Update(userFolderChild);
    }

    private void DeleteRecursively(LocalMember localUserFolderChild)
    {
        // Descendants are removed before the row itself.
        _syncDbContext.DeleteLocalMemberChildrenRecursively(localUserFolderChild.Id);
        _syncDbContext.Delete(localUserFolderChild);
    }
    #endregion

    #region CloudRoot Anpassung
    private void ConvertToNonTeamFolderStructureForCloud(GetMetadataResponse aliasFolder)
    {
        // SingleOrDefault throws if more than one root has an empty name; if none does, there is
        // nothing to convert.
        var oldEmptyRootFolder = _syncDbContext.GetByParentPid(null).SingleOrDefault(f => f.Name.Length == 0);
        if (oldEmptyRootFolder != null)
        {
            _syncDbContext.Delete(oldEmptyRootFolder);

            foreach (CloudMember rootFolderChild in _syncDbContext.GetByParentPid(oldEmptyRootFolder.Pid))
            {
                if (IsUsersFolder(rootFolderChild))
                    DeleteFoldersExceptAliasFromCloud(rootFolderChild);
                else
                    DeleteRecursively(rootFolderChild);
            }
        }

        EnsureAliasFolderForCloud(aliasFolder);
    }

    private void EnsureAliasFolderForCloud(GetMetadataResponse aliasFolder)
    {
        // Any remaining root counts, including a detached alias folder; SingleOrDefault throws if
        // more than one root exists.
        CloudMember? oldRoot = _syncDbContext.GetByParentPid(null).SingleOrDefault();
        if (oldRoot != null)
            return;

        CloudMember newRoot = _mapper.Map<CloudMember>(aliasFolder);
        // ParentPid is cleared so the mapped row is a root, whatever the metadata carried.
        newRoot.ParentPid = null;
        _syncDbContext.Insert(newRoot);
    }

    private void DeleteFoldersExceptAliasFromCloud(CloudMember userFolder)
    {
        foreach (CloudMember cloudUserFolderChild in _syncDbContext.GetByParentPid(userFolder.Pid))
        {
            if (IsAliasFolder(cloudUserFolderChild))
                MakeNewRoot(cloudUserFolderChild);
            else
                DeleteRecursively(cloudUserFolderChild);
        }

        _syncDbContext.Delete(userFolder);
    }

    private void MakeNewRoot(CloudMember folder)
    {
        folder.ParentPid = null;
        _syncDbContext.Update(folder);
    }

    private void DeleteRecursively(CloudMember cloudUserFolderChild)
    {
        _syncDbContext.DeleteCloudMemberChildrenRecursively(cloudUserFolderChild.Pid);
        _syncDbContext.Delete(cloudUserFolderChild);
    }
    #endregion

    private LocalMember? LocalRoot() => _aliasRoot.GetMainRoot();
}

/*
 * Renames the current user's alias folder and the matching snapshot records when the alias
 * changes. With team folder sync on, the old alias is found under the main root's "users" child in
 * the local snapshot, the folder is moved on disk, and then the local record and its cloud
 * counterpart get the new name and fresh hashes. With it off, nothing moves on disk and only the
 * main root record is renamed in the databases.
 */
using Common.DB.Models;
using Common.DB.Models.BaseModels;
using Common.Adapter;
using Common.Services.ExplorerService;
using Common.UserManagement;
using Core.DB;
using Core.Services;
using System.IO;

namespace App.Core.Services;

public class AliasFolderRenamer : IAliasFolderRenamer
{
    private readonly ILocalSnapshotRepository _localSnapshotRepository;
    private readonly ICloudSnapshotRepository _cloudSnapshotRepository;
    private readonly IUserCache _userCache;
    private readonly IDirectory _directory;
    private readonly IPath _path;
    private readonly IProcessKiller _processKiller;
    private readonly IHashSyncService _hashSyncService;
    private readonly IAliasRoot _aliasRoot;

    public AliasFolderRenamer(ILocalSnapshotRepository localSnapshotRepository, ICloudSnapshotRepository cloudSnapshotRepository, IUserCache userCache, IDirectory directory, IPath path, IProcessKiller processKiller, IHashSyncService hashSyncService, IAliasRoot aliasRoot)
    {
        _localSnapshotRepository = localSnapshotRepository;
        _cloudSnapshotRepository = cloudSnapshotRepository;
        _userCache = userCache;
        _directory = directory;
        _path = path;
        _processKiller = processKiller;
        _hashSyncService = hashSyncService;
        _aliasRoot = aliasRoot;
    }

    public void RenameAliasFolderIfChanged(string oldAlias, string newAlias)
    {
        // Equal aliases end here, so an unchanged alias touches neither disk nor database.
        if (oldAlias == newAlias)
        {
            return;
        }
        if (_userCache.GetCurrentUser().IsTeamFolderSyncEnabled)
        {
            RenameAliasFolder(oldAlias, newAlias);
        }
        else
        {
            RenameRootFolderInDb(newAlias);
        }
    }

    private void RenameAliasFolder(string oldAlias, string newAlias)
    {
        // Each lookup must succeed. A missing main root, "users" record or old alias record ends
        // the rename silently, before anything on disk changes.
        var mainRoot = _aliasRoot.GetMainRoot();
        if (mainRoot == null)
        {
            return;
        }
        var userRoot = _localSnapshotRepository.GetByParentAndName(mainRoot.Id, "users");
        if (userRoot == null)
        {
            return;
        }
        var oldMember = _localSnapshotRepository.GetByParentAndName(userRoot.Id, oldAlias);
        if (oldMember == null)
        {
            return;
        }

        // The folder is moved before the records are renamed. If the retried move throws, the
        // exception leaves this method before the database update runs.
        RenameAliasFolderOnFilesystem(oldAlias, newAlias);
        UpdateBaseMemberNameInDb(oldMember, newAlias);
    }

    private void RenameAliasFolderOnFilesystem(string oldAlias, string newAlias)
    {
        var usersFolder = _path.Combine(_userCache.GetCurrentUser().SyncFolderPath, "users");
        var oldAliasFolderPath = _path.Combine(usersFolder, oldAlias);
        var newAliasFolderPath = _path.Combine(usersFolder, newAlias);

        // The move runs only when the old folder exists and the new name is free. Otherwise
        // nothing moves, yet the caller still renames the records.
        if (_directory.Exists(oldAliasFolderPath) && !_directory.Exists(newAliasFolderPath))
        {
            try
            {
                _directory.Move(oldAliasFolderPath, newAliasFolderPath);
            }
            catch (IOException)
            {
                // An IOException triggers an Explorer restart and one more move attempt; a second
                // failure is not caught here.
                _processKiller.RestartExplorer();
                _directory.Move(oldAliasFolderPath, newAliasFolderPath);
            }
        }
    }

    private void RenameRootFolderInDb(string newAlias)
    {
        var mainRoot = _aliasRoot.GetMainRoot();
        if (mainRoot == null)
        {
            return;
        }
        UpdateBaseMemberNameInDb(mainRoot, newAlias);
    }

    private void UpdateBaseMemberNameInDb(LocalMember localMember, string newName)
    {
        // The name is set first because both hashes are computed from the member after the change.
        localMember.Name = newName;
        localMember.Nhash = _hashSyncService.GetNhashString(localMember);
        localMember.Mhash = _hashSyncService.GetMhash(localMember);
        _localSnapshotRepository.Update(localMember);

        // The cloud counterpart is matched by Pid. Without one, only the local record is renamed.
        var cloudMember = _cloudSnapshotRepository.GetByPid(localMember.Pid);
        if (cloudMember == null)
        {
            return;
        }
        cloudMember.Name = newName;
        cloudMember.Nhash = _hashSyncService.GetNhashString(cloudMember);
        cloudMember.Mhash = _hashSyncService.GetMhash(cloudMember);
        _cloudSnapshotRepository.Update(cloudMember);
    }
}

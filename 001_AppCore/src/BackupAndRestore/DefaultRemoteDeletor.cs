/*
 * Collects remote paths to delete and removes them all with one API request on Commit.
 */
using Core.API;
using Core.BackupAndRestore;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace App.Core.BackupAndRestore;

public class DefaultRemoteDeletor : IRemoteDeletor
{
    private readonly IPathMapper _pathMapper;
    private readonly IBackupApiService _backupApiService;
    private readonly List<string> _itemsToDelete;

    public DefaultRemoteDeletor(IPathMapper pathMapper, IBackupApiService backupApiService)
    {
        _pathMapper = pathMapper;
        _backupApiService = backupApiService;
        _itemsToDelete = [];
    }

    public async Task Commit()
    {
        // No request is sent when nothing is marked; the list is cleared only after the request
        // returns, so a failure keeps the paths for another Commit.
        if (_itemsToDelete.Any())
        {
            await _backupApiService.ExecuteWithAccessTokenAsync(new FilesystemDeleteByPath(_itemsToDelete.ToArray()));
            _itemsToDelete.Clear();
        }
    }

    public void MarkForDeletion(string localPath)
    {
        // Stored in remote form right away; duplicates are kept as they are.
        _itemsToDelete.Add(_pathMapper.LocalAbsoluteToRemoteRelative(localPath));
    }
}

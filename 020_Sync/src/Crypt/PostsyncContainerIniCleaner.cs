/*
 * After a sync, rechecks each ini entry the pre-sync collector kept, then empties the collector.
 * An entry whose parent folder is not a container in any sync data store has its ini invalidated.
 * An entry under a container whose crypt id differs, or whose luid is missing, has the ini at the
 * parent folder reset to that container's encrypted name.
 */
using System.Linq;
using Common.Adapter;
using Common.DB.Models;
using Core.Crypt;
using Core.Utils;
using Sync.Persistence.SDSManagement;

namespace Sync.Crypt;

public class PostsyncContainerIniCleaner : IPostsyncContainerIniCleaner
{
    private readonly IPresyncContainerIniCollector _collector;
    private readonly ILocalContainerIni _localContainerIni;
    private readonly ISyncDataStoreContainer _syncDataStoreContainer;
    private readonly IDirectory _directory;

    public PostsyncContainerIniCleaner(IPresyncContainerIniCollector collector, ILocalContainerIni localContainerIni,
        ISyncDataStoreContainer syncDataStoreContainer, IDirectory directory)
    {
        _collector = collector;
        _localContainerIni = localContainerIni;
        _syncDataStoreContainer = syncDataStoreContainer;
        _directory = directory;
    }

    public bool ShouldClean()
    {
        return _collector.Enumerate.Any();
    }

    public void CleanOrFixInis()
    {
        foreach (IFileSystemInfo ini in _collector.Enumerate)
        {
            var containerPath = ini.FullName;
            var parentPath = _directory.GetParent(containerPath).FullName;
            // Stores are searched in the order ExecuteOnAllStores returns them; the first non-null
            // entry at the parent path that is a container wins.
            var parent = _syncDataStoreContainer
                .ExecuteOnAllStores(store => store.GetEntryByPath(parentPath))
                .Where(member => member is not null)
                .FirstOrDefault(member => member.IsContainer());

            if (parent is null)
            {
                _localContainerIni.InvalidateIni(containerPath);
            }
            else if (_localContainerIni.ReadCryptId(containerPath) != parent.EncryptedName || HasNoValidLuid(containerPath))
            {
                _localContainerIni.ResetAndSave(parentPath, parent.EncryptedName);
            }
        }

        // Emptied afterwards, so ShouldClean stays false until new entries are collected.
        _collector.Clear();
    }

    private bool HasNoValidLuid(string iniPath)
    {
        return string.IsNullOrEmpty(_localContainerIni.ReadLuid(iniPath));
    }
}

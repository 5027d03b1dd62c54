/*
 * Enumerable, disposable cache of file system entries, with lookups by luid, file guid, id, parent
 * id and name. Entries can be added, updated by luid or id, and marked deleted.
 */
using Core.Models;
using Sync.Synchronization.SyncEngine;

namespace Sync.SyncEngine;

public interface IFastChangesetCache : IEnumerable<FileSystemEntry>, IDisposable
{
    void AddEntry(FileSystemEntry entry);

    FileSystemEntry? FindByLuid(string luid);

    FileSystemEntry? FindByFileGuid(string fileGuid);

    void MarkAsDeleted(FileSystemEntry entry);

    IEnumerable<FileSystemEntry> FindSiblingsByParentId(long parentId);

    FileSystemEntry? FindNoneEntryByNameAndParentId(string name, long parentId);

    void UpdateItemByLuid(FileSystemEntry item);

    void UpdateItemById(FileSystemEntry item);

    bool ContainsByParentIdAndNameCombination(long parentId, string name);

    FileSystemEntry? FindById(long id);
}

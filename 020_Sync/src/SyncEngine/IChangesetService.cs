/*
 * Applies changeset entries by kind, with batch handlers for create, move, rename, modify and
 * remove lists and single-entry handlers for create, remove and modify. Every handler works
 * against the IFastChangesetCache passed in, so one cache can be shared across calls. Only the
 * batch handlers take a cancellation token.
 */
using Common.DB.Models.BaseModels;
using Core.Models;
using Sync.Synchronization.SyncEngine;

namespace Sync.SyncEngine;

public interface IChangesetService
{
    void HandleChangesetCreate(IEnumerable<ChangeSetEntry> changeSetList, IFastChangesetCache fastChangesetCache, CancellationToken token);

    void HandleSingleCreate(FileSystemEntry fileSystemEntry, IFastChangesetCache fastChangesetCache);

    void HandleChangesetMove(IEnumerable<ChangeSetEntry> changeSetList, IFastChangesetCache fastChangesetCache, CancellationToken token);

    void HandleChangesetRename(IEnumerable<ChangeSetEntry> changeSetList, IFastChangesetCache fastChangesetCache, CancellationToken token);

    void HandleChangesetModify(IEnumerable<ChangeSetEntry> changeSetList, IFastChangesetCache fastChangesetCache, CancellationToken token);

    void HandleChangesetRemove(IEnumerable<ChangeSetEntry> changeSetList, IFastChangesetCache fastChangesetCache, CancellationToken token);

    void HandleSingleRemove(FileSystemEntry fileSystemEntry, IFastChangesetCache fastChangesetCache);

    /// <summary>
    /// Takes the entry as read from the file system.
    /// </summary>
    void HandleSingleModify(FileSystemEntry fileSystemEntryFromFileSystem, IFastChangesetCache fastChangesetCache);
}

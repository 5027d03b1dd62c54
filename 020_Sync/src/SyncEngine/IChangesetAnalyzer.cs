/*
 * Compares a file system snapshot against previously synced entries, keyed by string, to produce a
 * list of changeset entries.
 */
using Core.Models;
using Sync.Synchronization.SyncEngine;

namespace Sync.SyncEngine;

public interface IChangesetAnalyzer
{
    List<ChangeSetEntry> GetChangesetList(IEnumerable<FileSystemEntry> fileSnapshot, Dictionary<string, FileSystemEntry> syncedFileSystemEntries, CancellationToken token);
}

/*
 * Walks the stored local member tree from the entry at a start path and records a snapshot. The
 * snapshot holds a list of every visited entry in visit order, a dictionary of synced entries
 * keyed by LUID, and the start entry. Traversal is depth-first with an explicit stack, and
 * children are loaded from the store only as each node is popped.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Common.DB.Models;
using Core.Models;
using Core.Utils;
using Sync.Persistence;
using Sync.Synchronization.SyncEngine;

namespace Sync.SyncEngine
{
    public class SyncDataSnapshotBuilder : ISyncDataSnapshotBuilder
    {
        private readonly ISyncDataStore _syncDataStore;

        public SyncDataSnapshotBuilder(ISyncDataStore syncDataStore)
        {
            _syncDataStore = syncDataStore;
        }

        public LocalSyncDataSnapshot BuildLocalSyncDataSnapshot(CancellationToken cancellationToken, string startPath)
        {
            var list = new LinkedList<FileSystemEntry>();
            var synced = new Dictionary<string, FileSystemEntry>();
            // The start entry is converted with a null parent; each child gets its already
            // converted parent passed in.
            var start = _syncDataStore.GetEntryByPath(startPath).ConvertToFileSystemEntry(startPath, null);
            foreach (var fileSystemEntry in EnumerateLocalSyncData(start, cancellationToken, startPath))
            {
                cancellationToken.ThrowIfCancellationRequested();
                // The list and the dictionary each receive their own clone, so the two collections
                // never share an object.
                list.AddLast((FileSystemEntry) fileSystemEntry.Clone());
                if (IsSynced(fileSystemEntry))
                {
                    // Indexer assignment means a repeated LUID keeps the entry visited last
                    // instead of throwing.
                    synced[fileSystemEntry.Luid] = (FileSystemEntry) fileSystemEntry.Clone();
                }
            }

            return new LocalSyncDataSnapshot(list, synced, start);
        }

        private static bool IsSynced(IReadonlyLocalMember localMember)
        {
            // An entry counts as synced only with a non-empty LUID and a parent id, so the start
            // entry is included only if it has a ParentId.
            return !string.IsNullOrEmpty(localMember.Luid) && localMember.ParentId.HasValue;
        }

        private IEnumerable<FileSystemEntry> EnumerateLocalSyncData(FileSystemEntry start,
            CancellationToken cancellationToken, string startPath)
        {
            var stack = new Stack<FileSystemEntry>();
            stack.Push(start);
            while (stack.Any())
            {
                cancellationToken.ThrowIfCancellationRequested();
                var current = stack.Pop();
                yield return current;

                foreach (var child in _syncDataStore.GetLocalChildrenById(current.Id))
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    stack.Push(ConvertToFileSystemEntry(child, current, startPath));
                }
            }
        }

        private FileSystemEntry ConvertToFileSystemEntry(IReadonlyLocalMember localMember, FileSystemEntry parent,
            string startPath)
        {
            return localMember.ConvertToFileSystemEntry(startPath, parent);
        }
    }
}

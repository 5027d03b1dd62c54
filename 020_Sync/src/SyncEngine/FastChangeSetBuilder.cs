/*
 * Applies an analyzed change set to a cache seeded from the last used id and a local snapshot, and
 * returns the cache contents as a list of file-system entries. Remove-and-recreate pairs are
 * resolved first. The list is then sorted by path length, and the changeset service applies
 * creates, moves, renames, modifies and removes in that fixed order. Every step works on the same
 * cache, which is disposed when the build ends.
 */
using Core.Models;
using Sync.Synchronization.SyncEngine;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Sync.SyncEngine
{
    internal class FastChangeSetBuilder
    {
        private readonly FastChangeSetCacheFactory _fastChangeSetCacheFactory = new FastChangeSetCacheFactory();
        private readonly IChangesetService _changesetService;
        private readonly IRemoveRecreateCaseHandler _removeRecreateCaseHandler;

        public FastChangeSetBuilder(IChangesetService changesetService, IRemoveRecreateCaseHandler removeRecreateCaseHandler)
        {
            _changesetService = changesetService;
            _removeRecreateCaseHandler = removeRecreateCaseHandler;
        }

        public IList<FileSystemEntry> Build(CancellationToken token, long lastUsedId, LocalSyncDataSnapshot localSyncDataSnapshot, ChangeSetAnalysisResult changeSetAnalysisResultList)
        {
            // The cache is shared by every handler below and is disposed at the end of this block.
            using (var cache = _fastChangeSetCacheFactory.Create(token, lastUsedId, localSyncDataSnapshot))
            {
                // This step runs before sorting and before any other handler, so they all see its
                // changes to the list and the cache.
                _removeRecreateCaseHandler.HandleRemoveWithRecreate(changeSetAnalysisResultList, cache, token);

                changeSetAnalysisResultList.SortByPathLength();

                _changesetService.HandleChangesetCreate(changeSetAnalysisResultList, cache, token);
                _changesetService.HandleChangesetMove(changeSetAnalysisResultList, cache, token);
                _changesetService.HandleChangesetRename(changeSetAnalysisResultList, cache, token);
                _changesetService.HandleChangesetModify(changeSetAnalysisResultList, cache, token);
                _changesetService.HandleChangesetRemove(changeSetAnalysisResultList, cache, token);
                // ToList copies the cache contents before the using block disposes the cache.
                return cache.ToList();
            }
        }
    }
}

/*
 * Builds a changeset cache seeded with an id counter and fills it from a local sync snapshot, one
 * entry at a time, so the cache assigns missing ids and builds its indexes as each entry arrives.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Common.Extensions;
using Core.Models;
using Sync.Synchronization.SyncEngine;

namespace Sync.SyncEngine;

internal class FastChangeSetCacheFactory
{
    public IFastChangesetCache Create(CancellationToken token, long lastUsedId, LocalSyncDataSnapshot localSyncDataSnapshot)
    {
        var fastChangesetCache = new FastChangesetCache(lastUsedId);

        // Cancellation is checked before each entry, so a cancelled token stops filling partway
        // and the partly filled cache is not returned.
        InitializeCreateFastChangesetCache(token, localSyncDataSnapshot.Entries, fastChangesetCache);

        return fastChangesetCache;
    }

    private static void InitializeCreateFastChangesetCache(CancellationToken token,
        IEnumerable<FileSystemEntry> fileSystemEntries, IFastChangesetCache fastChangesetCache)
    {
        foreach (FileSystemEntry fileSystemEntry in fileSystemEntries)
        {
            token.ThrowIfCancellationRequested();

            try
            {
                fastChangesetCache.AddEntry(fileSystemEntry);
            }
            catch (Exception e)
            {
                // The failing entry's full text is stored in the exception's Data before
                // rethrowing, so the caller can see which entry broke; a bare throw keeps the
                // original stack trace.
                e.Data["entry"] = fileSystemEntry.ToFullString();
                throw;
            }
        }
    }
}

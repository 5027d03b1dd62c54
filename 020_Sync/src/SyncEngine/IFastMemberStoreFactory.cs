/*
 * Creates a fast member store over a given dictionary; values must be classes.
 */
using Sync.Synchronization.SyncEngine;

namespace Sync.SyncEngine;

public interface IFastMemberStoreFactory
{
    IFastMemberStore<TKey, TValue> Create<TKey, TValue>(Dictionary<TKey, TValue> fileSystemEntries)
              where TValue : class;
}

/*
 * Creates a FastMemberStore that uses the given dictionary directly, without copying it.
 */
using System.Collections.Generic;
using Common.DB.Models;
using Sync.Synchronization.SyncEngine;

namespace Sync.SyncEngine;

public class FastMemberStoreFactory : IFastMemberStoreFactory
{
    public IFastMemberStore<TKey, TValue> Create<TKey, TValue>(Dictionary<TKey, TValue> initialEntries) where TValue : class
    {
        return new FastMemberStore<TKey, TValue>(initialEntries);
    }
}

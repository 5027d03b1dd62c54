/*
 * Keyed store with find, list and remove. The in TKey and out TValue variance lets it be assigned
 * across related key and value types.
 */
using System.Collections.Generic;
using System.Collections.Concurrent;
using Common.Infrastructure;

namespace Sync.Synchronization.SyncEngine
{
    [NoIocRegistrationRequired]
    public interface IFastMemberStore<in TKey, out TValue> where TValue : class
    {
        TValue Find(TKey key);

        IEnumerable<TValue> GetAll();

        void Remove(TKey key);
    }
}

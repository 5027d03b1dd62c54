/*
 * Wraps a caller-supplied dictionary as a store with lookup that returns null on a missing key,
 * listing of all values, and removal. The dictionary is kept by reference, so removals here change
 * the caller's dictionary and changes there show here.
 */
using System.Collections.Generic;
using Common.DB.Models;
using Sync.Synchronization.SyncEngine;

namespace Sync.SyncEngine
{
    public class FastMemberStore<TKey, TValue> : IFastMemberStore<TKey, TValue>
where TValue : class
    {
        private readonly Dictionary<TKey, TValue> _internalDictionary;

        public FastMemberStore(Dictionary<TKey, TValue> fileSystemEntries)
        {
            _internalDictionary = fileSystemEntries;
        }

        public TValue? Find(TKey key)
        {
            // Checking first avoids KeyNotFoundException from the indexer.
            if (!_internalDictionary.ContainsKey(key))
            {
                return null;
            }

            return _internalDictionary[key];
        }

        public IEnumerable<TValue> GetAll()
        {
            return _internalDictionary.Values;
        }

        public void Remove(TKey key)
        {
            _internalDictionary.Remove(key);
        }
    }
}

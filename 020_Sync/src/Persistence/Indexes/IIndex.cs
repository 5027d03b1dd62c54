/*
 * Generic keyed index offering indexer access, explicit Insert, UpdateValue, Delete and Clear, and
 * UpdateKey, which re-keys an entry from oldKey to newKey. Keys and Values are exposed as
 * read-only collections, and Count as an int.
 */
using System.Collections.Generic;
using Common.Infrastructure;

namespace Sync.Persistence.Indexes;

[NoIocRegistrationRequired]
public interface IIndex<TKey, TValue>
{
    IReadOnlyCollection<TKey> Keys { get; }
    IReadOnlyCollection<TValue> Values { get; }
    int Count { get; }
    TValue this[TKey key] { get; set; }
    bool ContainsKey(TKey key);
    void Insert(TKey key, TValue value);
    void UpdateValue(TKey key, TValue value);
    void UpdateKey(TKey oldKey, TKey newKey);
    void Delete(TKey key);
    void Clear();
}

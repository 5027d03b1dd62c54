/*
 * Keeps an in-memory key/value index backed by one Dictionary. Inserts reject duplicate keys,
 * value updates overwrite, and a key move carries its value across.
 */
namespace Sync.Persistence.Indexes;

public class DictionaryIndex<TKey, TValue> : IIndex<TKey, TValue>
{
    private Dictionary<TKey, TValue> _dictionary = new Dictionary<TKey, TValue>();

    public IReadOnlyCollection<TKey> Keys => _dictionary.Keys;

    public IReadOnlyCollection<TValue> Values => _dictionary.Values;

    public TValue this[TKey key]
    {
        get => _dictionary[key];
        set => UpdateValue(key, value);
    }

    public int Count => _dictionary.Count;

    public bool ContainsKey(TKey key)
    {
        // Dictionary.ContainsKey throws on a null key, so a null key is answered with false
        // instead.
        return key != null! && _dictionary.ContainsKey(key);
    }

    public void Insert(TKey key, TValue value)
    {
        // Add throws on an existing key, unlike the indexer setter, which overwrites through
        // UpdateValue.
        _dictionary.Add(key, value);
    }

    public void UpdateValue(TKey key, TValue value)
    {
        _dictionary[key] = value;
    }

    public void UpdateKey(TKey oldKey, TKey newKey)
    {
        // Removing before adding lets UpdateKey(k, k) succeed. If oldKey is absent, the read
        // throws before anything changes.
        var value = _dictionary[oldKey];
        _dictionary.Remove(oldKey);
        _dictionary.Add(newKey, value);
    }

    public void Delete(TKey key)
    {
        _dictionary.Remove(key);
    }

    public void Clear()
    {
        // Keys and Values views taken earlier still point at the replaced dictionary.
        _dictionary = new Dictionary<TKey, TValue>();
    }
}

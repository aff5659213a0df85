/*
 * Read access over a key-value enumeration: membership test, non-throwing get, indexer and an int
 * count.
 */
namespace QuareFen.LocalStorage
{
    public interface IKeyValueLookup<TKey, TValue> : IKeyValueEnumerable<TKey, TValue>
    {
        bool ContainsKey(TKey key);

        bool TryGetValue(TKey key, out TValue value);

        TValue this[TKey key] { get; }

        int Count { get; }
    }
}

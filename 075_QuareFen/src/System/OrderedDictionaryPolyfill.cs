// Polyfill: the generic OrderedDictionary of newer .NET that .NET Framework 4.8 lacks (104's JSON context names it).
namespace System.Collections.Generic
{
    /// <summary>
    /// A dictionary that enumerates its entries in the order they were added.
    /// </summary>
    public class OrderedDictionary<TKey, TValue> : IDictionary<TKey, TValue>, IReadOnlyDictionary<TKey, TValue>
    {
        private readonly Dictionary<TKey, TValue> values = new Dictionary<TKey, TValue>();
        private readonly List<TKey> keys = new List<TKey>();

        public TValue this[TKey key]
        {
            get => values[key];
            set
            {
                if (!values.ContainsKey(key))
                {
                    keys.Add(key);
                }

                values[key] = value;
            }
        }

        public ICollection<TKey> Keys => keys.AsReadOnly();

        public ICollection<TValue> Values => keys.ConvertAll(key => values[key]);

        IEnumerable<TKey> IReadOnlyDictionary<TKey, TValue>.Keys => Keys;

        IEnumerable<TValue> IReadOnlyDictionary<TKey, TValue>.Values => Values;

        public int Count => keys.Count;

        public bool IsReadOnly => false;

        public void Add(TKey key, TValue value)
        {
            values.Add(key, value);
            keys.Add(key);
        }

        public void Add(KeyValuePair<TKey, TValue> item) => Add(item.Key, item.Value);

        public bool Remove(TKey key) => values.Remove(key) && keys.Remove(key);

        public bool Remove(KeyValuePair<TKey, TValue> item) => Contains(item) && Remove(item.Key);

        public void Clear()
        {
            values.Clear();
            keys.Clear();
        }

        public bool ContainsKey(TKey key) => values.ContainsKey(key);

        public bool Contains(KeyValuePair<TKey, TValue> item) =>
            values.TryGetValue(item.Key, out var value) && EqualityComparer<TValue>.Default.Equals(value, item.Value);

        public bool TryGetValue(TKey key, out TValue value) => values.TryGetValue(key, out value);

        public void CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex)
        {
            foreach (var item in this)
            {
                array[arrayIndex++] = item;
            }
        }

        public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
        {
            foreach (var key in keys)
            {
                yield return new KeyValuePair<TKey, TValue>(key, values[key]);
            }
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}

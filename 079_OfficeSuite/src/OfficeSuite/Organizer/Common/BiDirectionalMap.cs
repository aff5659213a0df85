using System.Collections;
using System.Collections.Generic;

namespace OfficeSuite.Organizer.Common
{
    /// <summary>
    /// Pairs that can be looked up from either side: Forward by key, Reverse by value.
    /// </summary>
    public class BiDirectionalMap<TKey, TValue> : IEnumerable<KeyValuePair<TKey, TValue>>
    {
        private readonly Dictionary<TKey, TValue> forward = new Dictionary<TKey, TValue>();
        private readonly Dictionary<TValue, TKey> reverse = new Dictionary<TValue, TKey>();

        public BiDirectionalMap()
        {
            Forward = new Indexer<TKey, TValue>(forward);
            Reverse = new Indexer<TValue, TKey>(reverse);
        }

        public Indexer<TKey, TValue> Forward { get; }

        public Indexer<TValue, TKey> Reverse { get; }

        public void Add(TKey key, TValue value)
        {
            forward.Add(key, value);
            reverse.Add(value, key);
        }

        public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator() => forward.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        /// <summary>
        /// One side of the map.
        /// </summary>
        public class Indexer<T1, T2>
        {
            private readonly Dictionary<T1, T2> dictionary;

            public Indexer(Dictionary<T1, T2> dictionary)
            {
                this.dictionary = dictionary;
            }

            public T2 this[T1 index] => dictionary[index];

            public bool Contains(T1 key) => dictionary.ContainsKey(key);
        }
    }
}

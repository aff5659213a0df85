/*
 * Pairs a key sequence with a dictionary of values so both can be passed as one
 * IKeyValueEnumerable. Pairs come out in the key sequence's order and are looked up again on every
 * enumeration.
 */
using QuareFen.LocalStorage;
using System.Collections;
using System.Collections.Generic;

namespace QuareFen.Configuration.LocalStorageSettings
{
    internal sealed class KeyValueEnumerable : IKeyValueEnumerable<Key, object>
    {
        private readonly IEnumerable<Key> keysToEnumerate;

        private readonly IDictionary<Key, object> valuesLookup;

        public KeyValueEnumerable(IEnumerable<Key> keysToEnumerate, IDictionary<Key, object> valuesLookup)
        {
            this.keysToEnumerate = keysToEnumerate;
            this.valuesLookup = valuesLookup;
        }

        public IEnumerable<Key> Keys => keysToEnumerate;

        public IEnumerator<KeyValuePair<Key, object>> GetEnumerator()
        {
            foreach (var key in keysToEnumerate)
            {
                // A key with no entry in valuesLookup throws KeyNotFoundException when it is
                // reached, so every enumerated key needs a value.
                yield return new KeyValuePair<Key, object>(key, valuesLookup[key]);
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}

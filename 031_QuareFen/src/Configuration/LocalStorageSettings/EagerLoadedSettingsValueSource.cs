using QuareFen.LocalStorage;
using System.Collections.Generic;

namespace QuareFen.Configuration.LocalStorageSettings
{
    /// <summary>
    /// <para>
    /// A <see cref="SettingsValueSource"/> whose cache is filled up front from a given set of key/value pairs.
    /// </para>
    /// <para>
    /// This is used for bulk loading the values from the Settings file(s) to the in-memory cache.
    /// </para>
    /// </summary>
    internal sealed class EagerLoadedSettingsValueSource : SettingsValueSource
    {
        /// <summary>
        /// Every pair is cached at construction, and later lookups read only that cache, so a key
        /// absent from the input never resolves.
        /// </summary>
        public EagerLoadedSettingsValueSource(IEnumerable<KeyValuePair<Key, object>> keyValues)
        {
            foreach (var kvp in keyValues)
            {
                AddCachedValue(kvp.Key, kvp.Value);
            }
        }

        public override bool TryGetValue<T>(Key key, out T value)
        {
            return TryGetCachedValue(key, out value);
        }
    }
}

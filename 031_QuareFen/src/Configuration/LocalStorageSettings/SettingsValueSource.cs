using QuareFen.LocalStorage;
using System.Collections.Generic;
using System.Linq;

namespace QuareFen.Configuration.LocalStorageSettings
{
    /// <summary>
    /// Tracks which keys were set, so that only those are written back. Both collections are
    /// created on first use.
    /// </summary>
    internal abstract class SettingsValueSource : IValueSource
    {

        /// <summary>
        /// Reads the dirty keys and values.
        /// </summary>
        public IKeyValueEnumerable<Key, object> GetDirtyKeyValues()
        {
            // With no SetValue yet the result is empty, not null. Reading does not clear the dirty
            // keys.
            var myDirtyKeys = (IEnumerable<Key>)this.dirtyKeys;

            if (myDirtyKeys == null)
            {
                myDirtyKeys = Enumerable.Empty<Key>();
            }

            return new KeyValueEnumerable(myDirtyKeys, this.cachedValues);
        }

        /// <summary>
        /// Sets a generic value.
        /// </summary>
        public void SetValue<T>(Key key, T value)
        {
            if (this.dirtyKeys == null)
            {
                this.dirtyKeys = new HashSet<Key>();
            }

            // A key set several times stays dirty once and keeps the last value.
            this.dirtyKeys.Add(key);
            this.AddCachedValue(key, value);
        }

        /// <summary>
        /// Gets a generic value.
        /// </summary>
        public abstract bool TryGetValue<T>(Key key, out T value);

        /// <summary>
        /// Caches the specified value.
        /// </summary>
        /// <param name="key">The key to cache.</param>
        /// <param name="value">The value to cache.</param>
        protected void AddCachedValue(Key key, object value)
        {
            if (this.cachedValues == null)
            {
                this.cachedValues = new Dictionary<Key, object>();
            }

            this.cachedValues[key] = value;
        }

        /// <summary>
        /// Returns false with default(T) when nothing is cached. A cached value is converted
        /// through TypeConverter.
        /// </summary>
        protected bool TryGetCachedValue<T>(Key key, out T value)
        {
            if (this.cachedValues != null && this.cachedValues.TryGetValue(key, out object internalValue))
            {
                value = TypeConverter.ConvertValue<T>(internalValue);

                return true;
            }

            value = default;
            return false;
        }

        /// <summary>
        /// Keys changed using SetValue.
        /// </summary>
        HashSet<Key> dirtyKeys;

        /// <summary>
        /// Values cached by setting/getting them.
        /// </summary>
        Dictionary<Key, object> cachedValues;
    }


}

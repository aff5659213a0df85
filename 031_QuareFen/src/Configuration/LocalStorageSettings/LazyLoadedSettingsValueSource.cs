using QuareFen.LocalStorage;
using System;
using System.Collections.Generic;

namespace QuareFen.Configuration.LocalStorageSettings
{
    /// <summary>
    /// <para>
    /// A <see cref="SettingsValueSource"/> that calls <see cref="SettingsService.TryGetValue{T}(Key, out T)"/> with each of the properties that are to be generated.
    /// </para>
    /// <para>
    /// It avoids excessive I/O when the same key is being requested multiple times by caching the request (or lack thereof) in a <see cref="SettingsValueSource"/>.
    /// </para>
    /// </summary>
    internal sealed class LazyLoadedSettingsValueSource : SettingsValueSource
    {
        private readonly SettingsService settingsService;

        private readonly HashSet<Key> readButNotFoundInStorageKeys = [];

        public LazyLoadedSettingsValueSource(SettingsService settingsService)
        {
            this.settingsService = settingsService;
        }

        public override bool TryGetValue<T>(Key key, out T value)
        {
            if (TryGetCachedValue(key, out value))
            {
                return true;
            }

            // Misses are remembered, so storage is queried at most once for a missing key. A value
            // that appears in storage later stays unseen by this source.
            if (readButNotFoundInStorageKeys.Contains(key))
            {
                return false;
            }

            // The miss set records keys regardless of T.
            if (!settingsService.TryGetValue<T>(key, out value))
            {
                readButNotFoundInStorageKeys.Add(key);
                return false;
            }

            // Successful reads are cached, so later calls for the key skip storage.
            AddCachedValue(key, value);
            return true;
        }
    }
}

/*
 * Typed key-value access to the app's local settings container, which each instance captures once
 * from EldaNixData.Current.
 */
using System.Collections.Generic;
using Windows.Storage;

namespace QuareFen.Windows
{
    public class LocalAppSettings : ILocalAppSettings
    {
        private readonly EldaNixDataContainer _settings = EldaNixData.Current.LocalSettings;

        public T Get<T>(string key)
        {
            // A missing key and a stored value of another type both return default, for example 0
            // when T is int.
            if (_settings.Values.TryGetValue(key, out var obj) && obj is T t)
            {
                return t;
            }

            return default;
        }

        public void Set<T>(string key, T value) => _settings.Values[key] = value;

        public bool Contains(string key) => _settings.Values.ContainsKey(key);

        public void Remove(string key) => _settings.Values.Remove(key);

        public void Clear() => _settings.Values.Clear();

        public IEnumerable<string> GetKeys() => _settings.Values.Keys;
    }
}

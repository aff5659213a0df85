// Polyfill: the Dictionary method of newer .NET that .NET Framework 4.8 lacks.
namespace System.Collections.Generic
{
    internal static class DictionaryPolyfills
    {
        /// <summary>
        /// Removes the key and hands out the value it had; false when the key is absent.
        /// </summary>
        public static bool Remove<TKey, TValue>(this Dictionary<TKey, TValue> dictionary, TKey key, out TValue value)
        {
            return dictionary.TryGetValue(key, out value) && dictionary.Remove(key);
        }
    }
}

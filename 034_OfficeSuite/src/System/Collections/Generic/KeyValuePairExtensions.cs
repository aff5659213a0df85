namespace System.Collections.Generic
{
    /// <summary>
    /// Polyfill of KeyValuePair's Deconstruct, which .NET Framework lacks, for foreach (var (key, value) in ...).
    /// </summary>
    internal static class KeyValuePairExtensions
    {
        public static void Deconstruct<TKey, TValue>(this KeyValuePair<TKey, TValue> pair, out TKey key, out TValue value)
        {
            key = pair.Key;
            value = pair.Value;
        }
    }
}

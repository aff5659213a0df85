// Polyfill: ConditionalWeakTable's AddOrUpdate of newer .NET, which .NET Framework 4.8 lacks.
namespace System.Runtime.CompilerServices
{
    internal static class ConditionalWeakTablePolyfills
    {
        public static void AddOrUpdate<TKey, TValue>(this ConditionalWeakTable<TKey, TValue> table, TKey key, TValue value)
            where TKey : class
            where TValue : class
        {
            table.Remove(key);
            table.Add(key, value);
        }
    }
}

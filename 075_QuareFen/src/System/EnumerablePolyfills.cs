// Polyfill: collection helpers of newer .NET that .NET Framework 4.8 lacks.
using System.Collections.Generic;

namespace System.Linq
{
    internal static class EnumerablePolyfills
    {
        /// <summary>
        /// Splits the sequence into arrays of <paramref name="size"/> items; the last may be shorter.
        /// </summary>
        public static IEnumerable<TSource[]> Chunk<TSource>(this IEnumerable<TSource> source, int size)
        {
            var chunk = new List<TSource>(size);
            foreach (TSource item in source)
            {
                chunk.Add(item);
                if (chunk.Count == size)
                {
                    yield return chunk.ToArray();
                    chunk.Clear();
                }
            }

            if (chunk.Count > 0)
            {
                yield return chunk.ToArray();
            }
        }

        /// <summary>
        /// Sorts the items in ascending order, by their default comparer or the one given.
        /// </summary>
        public static IOrderedEnumerable<T> Order<T>(this IEnumerable<T> source) => source.OrderBy(item => item);

        public static IOrderedEnumerable<T> Order<T>(this IEnumerable<T> source, IComparer<T> comparer) => source.OrderBy(item => item, comparer);

        /// <summary>
        /// Pairs the items of both sequences in order, as far as the shorter one goes.
        /// </summary>
        public static IEnumerable<(TFirst First, TSecond Second)> Zip<TFirst, TSecond>(this IEnumerable<TFirst> first, IEnumerable<TSecond> second) => first.Zip(second, (a, b) => (a, b));
    }
}

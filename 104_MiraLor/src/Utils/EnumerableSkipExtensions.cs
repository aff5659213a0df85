using System.Collections.Generic;

namespace MiraLor.Utils
{
    public static class EnumerableSkipExtensions
    {
        /// <summary>
        /// Every item but the last; an empty sequence stays empty.
        /// </summary>
        public static IEnumerable<T> SkipLast<T>(this IEnumerable<T> source)
        {
            using (var items = source.GetEnumerator())
            {
                if (!items.MoveNext())
                {
                    yield break;
                }

                var previous = items.Current;
                while (items.MoveNext())
                {
                    yield return previous;
                    previous = items.Current;
                }
            }
        }
    }
}

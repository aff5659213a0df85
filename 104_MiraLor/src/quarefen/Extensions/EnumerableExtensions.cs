using System.Collections.Generic;
using System.Linq;

namespace QuareFen.Extensions
{
    public static class EnumerableExtensions
    {
        /// <summary>
        /// True when both sequences hold the same items, whatever their order.
        /// </summary>
        public static bool SequenceCompare<T>(this IEnumerable<T> first, IEnumerable<T> second)
        {
            return first.Count() == second.Count() && !first.Except(second).Any() && !second.Except(first).Any();
        }
    }
}

using System;
using System.Linq;

namespace MiraLor.Utils
{
    public static class InExtensions
    {
        /// <summary>
        /// True when the value equals one of the given values: 4.In(4, 5) is true, 3.In(4, 5) false.
        /// </summary>
        public static bool In<T>(this T value, params T[] values)
        {
            return values.Contains(value);
        }
    }
}

using System;
using System.Linq;

namespace Synchronizer.Core
{
    /// <summary>
    /// Set checks on enum values, as the synchroniser's screens use them.
    /// </summary>
    public static class EnumExtensions
    {
        public static bool IsOneOf<T>(this T value, params T[] values) where T : Enum => values.Contains(value);
    }
}

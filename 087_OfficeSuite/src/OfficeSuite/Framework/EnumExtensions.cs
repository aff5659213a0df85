using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;

namespace OfficeSuite.Framework
{
    public static class EnumExtensions
    {
        /// <summary>
        /// The text of the member's [Description], or its name when it has none.
        /// </summary>
        public static string GetDescription(this Enum value)
        {
            string name = value.ToString();
            FieldInfo field = value.GetType().GetField(name);
            return field?.GetCustomAttribute<DescriptionAttribute>()?.Description ?? name;
        }

        /// <summary>
        /// The single-bit members of a flags value that are set in it, in the order the enum declares them.
        /// </summary>
        public static IEnumerable<T> GetFlagValues<T>(this T flags) where T : struct, Enum
        {
            ulong bits = Convert.ToUInt64(flags);
            foreach (T value in Enum.GetValues(typeof(T)))
            {
                ulong bit = Convert.ToUInt64(value);
                if (bit != 0 && (bit & (bit - 1)) == 0 && (bits & bit) == bit)
                {
                    yield return value;
                }
            }
        }
    }
}

namespace QuareFen.Utils
{
    using System;
    using System.Linq;

    public class EnumUtils
    {
        /// <summary>
        /// Checks whether an enum type contains a particular name case-insensitively.
        /// </summary>
        /// <param name="enumType">The enum to check.</param>
        /// <param name="name">The entry name to test.</param>
        /// <param name="stringComparison">The value to use when comparing.</param>
        /// <returns>True if the enum contains the specified entry.</returns>
        public static bool IsNameDefined(Type enumType, string name, StringComparison stringComparison = StringComparison.OrdinalIgnoreCase)
        {
            // Only names are compared, so numeric strings such as "1" never match; a non-enum type
            // makes GetNames throw ArgumentException.
            return Enum.GetNames(enumType).Any(definedName => definedName.Equals(name, stringComparison));
        }
    }
}

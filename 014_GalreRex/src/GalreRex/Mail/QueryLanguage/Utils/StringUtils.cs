/*
 * Does a case-insensitive, invariant-culture substring test. A null str gives false because null
 * >= 0 is false, and an empty subStr gives true.
 */
using System;
namespace OfficeSuite.Mail.QueryLanguage.Utils
{
    internal static class StringUtils
    {
        public static bool ContainsIgnoreCase(string? str, string subStr)
        {
            return str?.IndexOf(subStr, StringComparison.InvariantCultureIgnoreCase) >= 0;
        }
    }
}

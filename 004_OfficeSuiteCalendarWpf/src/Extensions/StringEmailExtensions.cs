/*
 * Makes sure an address carries a mailto: prefix, checked case-insensitively, and prepends it only
 * when it is missing.
 */
using System;

namespace OfficeSuite.Calendar.Wpf.Extensions
{
    internal static class StringEmailExtensions
    {
        public static string FilterEmail(this string email)
        {
            if (!email.ToLower().StartsWith("mailto:", StringComparison.InvariantCultureIgnoreCase))
            {
                return "mailto:" + email;
            }

            return email;
        }
    }
}

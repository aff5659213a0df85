/*
 * Checks an address against one case-insensitive pattern, returning false for null or for any
 * string that doesn't match it in full.
 */
using System;
using System.Text.RegularExpressions;

namespace OfficeSuite.Organizer.Core.Utils
{
    public static class MailValidation
    {
        public static bool IsValidEmailAddress(string emailAddress)
        {
            try
            {
                if (emailAddress == null)
                {
                    return false;
                }
                return Regex.IsMatch(emailAddress,
                    @"\A(?:[a-z0-9!#$%&'*+/=?^_`{|}~-]+(?:\.[a-z0-9!#$%&'*+/=?^_`{|}~-]+)*@(?:[a-z0-9](?:[a-z0-9-]*[a-z0-9])?\.)+[a-z0-9](?:[a-z0-9-]*[a-z0-9])?)\z",
                    RegexOptions.IgnoreCase);
            }
            catch (FormatException)
            {
                return false;
            }
        }
    }
}

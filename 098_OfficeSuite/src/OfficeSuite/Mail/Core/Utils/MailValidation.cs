using System.Text.RegularExpressions;

namespace OfficeSuite.Mail.Core.Utils
{
    public static class MailValidation
    {

        public static bool IsValidEmailAddress(string emailAddress) {
            try
            {
                if (emailAddress == null) return false;
                // Letters are matched case-insensitively; \A and \z anchor the whole string, and
                // the domain needs at least one dot, so "a@b" fails.
                return Regex.IsMatch(emailAddress,
                  @"\A(?:[a-z0-9!#$%&'*+/=?^_`{|}~-]+(?:\.[a-z0-9!#$%&'*+/=?^_`{|}~-]+)*@(?:[a-z0-9](?:[a-z0-9-]*[a-z0-9])?\.)+[a-z0-9](?:[a-z0-9-]*[a-z0-9])?)\z",
                  RegexOptions.IgnoreCase);
            }
            catch (System.FormatException)
            {
                return false;
            }
        }
    }
}

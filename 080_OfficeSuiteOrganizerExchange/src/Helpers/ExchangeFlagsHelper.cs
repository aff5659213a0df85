using System;
using System.Linq;
using OfficeSuite.Mail.Common.Enums;

namespace OfficeSuite.Organizer.Exchange.Helpers
{
    internal static class ExchangeFlagsHelper
    {
        /// <summary>
        /// The flags that an Exchange message holds (read, follow-up, replied, forwarded).
        /// </summary>
        private const MailMessageFlags ExchangeFlags = MailMessageFlags.Seen | MailMessageFlags.Flagged | MailMessageFlags.Answered | MailMessageFlags.Forwarded;

        /// <summary>
        /// Splits message flags into those an Exchange message holds, together, and the others, one by one.
        /// </summary>
        public static (MailMessageFlags flag, MailMessageFlags[] unsupportedFlags) GetExchangeFlags(MailMessageFlags flags)
        {
            MailMessageFlags[] unsupportedFlags = Enum.GetValues(typeof(MailMessageFlags)).Cast<MailMessageFlags>()
                .Where(f => f != MailMessageFlags.None && (f & ExchangeFlags) == 0 && flags.HasFlag(f))
                .ToArray();
            return (flags & ExchangeFlags, unsupportedFlags);
        }
    }
}

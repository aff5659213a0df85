/*
 * Decides whether a calendar sender is on a fixed allow list holding a single address.
 */
using System.Collections.Generic;
using System.Linq;
using OfficeSuite.Organizer.Common;
using OfficeSuite.Organizer.Core.ServiceInterfaces;

namespace OfficeSuite.Organizer.Core.Services
{
    internal class EmailAddressWhitelistService : IEmailAddressWhitelistService
    {
        public IEnumerable<string> GetCalendarWhitelistedSenders()
        {
            return new List<string>
            {
                "noreply@email.apple.com"
            };
        }

        /// <summary>
        /// Null or empty gives false. The sender is lowercased culture-sensitively and then matched
        /// exactly, so mixed-case input still matches the lowercase entry; a fresh list is built on
        /// every call.
        /// </summary>
        public bool IsCalendarSenderWhitelisted(string sender)
        {
            var isCalendarSenderWhitelisted = false;
            if (!string.IsNullOrEmpty(sender))
            {
                isCalendarSenderWhitelisted = GetCalendarWhitelistedSenders().Contains(sender.ToLower());
            }

            return isCalendarSenderWhitelisted;
        }
    }
}

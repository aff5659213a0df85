/*
 * Lists whitelisted calendar senders and tests whether one sender is among them.
 */
using System.Collections.Generic;

namespace OfficeSuite.Organizer.Core.ServiceInterfaces
{
    public interface IEmailAddressWhitelistService
    {
        IEnumerable<string> GetCalendarWhitelistedSenders();

        bool IsCalendarSenderWhitelisted(string sender);
    }
}

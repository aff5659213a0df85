/*
 * Answers whether one mail address is a trusted sender, and adds a batch of addresses to the
 * trusted senders asynchronously.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace OfficeSuite.Organizer.Common.Interfaces
{
    public interface ISecurityPolicy
    {
        bool IsTrustedSender(string mailAddress);
        Task AddTrustedSendersAsync(IEnumerable<string> mailAddresses);
    }
}

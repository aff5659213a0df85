/*
 * Returns extra headers, keyed by string, for one message of the given account.
 */
using OfficeSuite.Organizer.Common.Data;
using System.Collections.Generic;
using System.Xml.XPath;

namespace OfficeSuite.Organizer.Core.ServiceInterfaces
{
    public interface IMailMessageAdditionalHeadersProvider
    {
        IReadOnlyDictionary<string, string> GetAdditionalHeaders(
            Account account,
            ulong messageId);
    }
}

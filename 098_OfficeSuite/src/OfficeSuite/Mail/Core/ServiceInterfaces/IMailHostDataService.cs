using OfficeSuite.Mail.Common.DataTransfer;
using System.Collections.Generic;

namespace OfficeSuite.Mail.Core.ServiceInterfaces;

/// <summary>
/// Finds known server settings for the host part of an address.
/// </summary>
public interface IMailHostDataService
{
    IEnumerable<MailHostData> GetMailHostDataMatches(string emailHost);
}

/*
 * Exposes a single parameterless call that returns the MailProviderData.
 */
using OfficeSuite.Mail.Common.DataTransfer;

namespace OfficeSuite.Mail.Core.ServiceInterfaces;

public interface IMailProviderDataService
{
    MailProviderData GetMailProviderData();
}

/*
 * Read-only view of a mail account's type and address.
 */
using OfficeSuite.Mail.Common.Enums;

namespace OfficeSuite.Mail.Core
{
    public interface IMailAccountContext
    {
        MailAccountType MailAccountType { get; }

        string MailAddress { get; }
    }
}

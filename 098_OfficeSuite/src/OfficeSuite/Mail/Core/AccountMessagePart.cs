using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Organizer.Common.Data;

namespace OfficeSuite.Mail.Core;

/// <summary>
/// A message part together with the account whose store holds it.
/// </summary>
public class AccountMessagePart
{
    public AccountMessagePart(Account account, MailMessagePart messagePart)
    {
        Account = account;
        MessagePart = messagePart;
    }

    public Account Account { get; }

    public MailMessagePart MessagePart { get; }
}

using OfficeSuite.Organizer.Common.Data;

namespace OfficeSuite.Mail.Core;

/// <summary>
/// A message part of an account's store, named by its account and its id there.
/// </summary>
public class AccountMessagePartId
{
    public AccountMessagePartId(Account account, ulong messagePartId)
    {
        Account = account;
        MessagePartId = messagePartId;
    }

    public Account Account { get; }

    public ulong MessagePartId { get; }
}

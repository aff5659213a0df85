/*
 * Holds an immutable grouping that pairs an account with a numeric id and a display name, all
 * fixed at construction.
 */
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Core.Interfaces;

namespace OfficeSuite.Contacts.Core.Data;

public class AccountGroup : IAccountGroup
{
    public AccountGroup(Account account, ulong id, string name)
    {
        Account = account;
        Id = id;
        Name = name;
    }

    public Account Account { get; }
    public ulong Id { get; }
    public string Name { get; }
}

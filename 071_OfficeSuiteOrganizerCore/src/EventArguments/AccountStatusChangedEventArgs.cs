/*
 * Immutable account and account type pair for status changes; unlike the sibling types, it does
 * not derive from EventArgs.
 */
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Common.Enums;

namespace OfficeSuite.Organizer.Core.EventArguments;

public class AccountStatusChangedEventArgs(Account account, AccountType accountType)
{
    public Account Account { get; } = account;

    public AccountType AccountType { get; } = accountType;
}

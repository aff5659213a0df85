/*
 * Authentication error event data that adds the account and its account type to the message and
 * connection type held by the base class.
 */
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Common.EventArguments;

namespace OfficeSuite.Organizer.Core.EventArguments;

public class AccountAuthenticationErrorEventArgs(AccountType accountType, Account account, string message, ConnectionType connectionType) : AuthenticationErrorEventArgs(message, connectionType)
{
    public AccountType AccountType { get; } = accountType;

    public Account Account { get; } = account;
}

/*
 * Event data carrying an account and its account type for a server-busy notification.
 */
using System;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Common.Enums;

namespace OfficeSuite.Organizer.Core.EventArguments;

public class AccountServerBusy(Account account, AccountType accountType) : EventArgs
{
    public Account Account { get; } = account;

    public AccountType AccountType { get; } = accountType;
}

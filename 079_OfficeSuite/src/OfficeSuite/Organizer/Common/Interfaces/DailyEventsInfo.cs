/*
 * Positional record grouping account counts, mail domains, a premium flag and flags for which
 * account kinds exist, with record value equality.
 */
using System.Collections.Generic;

namespace OfficeSuite.Organizer.Common.Interfaces;

public record DailyEventsInfo(
    int MailListViewMode,
    int TotalAccountsCount,
    int OnlineAccountsCount,
    IEnumerable<string> MailAccountDomains,
    bool IsPremiumUser,
    bool HasImapAccount,
    bool HasPop3Account,
    bool HasExchangeAccount,
    bool HasGraphAccount,
    bool HasEwsAccounts
)
{ }

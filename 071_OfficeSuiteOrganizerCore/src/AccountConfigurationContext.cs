/*
 * Holds the account configurations that one account setup works on, together with a display name
 * and an OAuth result that callers set later.
 */
using System.Collections.Generic;
using System.Linq;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Core.Interfaces;
using OfficeSuite.OAuth2;

namespace OfficeSuite.Organizer.Core;

public class AccountConfigurationContext
{
    public AccountConfigurationContext(IReadOnlyList<IAccountConfiguration> accountConfigurations)
    {
        AccountConfigurations = accountConfigurations;

        // Bitwise OR of every configuration's account type; an empty list yields
        // default(AccountType), because Aggregate has a seed.
        AccountType = AccountConfigurations.Select(x => x.AccountType).Aggregate(default(AccountType), (a, b) => a | b);
    }

    public AccountType AccountType { get; }

    public string DisplayName { get; set; }

    public OAuthResult OAuthResult { get; set; }

    public IReadOnlyList<IAccountConfiguration> AccountConfigurations { get; }
}

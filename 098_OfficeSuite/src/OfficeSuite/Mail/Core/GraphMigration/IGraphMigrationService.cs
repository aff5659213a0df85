/*
 * Queries over EWS accounts: a flag for whether any exist, a reconnect check for one account, and
 * a read-only list of the accounts that need a reconnect.
 */
using System.Collections.Generic;

namespace OfficeSuite.Mail.Core.GraphMigration;

public interface IGraphMigrationService
{
    bool HasEwsAccounts { get; }
    bool NeedsReconnect(IMailAccount account);
    IReadOnlyList<IMailAccount> GetAccountsNeedingReconnect();
}

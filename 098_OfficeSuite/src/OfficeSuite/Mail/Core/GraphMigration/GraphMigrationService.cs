/*
 * Decides which mail accounts must reconnect for Graph migration. An account qualifies only when
 * it is an Optimized account on a Microsoft365Exchange server and the configuration reports
 * migration enabled. HasEwsAccounts tests the same account kind but ignores that setting.
 */
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.Interfaces;

namespace OfficeSuite.Mail.Core.GraphMigration;

public class GraphMigrationService : IGraphMigrationService
{
    private readonly IMailApplication application;
    private readonly IGraphMigrationConfigurationProvider configurationProvider;

    public GraphMigrationService(IMailApplication application, IGraphMigrationConfigurationProvider configurationProvider)
    {
        this.application = application;
        this.configurationProvider = configurationProvider;
    }

    /// <summary>
    /// The provider is asked again on each access; nothing is cached here.
    /// </summary>
    private bool IsMigrationEnabled => configurationProvider.GetGraphMigrationConfig().IsEnabled;

    public bool HasEwsAccounts
    {
        get
        {
            bool hasEws = false;
            // The loop stops at the first matching account; no accounts, or none matching, yields
            // false.
            foreach (var account in application.UserAccounts)
            {
                var mailAccount = application.GetMailAccount(account);
                if (IsCloudExchange(mailAccount))
                {
                    hasEws = true;
                    break;
                }
            }

            return hasEws;
        }
    }

    public bool NeedsReconnect(IMailAccount? account)
    {
        return IsMigrationEnabled && IsCloudExchange(account);
    }

    private static bool IsCloudExchange(IMailAccount? account)
    {
        // A null account counts as not qualifying, so callers need no null check.
        return account != null &&
               account.MailAccountType == MailAccountType.Optimized &&
               account.ServerProviderType == ServerProviderType.Microsoft365Exchange;
    }

    public IReadOnlyList<IMailAccount> GetAccountsNeedingReconnect()
    {
        var result = new List<IMailAccount>();

        // When migration is disabled, the account walk is skipped and an empty list is returned
        // rather than null.
        if (!IsMigrationEnabled)
        {
            return result;
        }

        foreach (var account in application.UserAccounts)
        {
            var mailAccount = application.GetMailAccount(account);
            if (NeedsReconnect(mailAccount))
            {
                result.Add(mailAccount);
            }
        }

        return result;
    }
}

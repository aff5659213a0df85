/*
 * Records configured account types as one flags value in account settings, runs registered
 * configurators for the types being added, and loads accounts for the flags that value holds. Each
 * Configure method ORs flags in and none clears any; factories for configurators and loaders are
 * called anew on every configure or load.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OfficeSuite.Organizer.Common;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Core.Interfaces;
using OfficeSuite.Organizer.Core.ServiceInterfaces;

namespace OfficeSuite.Organizer.Core.Services
{
  internal class AccountSetupService : IAccountSetupService, IAccountLoader, IAccountConfigurationService
  {
    private readonly IAccountSettingsService accountSettingsService;
    private readonly IAccountTypeMapProvider accountTypeMapProvider;
    private readonly Dictionary<AccountType, Func<IAccount>> accountLoaders;
    private readonly Dictionary<AccountType, Func<IAccountConfigurator>> accountConfigurators;

    public AccountSetupService(
      IAccountSettingsService accountSettingsService,
      IAccountTypeMapProvider accountTypeMapProvider,
      Dictionary<AccountType, Func<IAccount>> accountsFactory,
      Dictionary<AccountType, Func<IAccountConfigurator>> accountConfiguratorsFactory)
    {
      this.accountSettingsService = accountSettingsService;
      this.accountTypeMapProvider = accountTypeMapProvider;
      this.accountLoaders = accountsFactory;
      this.accountConfigurators = accountConfiguratorsFactory;
    }

    public void Configure<TAccountContext>(TAccountContext context) where TAccountContext : CreateAccountContext
    {
      var oldAccountType = this.accountSettingsService.GetValue<AccountType>(AccountSettingsDefinitions.AccountType);

      // Flags are merged, e.g. stored 1 with context 2 gives 3, so earlier account types stay
      // configured.
      AccountType newAccountType = oldAccountType | context.AccountType;
      this.accountSettingsService.SetValue(AccountSettingsDefinitions.AccountType, newAccountType);

      foreach (AccountType configurationType in this.accountConfigurators.Keys)
      {
        // Only configurators whose type is set in this context's type run with this context.
        if (configurationType != AccountType.None && context.AccountType.HasFlag(configurationType))
        {
          this.accountConfigurators[configurationType]().Configure(context);
        }
      }
    }

    public void Configure(IAccountConfigurationContext configuratorContext)
    {
      // Wraps the single context in a one-entry dictionary keyed by its own type; the bool result
      // is dropped.
      this.Configure(new Dictionary<AccountType, IAccountConfigurationContext>() { { configuratorContext.AccountType, configuratorContext } });
    }

    public bool Configure(IReadOnlyDictionary<AccountType, IAccountConfigurationContext> accountContexts)
    {
      // ORs all keys, e.g. keys 1 and 4 give 5; an empty dictionary or one keyed only by None
      // gives None and returns false without touching settings.
      AccountType createAccountTypes = accountContexts.Keys.Aggregate(AccountType.None, (AccountType a, AccountType b) => a | b);

      if (createAccountTypes != AccountType.None)
      {
        AccountType currentAccountType = this.accountSettingsService.GetValue<AccountType>(AccountSettingsDefinitions.AccountType);

        AccountType newAccountType = currentAccountType | createAccountTypes;
        this.accountSettingsService.SetValue(AccountSettingsDefinitions.AccountType, newAccountType);

        // Tracks types already configured so a context reachable through several parent contexts
        // is configured once.
        var alreadyConfiguredAccounts = new HashSet<AccountType>();
        foreach (AccountType configurationType in this.accountConfigurators.Keys.Where(key => key != AccountType.None))
        {
          if (createAccountTypes.HasFlag(configurationType))
          {
            // GetConfigurations(true) includes the context itself; each returned configuration is
            // run by the configurator for its own type, which must exist or the indexer throws
            // KeyNotFoundException.
            foreach (var context in accountContexts[configurationType].GetConfigurations(true).Where(ac => !alreadyConfiguredAccounts.Contains(ac.AccountType)))
            {
              AccountType type = context.AccountType;
              this.accountConfigurators[type]().Configure(context);
              alreadyConfiguredAccounts.Add(context.AccountType);
            }
          }
        }

        return true;
      }

      return false;
    }

    public IEnumerable<IAccount> LoadAccounts()
    {
      var currentAccountType = this.accountSettingsService.GetValue<AccountType>(AccountSettingsDefinitions.AccountType);

      var accounts = new List<IAccount>();

      // Iterates configurator keys, not loader keys, so only types with a configurator are loaded;
      // None is skipped since HasFlag(None) always holds.
      foreach (AccountType accountType in this.accountConfigurators.Keys)
      {
        if (accountType != AccountType.None && currentAccountType.HasFlag(accountType))
        {
          IAccount account = this.LoadAccountInternal(accountType);
          // A type with a configurator but no loader adds a null entry here.
          accounts.Add(account);
        }
      }

      return accounts;
    }

    private IAccount LoadAccountInternal(AccountType accountType)
    {
      IAccount result = null;
      if (this.accountLoaders.ContainsKey(accountType))
      {
        result = this.accountLoaders[accountType]();
      }

      return result;
    }

    public IAccount LoadAccount(AccountType accountType)
    {
      IAccount result = null;
      var configuredAccountType = this.accountSettingsService.GetValue<AccountType>(AccountSettingsDefinitions.AccountType);
      // HasFlag(None) is always true, so None skips the settings check and depends only on a
      // loader for None.
      if (configuredAccountType.HasFlag(accountType))
      {
        result = this.LoadAccountInternal(accountType);
      }

      return result;
    }
  }
}

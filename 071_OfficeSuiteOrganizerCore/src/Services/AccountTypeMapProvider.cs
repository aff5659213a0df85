/*
 * Looks up account type mappings in both directions, by account type enum value and by mapped CLR
 * type, using two dictionaries built once at construction.
 */
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using System;
using System.Collections.Generic;
using System.Linq;

namespace OfficeSuite.Organizer.Core.Services
{
  internal class AccountTypeMapProvider : IAccountTypeMapProvider
  {
    readonly Dictionary<AccountType, AccountTypeMapping> mappingsByAccountType;
    readonly Dictionary<Type, AccountTypeMapping> mappingsByMappedAccountType;

    public AccountTypeMapProvider(Dictionary<AccountType,AccountTypeMapping> registrations)
    {
      this.mappingsByAccountType = registrations;
      // ToDictionary throws ArgumentException if two mappings share a mapped type, so that type
      // must be unique across registrations too.
      this.mappingsByMappedAccountType = registrations.ToDictionary(k => k.Value.MappedAccountType, k => k.Value);
    }

    public AccountTypeMapping GetMappingByAccountType(AccountType accountType)
    {
      if (this.mappingsByAccountType.ContainsKey(accountType))
      {
        return this.mappingsByAccountType[accountType];
      }

      // Missing keys raise a plain Exception naming the account type rather than returning null.
      throw new Exception($"Could not find mapping for account type '{accountType.ToString()}'");
    }

    public AccountTypeMapping GetMappingByMappedAccountType(Type mappedAccountType)
    {
      if (this.mappingsByMappedAccountType.ContainsKey(mappedAccountType))
      {
        return this.mappingsByMappedAccountType[mappedAccountType];
      }

      throw new Exception($"Could not find mapping for account type '{mappedAccountType.ToString()}'");
    }
  }
}

/*
 * Builds an account type map provider: the callback fills a fresh mapping collection, which is
 * then turned into a provider for lookups.
 */
using OfficeSuite.Organizer.Core.Interfaces;
using OfficeSuite.Organizer.Core.Services;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using System;

namespace OfficeSuite.Organizer.Core
{
  public static class AccountTypeMapBuilder
  {
    public static IAccountTypeMapProvider BuildMappingProvider(
        Action<IAccountTypeMapCollection> addMappings)
    {
      var collection = new AccountTypeMapCollection();
      addMappings(collection);
      return collection.BuildProvider();
    }
  }
}

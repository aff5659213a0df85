/*
 * Gathers mappings keyed by account type, then turns them into a lookup provider.
 */
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Core.Interfaces;
using OfficeSuite.Organizer.Core.Services;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using System.Collections.Generic;

namespace OfficeSuite.Organizer.Core
{
  /// <summary>
  /// A class that helps to create a <see cref="IAccountTypeMapProvider"/>.
  /// </summary>
  internal sealed class AccountTypeMapCollection : IAccountTypeMapCollection
  {
    /// <inheritdoc/>
    public void Add(AccountTypeMapping mapping)
    {
      // Dictionary.Add throws ArgumentException when the account type is already mapped, so each
      // type can be added once.
      this.mappings.Add(mapping.AccountType, mapping);
    }

    public void AddRange(IEnumerable<AccountTypeMapping> mappings)
    {
      foreach (AccountTypeMapping mapping in mappings)
      {
        this.Add(mapping);
      }
    }

    public IAccountTypeMapProvider BuildProvider()
    {
      // The provider keeps this dictionary itself and builds its reverse index from it once.
      return new AccountTypeMapProvider(this.mappings);
    }

    private Dictionary<AccountType, AccountTypeMapping> mappings = new Dictionary<AccountType, AccountTypeMapping>();
  }
}

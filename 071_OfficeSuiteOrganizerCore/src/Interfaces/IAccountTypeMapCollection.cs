/*
 * Add-only collection contract for registering AccountTypeMapping entries one at a time or in
 * bulk.
 */
using System.Collections.Generic;

namespace OfficeSuite.Organizer.Core.Interfaces
{
    public interface IAccountTypeMapCollection
    {
        void Add(AccountTypeMapping mapping);

        void AddRange(IEnumerable<AccountTypeMapping> mappings);
    }
}

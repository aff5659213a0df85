/*
 * Reports an integer version for an account store of a given kind and schema, or for the
 * application store.
 */
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Storage.Enums;

namespace OfficeSuite.Organizer.Storage.Interfaces
{
    public interface IStorageVersioningProvider
    {
        int GetAccountStoreVersion(Account account, DbContextType dbContextType, string schema);

        int GetApplicationStoreVersion();
    }
}

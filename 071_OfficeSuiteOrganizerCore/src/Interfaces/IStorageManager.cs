using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Storage;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace OfficeSuite.Organizer.Core.Interfaces
{
    /// <summary>
    /// Represents the storage manager for an account.
    /// </summary>
    public interface IStorageManager
    {
        /// <summary>
        /// Migrates the application's settings
        /// </summary>
        IEnumerable<MigrationResult> MigrateApplicationStorage();

        /// <summary>
        /// Migrates the account's stores
        /// </summary>
        IEnumerable<MigrationResult> MigrateAccountStorage(Account account);

        /// <summary>
        /// Removes the account's storage directory with all its artifacts and all DB versions
        /// </summary>
        Task DeleteAccountStorageAsync(Account account);

        /// <summary>
        /// Removes the account's mail storage directory with all its artifacts and all DB versions
        /// </summary>
        void DeleteAccountMailStorage(Account account);

        /// <summary>
        /// Removes the account's calendar storage directory with all its artifacts and all DB versions
        /// </summary>
        void DeleteAccountCalendarStorage(Account account);

        /// <summary>
        /// Removes the account's contacts storage directory with all its artifacts and all DB versions
        /// </summary>
        void DeleteAccountContactsStorage(Account account);
    }
}

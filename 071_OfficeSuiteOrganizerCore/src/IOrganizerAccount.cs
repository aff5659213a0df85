using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Core.Enums;
using OfficeSuite.Organizer.Data;
using OfficeSuite.Organizer.Storage;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace OfficeSuite.Organizer.Core
{
    /// <summary>
    /// An account that groups sub-accounts (mail, calendar, contacts) and enumerates them as
    /// IAccount instances. Call Load before Run, and after ShutdownAsync use nothing else on it.
    /// </summary>
    public interface IOrganizerAccount : IHasAccount, IEnumerable<IAccount>
    {
        /// <summary>
        /// The account and its sub-accounts type of this account.
        /// </summary>
        AccountType AccountType { get; }

        /// <summary>
        /// The order in the account list.
        /// </summary>
        int AccountOrder { get; set; }

        /// <summary>
        /// Indicates whether this account represents a local account.
        /// </summary>
        bool IsLocal { get; }

        /// <summary>
        /// Indicates whether this account is a temp account
        /// </summary>
        bool IsTemp { get; }

        /// <summary>
        /// Loads necessary information about the account from the storage
        /// </summary>
        void Load();

        /// <summary>
        /// Hooks active sub-accounts and subscribes them to required events 
        /// and prepares them to run. Call this method only once the accounts 
        /// have been loaded (i.e. Load has been called).
        /// </summary>
        void Run();

        /// <summary>
        /// Returns the sub-account of the specified type or null if not found.
        /// </summary>
        T GetAccount<T>() where T : class;

        /// <summary>
        /// Processes the migration results
        /// </summary>
        /// <param name="migrationResults">The migration result of each store in the account.</param>
        void ProcessMigrationResults(IEnumerable<MigrationResult> migrationResults);

        /// <summary>
        /// Stops sub-accounts from running. This method is to be called before
        /// deleting the account in order to clearly shutdown things, then releases
        /// referecnes to sub-accounts. Those subaccounts are not valid after this,
        /// so don't call anything else on this class.
        /// </summary>
        Task ShutdownAsync();

        /// <summary>
        /// Shuts down access to the database.
        /// </summary>
        Task DisconnectFromDatabaseAsync();

        /// <summary>
        /// If credentials are saved, delete them.
        /// </summary>
        Task DeleteAccountCredentialsAsync();

        /// <summary>
        /// Starts multiple utilities for the account.
        /// </summary>
        Task StartLocalServicesAsync();

        /// <summary>
        /// Stops multiple utilities for the account.
        /// </summary>
        Task StopLocalServicesAsync();

        /// <summary>
        /// Goes online
        /// </summary>
        Task GoOnlineAsync(System.Threading.CancellationToken cancellationToken = default);

        /// <summary>
        /// Goes offline
        /// </summary>
        Task GoOfflineAsync(OfflineReason offlineReason,
                                System.Threading.CancellationToken cancellationToken = default);

    }
}

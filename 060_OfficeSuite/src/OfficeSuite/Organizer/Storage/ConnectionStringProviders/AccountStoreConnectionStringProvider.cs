/*
 * Builds SQLite connection strings for one account's database file, whose path is fixed at
 * construction. Each call starts from the shared base defaults and adds the path and the caller's
 * read-only flag.
 */
using System.Data.SQLite;
using OfficeSuite.Organizer.Storage.Entities;
using OfficeSuite.Storage;

namespace OfficeSuite.Organizer.Storage.ConnectionStringProviders
{
    public class AccountStoreConnectionStringProvider : SQLiteConnectionStringProvider
    {
        private readonly Account accountId;
        private readonly string databasePath;

        public AccountStoreConnectionStringProvider(string databasePath, Account accountId)
        {
            this.accountId = accountId;
            this.databasePath = databasePath;
        }

        public override string GetConnectionString(DbConnectionParams connParams)
        {
            var connStringBuilder = GetConnectionStringBuilder();

            // The path is used exactly as passed in, with no joining to a data directory, so the
            // caller must supply a full or resolvable file path.
            connStringBuilder.DataSource = databasePath;
            connStringBuilder.ReadOnly = connParams.ReadOnly;
            
            return connStringBuilder.ToString();            
        }
    }
}

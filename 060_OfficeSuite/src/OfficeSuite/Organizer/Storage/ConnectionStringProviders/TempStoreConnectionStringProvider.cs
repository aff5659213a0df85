/*
 * Builds the connection string for the main temporary database in the configured data directory.
 * It takes the read-only flag from each request and otherwise uses the base defaults.
 */
using System.Data.SQLite;
using OfficeSuite.Organizer.Configuration;
using OfficeSuite.Storage;

namespace OfficeSuite.Organizer.Storage.ConnectionStringProviders
{
    public class TempStoreConnectionStringProvider : SQLiteConnectionStringProvider
    {
        private readonly IGlobalSettings settings;

        public TempStoreConnectionStringProvider(IGlobalSettings settings)
        {
            this.settings = settings;
        }

        public override string GetConnectionString(DbConnectionParams connParams)
        {
            var connStringBuilder = GetConnectionStringBuilder();
            
            // Works like the preferences provider but reads the "main" name from the temporary
            // database map instead. The two stores therefore sit side by side in the same
            // directory.
            connStringBuilder.DataSource = $@"{settings.DataDirectory}\{DatabaseDefinitions.TempDatabases["main"]}";
            connStringBuilder.ReadOnly = connParams.ReadOnly;
            
            return connStringBuilder.ToString();
        }
    }
}

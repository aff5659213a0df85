/*
 * Builds the connection string for the main application database. The file sits in the configured
 * data directory, and read-only access follows each request's parameters.
 */
using System.Data.SQLite;
using OfficeSuite.Organizer.Configuration;
using OfficeSuite.Storage;

namespace OfficeSuite.Organizer.Storage.ConnectionStringProviders
{
    public class PreferencesStoreConnectionStringProvider : SQLiteConnectionStringProvider
    {
        private readonly IGlobalSettings settings;

        public PreferencesStoreConnectionStringProvider(IGlobalSettings settings)
        {
            this.settings = settings;
        }

        public override string GetConnectionString(DbConnectionParams connParams)
        {
            var connStringBuilder = GetConnectionStringBuilder();

            // Joins the data directory and the file name registered under "main" with a literal
            // backslash, which is a Windows-style separator. The directory is read from settings
            // on every call, so changes to it take effect on the next connection.
            connStringBuilder.DataSource = $@"{settings.DataDirectory}\{DatabaseDefinitions.ApplicationDatabases["main"]}";
            connStringBuilder.ReadOnly = connParams.ReadOnly;

            return connStringBuilder.ToString();
        }
    }
}

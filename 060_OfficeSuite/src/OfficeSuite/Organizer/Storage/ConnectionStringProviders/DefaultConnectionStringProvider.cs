/*
 * Builds an SQLite connection string for the database file given at construction, opened read-only
 * when the connection parameters ask for it.
 */
using OfficeSuite.Organizer.Storage;
using OfficeSuite.Storage;
using System.Data.SQLite;

namespace OfficeSuite.Organizer.Storage.ConnectionStringProviders
{
    public class DefaultConnectionStringProvider : SQLiteConnectionStringProvider
    {
        private readonly string path;

        public DefaultConnectionStringProvider(string path)
        {
            this.path = path;
        }

        public override string GetConnectionString(DbConnectionParams connParams)
        {
            // Whatever the base builder already holds is kept; only the data source and read-only
            // flag are overwritten here.
            var sb = base.GetConnectionStringBuilder();
            sb.DataSource = path;
            sb.ReadOnly = connParams.ReadOnly;

            return sb.ToString();
        }
    }
}

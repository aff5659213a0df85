/*
 * Opens a LinqToDB connection to the Gcm SQLite database and exposes its registration table for
 * queries.
 */
using LinqToDB;
using LinqToDB.Data;

namespace Synchronizer.Storage.Data
{
    public class GcmDbContext : DataConnection
    {
        private const string DatabaseProvider = "SQLite";

        public GcmDbContext(string connectionString) : base(DatabaseProvider, connectionString)
        {
        }

        public ITable<DbRegistration> Registration => this.GetTable<DbRegistration>();
    }
}

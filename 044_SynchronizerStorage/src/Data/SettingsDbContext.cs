/*
 * Opens a LinqToDB connection to the settings SQLite database and exposes its settings table for
 * SettingsRepository.
 */
using LinqToDB;
using LinqToDB.Data;

namespace Synchronizer.Storage.Data
{
    public class SettingsDbContext : DataConnection
    {
        private const string DatabaseProvider = "SQLite";

        public SettingsDbContext(string connectionString) : base(DatabaseProvider, connectionString)
        {
        }

        public ITable<Setting> Setting => this.GetTable<Setting>();
    }
}

/*
 * Creates a fresh SettingsDbContext from the settings connection string on each call;
 * SettingsRepository opens one per read or write and disposes it.
 */
using QuareFen.Storage.SQLite;
using Synchronizer.Storage.Configuration;

namespace Synchronizer.Storage.Data
{
    public class SettingsDbContextFactory : IDbContextFactory<SettingsDbContext>
    {
        private readonly IDbConfiguration dbConfiguration;

        public SettingsDbContextFactory(IDbConfiguration dbConfiguration)
        {
            this.dbConfiguration = dbConfiguration;
        }

        public SettingsDbContext Create()
        {
            return new SettingsDbContext(dbConfiguration.SettingsDbConnectionString);
        }
    }
}

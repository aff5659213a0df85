/*
 * Wires a data context to one key-value repository for account settings, built in the constructor
 * against this same context and exposed through a read-only property.
 */
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Data;
using OfficeSuite.Organizer.Storage.Interfaces;
using OfficeSuite.Organizer.Storage.Repositories;

namespace OfficeSuite.Organizer.Storage.Data
{
    public class AccountSettingsDbContext : DataContext, IAccountSettingsDbContext
    {
        public AccountSettingsDbContext(IDataSource dataSource, DataConnectionOptions dataConnectionOptions, ILogger logger)
            : base(dataSource, dataConnectionOptions, logger, [])
        {
            AccountSettings = new AccountSettingsRepository(this);
        }

        public IKeyValueEntityRepository AccountSettings { get; }
    }
}

/*
 * Builds a data context that groups four repositories (application settings, accounts, signatures
 * and ignored email addresses), each created in the constructor against this same context and
 * exposed through read-only properties.
 */
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Data;
using OfficeSuite.Organizer.Storage.Interfaces;
using OfficeSuite.Organizer.Storage.RepositoryInterfaces;
using OfficeSuite.Organizer.Storage.Repositories;

namespace OfficeSuite.Organizer.Storage.Data
{
    internal class AppStoreDbContext : DataContext, IAppStoreDbContext
    {
        public AppStoreDbContext(IDataSource dataSource, DataConnectionOptions dataConnectionOptions, ILogger logger)
            : base(dataSource, dataConnectionOptions, logger, [])
        {
            ApplicationSettings = new ApplicationSettingsRepository(this);
            // Accounts, signatures and ignored addresses are opened with
            // DataRepositoryOptions.AccessRestricted, while the application settings repository
            // above gets no options argument, so changing a flag here changes how only that
            // repository is opened.
            Accounts = new AccountRepository(this, DataRepositoryOptions.AccessRestricted);
            Signatures = new SignatureRepository(this, DataRepositoryOptions.AccessRestricted);
            IgnoredEmailAddresses = new IgnoredEmailAddressRepository(this, DataRepositoryOptions.AccessRestricted);
        }

        public IKeyValueEntityRepository ApplicationSettings { get; }

        public IAccountRepository Accounts { get; }

        public ISignatureRepository Signatures { get; }

        public IIgnoredEmailAddressRepository IgnoredEmailAddresses { get; }
    }
}

/*
 * Registers the per-account contacts storage services: a settings service, a migration action, and
 * two database contexts whose factories find the account's store files and open them. The main
 * contacts context opens the Contacts store file read-write. The index context opens the
 * ContactsIndex file and attaches the Contacts file to it. Both factories get their paths from the
 * same storage file provider, account and "main" entry, so the attached file is the one the main
 * context uses.
 */
using OfficeSuite.Contacts.Storage.MigrationActions;
using OfficeSuite.Contacts.Storage.Persistence;
using OfficeSuite.Contacts.Storage.Services;
using OfficeSuite.DependencyInjection;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Data;
using OfficeSuite.Organizer.Storage.Enums;
using OfficeSuite.Organizer.Storage.Interfaces;

namespace OfficeSuite.Contacts.Storage;

public static class RegistrationExtensions
{
    public static IApplicationScope AddContactsStorageDataServices(this IApplicationScope scope)
    {
        return scope;
    }

    public static IServiceScope<IOrganizerAccount> AddContactsStorageOrganizerAccountServices(
        this IServiceScope<IOrganizerAccount> scope)
    {
        scope.Services.AddSingleton<IContactsAccountSettingsService, ContactsAccountSettingsService>();
        // The Account and file provider are resolved from the account scope inside the factory, so
        // each account scope builds its context over that account's own store file.
        scope.Services.AddSingleton<IContactsAccountDbContext>(provider =>
        {
            var account = provider.GetService<Account>();
            var storageFileProvider = provider.GetService<IStorageFileProvider>();
            const string repositoryStoreEntry = "main";
            var repositoryFile = storageFileProvider.GetAccountStoreFileName(account, DbContextType.Contacts,
                repositoryStoreEntry);
            var dataSource = new DataSource(repositoryFile, "ContactsAccountStore");

            var repository = provider.GetService<ContactsAccountDbContext>(DependencyOverride
                .With<IDataSource>(dataSource), DependencyOverride
                .With<DataConnectionOptions>(DataConnectionOptions.ReadWrite));

            return repository;
        });
        scope.Services.AddSingleton<IContactsAccountIndexDbContext>(provider =>
        {
            var account = provider.GetService<Account>();
            var storageFileProvider = provider.GetService<IStorageFileProvider>();
            const string repositoryStoreEntry = "main";
            var repositoryFile = storageFileProvider.GetAccountStoreFileName(account, DbContextType.ContactsIndex,
                repositoryStoreEntry);

            // Computed with DbContextType.Contacts and the same "main" entry as the main context,
            // so the attached file matches the one the contacts context opens, under the same
            // "ContactsAccountStore" name.
            var repositoryFileToAttach = storageFileProvider.GetAccountStoreFileName(account, DbContextType.Contacts,
                repositoryStoreEntry);
            var dataSource = new DataSource(repositoryFile, "ContactsAccountIndexStore");
            var dataSourceToAttach = new DataSource(repositoryFileToAttach, "ContactsAccountStore");

            // Both data sources have the same type, so they are matched by constructor parameter
            // name rather than by type; these strings must match the parameter names of
            // ContactsAccountIndexDbContext.
            var repository = provider.GetService<ContactsAccountIndexDbContext>(ConstructorParameterOverride
                    .With("dataSource",
                        dataSource), ConstructorParameterOverride.With("dataSourceToAttach", dataSourceToAttach),
                DependencyOverride.With<DataConnectionOptions>(DataConnectionOptions.AttachDataSource));

            return repository;
        });

        scope.Services.AddSingleton<IMigrateToNewRepositoryMigrationAction, MigrateToNewRepositoryMigrationAction>();
        return scope;
    }
}

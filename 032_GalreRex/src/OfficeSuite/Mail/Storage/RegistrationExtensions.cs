/*
 * Registers per-account mail storage services in an account scope: an observable subject for
 * MailMessagesEventArgs, a factory for FolderRepository, three database context singletons and two
 * migration actions. Each context factory resolves the Account and IStorageFileProvider from the
 * provider, asks for a file name by store type and suffix, and resolves the concrete context with
 * overrides for its data source and connection options. The index context is also given the main
 * mail store as a second source to attach. The same scope is returned, so calls can be chained.
 */
using OfficeSuite.DependencyInjection;
using OfficeSuite.Mail.Storage.Data;
using OfficeSuite.Mail.Storage.Events;
using OfficeSuite.Mail.Storage.MigrationActions;
using OfficeSuite.Mail.Storage.Repositories;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Storage.Enums;

namespace OfficeSuite.Mail.Storage;

public static class RegistrationExtensions
{
    public static IServiceScope<IOrganizerAccount> AddMailStorageOrganizerAccountServices(this IServiceScope<IOrganizerAccount> scope)
    {
        var services = scope.Services;
        services.AddSingletonObservableSubjectRegistration<MailMessagesEventArgs>();

        // The registered value is a function rather than a repository, so callers choose the
        // DataContext; each call resolves FolderRepository with that context supplied as an
        // override.
        services.AddSingleton<Func<Organizer.Data.DataContext, FolderRepository>>((provider) =>
        {
            return (dataContext) =>
            {
                return provider.GetService<FolderRepository>(
                    DependencyOverride.With(dataContext)
                );                
            };
        });

        // Register database contexts for when injected.
        services.AddSingleton<IMailAccountDbContext>(provider =>
        {
            var account = provider.GetService<Organizer.Common.Data.Account>();
            var storageFileProvider = provider.GetService<Organizer.Storage.Interfaces.IStorageFileProvider>();
            // The main store and the part content store use the same store type and differ only in
            // the suffix, "main" versus "part_content".
            var mailDataFileName = storageFileProvider.GetAccountStoreFileName(account, DbContextType.MailAccountStore, "main");

            return provider.GetService<MailAccountDbContext>(
                ConstructorParameterOverride.With("dataSource", new Organizer.Data.DataSource(mailDataFileName, "MailAccountStore")), 
                DependencyOverride.With(Organizer.Data.DataConnectionOptions.UseWalJournalMode)
            );
        });
        services.AddSingleton<IMailAccountPartContentDbContext>(provider =>
        {
            var account = provider.GetService<Organizer.Common.Data.Account>();
            var storageFileProvider = provider.GetService<Organizer.Storage.Interfaces.IStorageFileProvider>();
            var partContentDataFileName = storageFileProvider.GetAccountStoreFileName(account, DbContextType.MailAccountStore, "part_content");

            return provider.GetService<MailAccountPartContentDbContext>(
                ConstructorParameterOverride.With("dataSource", new Organizer.Data.DataSource(partContentDataFileName, "MailAccountPartContent")),
                DependencyOverride.With(Organizer.Data.DataConnectionOptions.UseWalJournalMode)
            );
        });
        services.AddSingleton<IMailAccountIndexDbContext>(provider =>
        {
            var account = provider.GetService<Organizer.Common.Data.Account>();
            var storageFileProvider = provider.GetService<Organizer.Storage.Interfaces.IStorageFileProvider>();
            var mailIndexDataFileName = storageFileProvider.GetAccountStoreFileName(account, DbContextType.MailAccountIndexStore, "main");
            // This repeats the name built for IMailAccountDbContext, so the attached source and
            // the main mail context refer to the same file.
            var mailDataFileName = storageFileProvider.GetAccountStoreFileName(account, DbContextType.MailAccountStore, "main");

            // Unlike the two WAL-mode contexts above, the index context is resolved with
            // UseLiteDataConnection.
            return provider.GetService<MailAccountIndexDbContext>(
                ConstructorParameterOverride.With("dataSource", new Organizer.Data.DataSource(mailIndexDataFileName, "MailAccountIndexStore")), 
                ConstructorParameterOverride.With("dataSourceToAttach", new Organizer.Data.DataSource(mailDataFileName, "MailAccountStore")), 
                DependencyOverride.With(Organizer.Data.DataConnectionOptions.UseLiteDataConnection)
            );
        });

        // Register the migration actions.
        services.AddSingleton<IMailDataMigrateToNewRepositoryMigrationAction, MailDataMigrateToNewRepositoryMigrationAction>();
        services.AddSingleton<IMailPartContentMigrateToNewRepositoryMigrationAction, MailPartContentMigrateToNewRepositoryMigrationAction>();

        return scope;
    }
}

/*
 * Registers calendar storage services: a process-wide type converter for WeekDay, and per-account
 * singletons for an EventDatasetArgs observable subject, the main and index database contexts, and
 * the repository migration action.
 */
using System.ComponentModel;
using OfficeSuite.Calendar.Common;
using OfficeSuite.Calendar.Domain;
using OfficeSuite.Calendar.Storage.Events;
using OfficeSuite.Calendar.Storage.MigrationActions;
using OfficeSuite.Calendar.Storage.Persistance;
using OfficeSuite.DependencyInjection;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Data;
using OfficeSuite.Organizer.Storage.Enums;
using OfficeSuite.Organizer.Storage.Interfaces;

public static partial class RegistrationExtensions
{
    public static IApplicationScope AddCalendarStorageDataServices(this IApplicationScope scope)
    {
        // TypeDescriptor.AddAttributes attaches the converter at runtime, so
        // TypeDescriptor.GetConverter(typeof(WeekDay)) returns WeekDayTypeConverter for the whole
        // process, not just this scope.
        TypeDescriptor.AddAttributes(typeof(WeekDay), new TypeConverterAttribute(typeof(WeekDayTypeConverter)));

        return scope;
    }
    public static IServiceScope<IOrganizerAccount> AddCalendarStorageOrganizerAccountServices(this IServiceScope<IOrganizerAccount> scope)
    {
        scope.Services
            .AddSingletonObservableSubjectRegistration<EventDatasetArgs>();

        scope.Services.AddSingleton<ICalendarAccountDbContext>(provider =>
        {
            var account = provider.GetService<Account>();
            var storageFileProvider = provider.GetService<IStorageFileProvider>();
            // The store file name is derived from the scope's Account, so each account gets its
            // own main store file.
            var mainStore = storageFileProvider.GetAccountStoreFileName(account, DbContextType.CalendarAccountStore, "main");
            return provider.GetService<CalendarAccountDbContext>(
                DependencyOverride.With<IDataSource>(new DataSource(mainStore, "CalendarAccountStore")),
                DependencyOverride.With<DataConnectionOptions>(DataConnectionOptions.MainStorage));
        });
        scope.Services.AddSingleton<ICalendarAccountIndexDbContext>(provider =>
         {
             var account = provider.GetService<Account>();
             var storageFileProvider = provider.GetService<IStorageFileProvider>();
             var indexStore = storageFileProvider.GetAccountStoreFileName(account, DbContextType.CalendarAccountIndexStore, "main");
             var mainStore = storageFileProvider.GetAccountStoreFileName(account, DbContextType.CalendarAccountStore, "main");
             // The index context opens the index file and is also given the main store as
             // dataSourceToAttach. These overrides name constructor parameters as strings, so they
             // must match the parameter names of CalendarAccountIndexDbContext.
             return provider.GetService<CalendarAccountIndexDbContext>(
                 ConstructorParameterOverride.With("dataSource", new DataSource(indexStore, "CalendarAccountIndexStore")),
                 ConstructorParameterOverride.With("dataSourceToAttach", new DataSource(mainStore, "CalendarAccountStore")),
                 DependencyOverride.With<DataConnectionOptions>(DataConnectionOptions.IndexStorage));
         });
        scope.Services.AddSingleton<IMigrateToNewRepositoryMigrationAction, MigrateToNewRepositoryMigrationAction>();

        return scope;
    }
}

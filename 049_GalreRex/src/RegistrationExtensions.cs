using System.ComponentModel;
using GalreRex.Calendar.Common;
using GalreRex.Calendar.Domain;
using GalreRex.Calendar.Storage.Events;
using GalreRex.Calendar.Storage.MigrationActions;
using GalreRex.Calendar.Storage.Persistance;
using OfficeSuite.DependencyInjection;
using GalreRex.Organizer.Common.Data;
using GalreRex.Organizer.Core;
using GalreRex.Organizer.Data;
using GalreRex.Organizer.Storage.Enums;
using GalreRex.Organizer.Storage.Interfaces;

public static class RegistrationExtensions
{
    public static IApplicationScope AddCalendarStorageDataServices(this IApplicationScope scope)
    {
        // Registers the converter on WeekDay for the whole process through TypeDescriptor, so
        // anything that resolves a converter for WeekDay gets WeekDayTypeConverter. Call it before
        // such lookups.
        TypeDescriptor.AddAttributes(typeof(WeekDay), new TypeConverterAttribute(typeof(WeekDayTypeConverter)));

        return scope;
    }
    public static IServiceScope<IOrganizerAccount> AddCalendarStorageOrganizerAccountServices(this IServiceScope<IOrganizerAccount> scope)
    {
        scope.Services
            .AddSingletonObservableSubjectRegistration<EventDatasetArgs>();

        // One main-store context per account scope. The file name comes from the account, the
        // storage type and the "main" name, so each account gets its own database file.
        scope.Services.AddSingleton<ICalendarAccountDbContext>(provider =>
        {
            var account = provider.GetService<Account>();
            var storageFileProvider = provider.GetService<IStorageFileProvider>();
            var mainStore = storageFileProvider.GetAccountStoreFileName(account, DbContextType.AccountStorage, "main");
            return provider.GetService<CalendarAccountDbContext>(
                DependencyOverride.With<IDataSource>(new DataSource(mainStore, "CalendarAccountStore")),
                DependencyOverride.With<DataConnectionOptions>(DataConnectionOptions.MainStorage));
        });
        // The index context opens its own index file and also receives the main store file as
        // "dataSourceToAttach". The override names must match the constructor parameter names of
        // CalendarAccountIndexDbContext, or the overrides will not apply.
        scope.Services.AddSingleton<ICalendarAccountIndexDbContext>(provider =>
         {
             var account = provider.GetService<Account>();
             var storageFileProvider = provider.GetService<IStorageFileProvider>();
             var indexStore = storageFileProvider.GetAccountStoreFileName(account, DbContextType.AccountStorageIndex, "main");
             var mainStore = storageFileProvider.GetAccountStoreFileName(account, DbContextType.AccountStorage, "main");
             return provider.GetService<CalendarAccountIndexDbContext>(
                 ConstructorParameterOverride.With("dataSource", new DataSource(indexStore, "CalendarAccountIndexStore")),
                 ConstructorParameterOverride.With("dataSourceToAttach", new DataSource(mainStore, "CalendarAccountStore")),
                 DependencyOverride.With<DataConnectionOptions>(DataConnectionOptions.IndexStorage));
         });
        scope.Services.AddSingleton<IMigrateToNewRepositoryMigrationAction, MigrateToNewRepositoryMigrationAction>();

        return scope;
    }
}

/*
 * Registers the storage services with the dependency container. The application-wide method adds
 * singletons for the schema, file and versioning providers and for the application store context,
 * plus transient connection and connection string providers. The account scope method registers
 * those two providers again as singletons in the scope's own collection.
 * AddOrganizerStorageServices only forwards to the application-wide method.
 */
using OfficeSuite.DependencyInjection;
using OfficeSuite.Organizer.Data;
using OfficeSuite.Organizer.Storage;
using OfficeSuite.Organizer.Storage.Data;
using OfficeSuite.Organizer.Storage.Interfaces;
using OfficeSuite.Storage.Cache;


public static partial class RegistrationExtensions
{
   #region Public Methods

   public static IServiceCollection AddApplicationOrganizerStorageServices(this IServiceCollection services)
   {
      services.AddSingleton<IDbContextSchemaProvider, DbContextSchemaProvider>();

      // The factory runs on first resolution: it takes the application store path from
      // IStorageFileProvider and gives the context a data source labelled ApplicationStore with
      // blocking connection options.
      services.AddSingleton<IAppStoreDbContext>(provider =>
      {
         var applicationStoreFileName = provider.GetService<IStorageFileProvider>().GetApplicationStoreFileName();
         return provider.GetService<AppStoreDbContext>(DependencyOverride.With<IDataSource>(new DataSource(
            applicationStoreFileName, "ApplicationStore")),
            DependencyOverride.With<DataConnectionOptions>(DataConnectionOptions.Blocking));
      });

      services.AddSingleton<IStorageVersioningProvider, StorageVersioningProvider>();

      services.AddSingleton<IStorageFileProvider, StorageFileProvider>();
      services.AddTransient<IDbConnectionProvider, SQLiteConnectionProvider>();
      services.AddTransient<IDbConnectionStringProvider, SQLiteConnectionStringProvider>();

      services.AddSingleton<DataCache<IIgnoredEmailAddresses>>();

      return services;
   }

   public static IServiceScope AddOrganizerStorageOrganizerAccountServices(this IServiceScope scope)
   {
      var services = scope.Services;
      services.AddSingleton<IDbConnectionProvider, SQLiteConnectionProvider>();
      services.AddSingleton<IDbConnectionStringProvider, SQLiteConnectionStringProvider>();
      return scope;
   }

   public static IApplicationScope AddOrganizerStorageServices(this IApplicationScope scope)
   {
      scope.Services.AddApplicationOrganizerStorageServices();
      return scope;
   }

   #endregion Public Methods
}

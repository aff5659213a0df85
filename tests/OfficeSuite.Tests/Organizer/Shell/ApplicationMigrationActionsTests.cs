using System;
using System.Linq;
using OfficeSuite.Organizer.Common;
using OfficeSuite.Organizer.Core.Services;
using OfficeSuite.Organizer.Data;
using OfficeSuite.Organizer.Shell;
using OfficeSuite.Organizer.Shell.MigrationActions;
using OfficeSuite.Organizer.Storage;
using OfficeSuite.Organizer.Storage.Data;
using OfficeSuite.Organizer.Storage.Enums;
using OfficeSuite.Organizer.Storage.Migrations;
using OfficeSuite.Tests.Organizer.Storage;
using Xunit;

namespace OfficeSuite.Tests.Organizer.Shell
{
    /// <summary>
    /// The application store's migration actions as the shell registers them, run on the store's migration results as the
    /// application's start hands them over.
    /// </summary>
    public class ApplicationMigrationActionsTests : IDisposable
    {
        private readonly StorageFixture fixture = new StorageFixture();

        public void Dispose() => fixture.Dispose();

        private AppStoreDbContext Open() =>
            new AppStoreDbContext(new DataSource(fixture.FileProvider.GetApplicationStoreFileName(), "main"), DataConnectionOptions.Blocking, fixture.Logger);

        private static ApplicationMigrationResultHandler Actions(AppStoreDbContext store, StorageFixture fixture) =>
            new ApplicationMigrationResultHandler(fixture.Logger, new IApplicationStoreMigrationActionHandler[]
            {
                new ApplicationDefaultSignatureUpdateOfficeSuiteLinkMigrationActionHandler(store),
                new ApplicationFirstIntroductionOfCalendarMigrationActionHandler(fixture.Settings, new ApplicationSettingsService(fixture.Logger, store)),
                new ApplicationInsertDefaultSignatureMigrationActionHandler(store, fixture.Settings),
                new ApplicationUpdateDefaultSignatureMigrationActionHandler(store, fixture.Settings),
            });

        [Fact]
        public void A_new_application_store_gets_one_system_default_signature_and_no_calendar_welcome()
        {
            var service = new ApplicationStoreMigrationService(fixture.LocalAccount, fixture.ConnectionProvider, fixture.Logger, fixture.FileProvider);
            var results = service.MigrateToLatest().ToList();
            using (var store = Open())
            {
                Actions(store, fixture).Execute(results);
                Actions(store, fixture).Execute(service.MigrateToLatest().ToList());
            }

            using (var store = Open())
            {
                var signature = Assert.Single(store.Signatures.AsEnumerable());
                Assert.Equal(SignatureFlags.SystemDefault, signature.Type);
                Assert.Contains("ElranexMail</a> for Windows PC", signature.Content);
                Assert.False(new ApplicationSettingsService(fixture.Logger, store).GetValue(ApplicationSettingsDefinitions.ShouldShowCalendarPopup));
            }
        }

        [Fact]
        public void An_upgrade_past_the_calendar_introduction_flags_the_calendar_welcome()
        {
            new ApplicationStoreMigrationService(fixture.LocalAccount, fixture.ConnectionProvider, fixture.Logger, fixture.FileProvider).MigrateToLatest().ToList();
            using var store = Open();
            Actions(store, fixture).Execute(new[] { new MigrationResult(null, DbContextType.ApplicationStore, "main", 3, 27, true) });

            Assert.True(new ApplicationSettingsService(fixture.Logger, store).GetValue(ApplicationSettingsDefinitions.ShouldShowCalendarPopup));
        }
    }
}

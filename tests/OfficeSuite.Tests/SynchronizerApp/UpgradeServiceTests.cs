using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using CommonServiceLocator;
using MiraLor.AppMode;
using MiraLor.TagManager.Providers;
using OfficeSuite.TagManager.Synchronizer;
using OfficeSuite.Tests.AppMode;
using OfficeSuite.Tests.BrivoVia;
using OfficeSuite.Tests.Helpers;
using OfficeSuite.Tests.Synchronizer;
using QuareFen.Storage.SQLite.Migrations;
using Synchronizer.Storage.Data;
using Synchronizer.Storage.Migrations;
using Synchronizer.Storage.Repository;
using SynchronizerApp.Services;
using Xunit;
using AccountService = MiraLor.BrivoVia.BrivoVia;

namespace OfficeSuite.Tests.SynchronizerApp
{
    [Collection(nameof(AccountServiceInstanceTests))]
    public class UpgradeServiceTests
    {
        [Fact]
        public async Task ASignedInPremiumUserIsOfferedAnUpgradeOnlyWhenTheServiceCanOfferOne()
        {
            const string premium = "{\\\"user\\\":{\\\"status\\\":\\\"yes\\\",\\\"pricingPlanName\\\":\\\"plan\\\",\\\"features\\\":{\\\"MDP-W\\\":\\\"yes\\\"}}}";
            const string login = "{\\\"accountId\\\":\\\"a1\\\",\\\"token\\\":\\\"t1\\\"}";
            const string statuses = "{\\\"statuses\\\":{\\\"yearly\\\":{\\\"status\\\":\\\"upgrade\\\",\\\"subscriptions\\\":[{\\\"id\\\":\\\"s1\\\",\\\"origin\\\":\\\"Windows-Store\\\"}]}}}";
            using var server = new LocalHttpServer(request =>
                request.Contains("command=get-extended-features") ? (200, "{\"result\":\"" + premium + "\"}")
                : request.Contains("command=sign-in-by-xchange-code") ? (200, "{\"result\":\"" + login + "\"}")
                : request.Contains("command=can-offer-pricing-plans") ? (200, "{\"result\":\"" + statuses + "\"}")
                : (200, "{\"result\":\"[]\"}"));
            string folder = Path.Combine(Path.GetTempPath(), "officesuite-upgrade-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            var configuration = new StorageRepositoryTests.Configuration(folder);
            new MigrationService(new SQLiteDbMigrationConnectionProvider(), null)
                .Migrate(new DatabaseDefinition(configuration.CacheDbConnectionString, new CacheMigrationDefinitions(), new SyncMigrationsScriptLoader()));
            ApplicationMode mode = ApplicationModeTests.Mode();
            try
            {
                AccountService service = AccountServiceInstanceTests.Resolve(server, mode);
                await service.InitAsync("en", new[] { "MDP-W" });
                var upgrade = new WpfUpgradeService(new DefaultPlans(), service, new CacheRepository(new CacheDbContextFactory(configuration)), mode);

                await upgrade.LoadAndCacheCanOfferPricingPlans(CancellationToken.None);
                Assert.False(upgrade.IsCanOfferUpgradeCacheValid());
                Assert.False(upgrade.CalculateIsUpgradeAvailable());

                await service.LogInWithExchangeCode("code", "a1");
                Assert.True(mode.IsPremium);
                Assert.False(upgrade.CalculateIsUpgradeAvailable());

                await upgrade.LoadAndCacheCanOfferPricingPlans(CancellationToken.None);
                Assert.Equal("s1", upgrade.GetInAppStatuses()["yearly"].Subscriptions[0].Id);
                Assert.True(upgrade.CalculateIsUpgradeAvailable());
            }
            finally
            {
                await AccountService.Instance.TryLogout();
                ServiceLocator.SetLocatorProvider(null);
                GC.Collect();
                GC.WaitForPendingFinalizers();
                Directory.Delete(folder, true);
            }
        }

        private sealed class DefaultPlans : IWpfSynchronizerConfigProvider
        {
            public event EventHandler Changed { add { } remove { } }

            public WpfSynchronizerConfiguration GetSynchronizerConfiguration() => WpfSynchronizerConfiguration.Default;
        }
    }
}

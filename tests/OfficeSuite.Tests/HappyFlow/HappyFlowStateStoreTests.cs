using System;
using System.IO;
using MiraLor.HappyFlow;
using MiraLor.RateService;
using MiraLor.Settings;
using OfficeSuite.Settings;
using OfficeSuite.TagManager.RateUs;
using OfficeSuite.Tests.AppMode;
using OfficeSuite.Tests.BrivoVia;
using QuareFen.BrivoVia;
using QuareFen.Platform;
using QuareFen.Windows;
using Xunit;

namespace OfficeSuite.Tests.HappyFlow
{
    public class HappyFlowStateStoreTests
    {
        private static readonly DateTime Shown = new DateTime(2026, 3, 1, 0, 0, 0, DateTimeKind.Utc);

        // Positive answers keep the prompt away 90 days, negative ones 30, a closed dialog 5.
        private static readonly RateUsConfiguration Configuration = new RateUsConfiguration(
            true, CustomerType.All, 3, 0, string.Empty, ReviewProvider.G2, string.Empty, 1,
            doNotShowAfterCloseDays: 5, doNotShowAfterPositiveRateDays: 90, doNotShowAfterNegativeRateDays: 30);

        [Fact]
        public void TheStatePersistsInTheSharedSettingsAndTheLegacyRatingMovesInOnce()
        {
            string folder = Path.Combine(Path.GetTempPath(), "officesuite-happyflow-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                using var repository = new SharedSettingsRepository(Path.Combine(folder, "shared.db"), null);
                repository.Write((IRateUsSettings settings) =>
                {
                    settings.ProductLaunches = 2;
                    settings.LastDisplay = Shown;
                    settings.LastRatedSurveyVersion = 1;
                });
                var store = Store(repository, DeploymentType.Desktop, new LegacyRating { ProductLaunches = 40 });

                // A desktop install takes its legacy data from the rate-us settings: the version was
                // rated, so the longer of the answers' cooldowns counts from the last display.
                store.MigrateLegacyState(Configuration);
                HappyFlowState state = store.Read();
                Assert.Equal(2, state.ProductLaunches);
                Assert.Equal(3, state.CurrentSurveyVersion);
                Assert.Equal(Shown.AddDays(90), state.OutcomeCooldownExpiryUtc);

                store.Update(s => { s.OpenedDocuments++; s.PermanentOptOut = true; });
                store.MigrateLegacyState(Configuration);
                state = Store(repository, DeploymentType.Desktop, new LegacyRating()).Read();
                Assert.Equal(1, state.OpenedDocuments);
                Assert.True(state.PermanentOptOut);
                Assert.Equal(Shown.AddDays(90), state.OutcomeCooldownExpiryUtc);
            }
            finally
            {
                try { Directory.Delete(folder, true); } catch (IOException) { }
            }
        }

        [Fact]
        public void AStoreInstallTakesItsLegacyDataFromTheProductRatingAndAnUnratedVersionTheCloseCooldown()
        {
            string folder = Path.Combine(Path.GetTempPath(), "officesuite-happyflow-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                using var repository = new SharedSettingsRepository(Path.Combine(folder, "shared.db"), null);
                repository.Write((IRateUsSettings settings) => settings.ProductLaunches = 9);
                var store = Store(repository, DeploymentType.MicrosoftStore,
                    new LegacyRating { ProductLaunches = 4, LastDisplay = Shown, VersionAlreadyRated = false });

                store.MigrateLegacyState(Configuration);

                HappyFlowState state = store.Read();
                Assert.Equal(9, state.ProductLaunches);
                Assert.Equal(Shown.AddDays(5), state.OutcomeCooldownExpiryUtc);
            }
            finally
            {
                try { Directory.Delete(folder, true); } catch (IOException) { }
            }
        }

        [Fact]
        public void AStoreInstallKeepsALaterDisplayAlreadyInTheSharedSettings()
        {
            string folder = Path.Combine(Path.GetTempPath(), "officesuite-happyflow-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                using var repository = new SharedSettingsRepository(Path.Combine(folder, "shared.db"), null);
                repository.Write((IRateUsSettings settings) => settings.LastDisplay = Shown);
                var store = Store(repository, DeploymentType.MicrosoftStore,
                    new LegacyRating { LastDisplay = Shown.AddDays(-20) });

                store.MigrateLegacyState(Configuration);

                Assert.Equal(Shown, store.Read().LastDisplayUtc);
            }
            finally
            {
                try { Directory.Delete(folder, true); } catch (IOException) { }
            }
        }

        private static OfficeHappyFlowStateStore Store(ISharedSettingsRepository repository, DeploymentType deploymentType, IRateProductSettingsProvider legacy) =>
            new OfficeHappyFlowStateStore(repository, legacy, new Deployment(deploymentType),
                new BrivoViaService(null, null, null, ApplicationModeTests.StoreMode(), new BrivoViaServiceTests.ProductFeatures(),
                    new BrivoViaServiceTests.NoActivationKey(), "device"));

        private sealed class Deployment(DeploymentType deploymentType) : IDeploymentContext
        {
            public DeploymentType DeploymentType { get; } = deploymentType;
        }

        private sealed class LegacyRating : IRateProductSettingsProvider
        {
            public int ProductLaunches { get; set; }
            public long FirstLaunchDate { get; set; }
            public int RateDialogDisplays { get; set; }
            public DateTime LastDisplay { get; set; } = DateTime.MinValue;
            public Version LastStoredVersion { get; set; }
            public bool VersionAlreadyRated { get; set; }
        }
    }
}
